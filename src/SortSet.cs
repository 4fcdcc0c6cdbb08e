/// <summary>
/// Plain data pairing a sort-set ID with card view info, separations and sort types.
/// </summary>
public class SortSet
{
    public ESortSet ID;
    public ECardViewInfo ViewInfo;
    public ESeperations Seperations;
    public CardStatsSorter.ESort[] SortTypes;
}
