/// <summary>
/// Integer-backed hit categories, numbered from zero in declared order, so astroid is 0.
/// </summary>
public enum HitType : int {
    astroid, mine, warrior, eel, spider
}
