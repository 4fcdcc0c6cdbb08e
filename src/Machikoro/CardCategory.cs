/*
 * Card categories, numbered 0 to 31 in list order; the Unused22 to Unused29 members hold 22 to 29,
 * so Magic stays at 30 and Medal at 31.
 */
namespace Machikoro
{
    public enum CardCategory
    {
        None,
        Field,
        Farm,
        Orchid,
        FlowerBed,
        Material,
        Shop,
        Factory,
        Market,
        Food,
        Entertainment,
        Inn,
        Advertisement,
        Transport,
        Utility,
        Monument,
        Company,
        Fasion,
        House,
        Learning,
        Sake,
        Sport,
        Unused22,
        Unused23,
        Unused24,
        Unused25,
        Unused26,
        Unused27,
        Unused28,
        Unused29,
        Magic,
        Medal
    }
}
