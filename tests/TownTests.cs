/*
 * Loads town building master data from a Resources asset into a database, then checks lookup by
 * building ID and the padding of category value lists to full enum length.
 */
using Machikoro;
using Xunit;

public class TownTests
{
    [Fact]
    public void TownBuildingMasterDataIsFoundByBuildingIdWithEveryCategoryFilled()
    {
        var holder = UnityEngine.Resources.Load<SOBase>("SOTownBuildingData");
        var db = new TownBuildingDatabase();
        // Registration has to succeed before any lookup is meaningful.
        Assert.True(db.RegisterBuildings(holder.GetData<TownBuildingData[]>()));

        TownBuildingData bakery = db.GetDataFromBuildingId(103);
        // The data file lists categories up to Foods only; the rest are filled with zeros.
        Assert.Equal(Utils.EnumLength<TownBuildingBaseCategory>(), bakery.BaseCategoryValue.Count);
        Assert.Equal(Utils.EnumLength<TownBuildingSubCategory>(), bakery.SubCategoryValue.Count);
        Assert.Equal(10, bakery.BaseCategoryValue[(int)TownBuildingBaseCategory.Foods]);
        Assert.Equal(0, bakery.BaseCategoryValue[(int)TownBuildingBaseCategory.Home]);
        // An unregistered ID gives null rather than throwing.
        Assert.Null(db.GetDataFromBuildingId(9999));
    }
}
