/// <summary>
/// How a settlement dropped: nothing, the level's fixed fragment, or a random one.
/// </summary>
public enum DropType
{
    None, Fixed, Random
}

public static class SettleType
{
    /// <summary>
    /// A plain win with nothing dropped: the next level starts at once.
    /// </summary>
    public const DropType Victory = DropType.None;
}
