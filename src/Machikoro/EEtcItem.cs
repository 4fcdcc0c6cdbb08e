namespace Machikoro
{
    /// <summary>
    /// Entries of a misc menu; their order is their display index.
    /// </summary>
    public enum EEtcItem
    {
        Inquiry,
        DataTakeOver,
        Policy,
        Credit,
        DiamondBalance,
        Copyright
    }
}
