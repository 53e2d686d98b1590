/// <summary>
/// Mail: the gift box inside a level; OnLine: the offline box of the level list and home.
/// </summary>
public enum BoxType
{
    Mail, OnLine
}
