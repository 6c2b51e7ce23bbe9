/// <summary>
/// Integer-backed planet hit kinds in declared order, with sword as 0.
/// </summary>
public enum PlanetHitType : int {
    sword, bite, explosion
}
