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
        Type_Num
    }
}
