/// <summary>
/// Integer-backed item kinds; none is 0, so an unset value means no item.
/// </summary>
public enum ItemType : int
{
    none, shieldStandard, shieldPower, shieldMega, map, flight, speed, bounce, experience
}
