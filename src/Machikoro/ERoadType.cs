namespace Machikoro
{
    /// <summary>
    /// Type_None is -1 so that Type_Base is 0 and Type_Num counts the 4 real types.
    /// </summary>
    public enum ERoadType
    {
        Type_None = -1,
        Type_Base,
        Type_Road,
        Type_Gravel,
        Type_Rail,
        Type_Num,
        // The name MachikoroViewModel uses for the gravel road, the road kind besides road and rail.
        Vertical_Road = Type_Gravel,
    }
}
