/*
 * Stores building definitions in a list and finds them by id with a linear scan. On registration,
 * each building's BaseCategoryValue and SubCategoryValue lists are padded with zeros up to the
 * member count of the matching category enum. After that, those lists can be indexed by category
 * without running past their end.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;

namespace Machikoro
{
    public class TownBuildingDatabase
    {
        public List<TownBuildingData> BuildingData { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TownBuildingDatabase()
        {
            BuildingData = new List<TownBuildingData>();
        }

        /// <summary>
        /// 建物データを取得する
        /// </summary>
        /// <returns>The town building data.</returns>
        /// <param name="buildingId">Building identifier</param>
        public TownBuildingData GetDataFromBuildingId(int buildingId)
        {
            // Returns the first match in registration order, or null when none matches. Duplicate
            // ids are not rejected, so a later building with the same id is never returned.
            for (int i = 0; i < BuildingData.Count; i++)
            {
                if (BuildingData[i].BuildingId == buildingId)
                    return BuildingData[i];
            }
            return null;
        }

        /// <summary>
        /// 建物データを登録する
        /// </summary>
        /// <param name="list">List.</param>
        public bool RegisterBuildings(TownBuildingData[] list)
        {
            // Changes each item in place before storing it; the result is always true.
            foreach (TownBuildingData building in list)
            {
                // 属性値の展開
                UpdateBuildingData(building);

                BuildingData.Add(building);
            }
            return true;
        }

        /// <summary>
        /// 建物データの属性値展開
        /// </summary>
        /// <param name="data">Data.</param>
        private void UpdateBuildingData(TownBuildingData data)
        {
            // 小カテゴリリストの初期化
            if (null == data.BaseCategoryValue)
            {
                data.BaseCategoryValue = new List<short>();
            }
            // Only pads the list: a list longer than the enum count keeps its extra entries, and
            // existing values are not changed. Example: 5 categories and 2 stored values gives 3
            // added zeros.
            for (int i = Utils.EnumLength<TownBuildingBaseCategory>(), num = data.BaseCategoryValue.Count; num < i; ++num)
            {
                data.BaseCategoryValue.Add((short)0);
            }

            // 細カテゴリリストの初期化
            if (null == data.SubCategoryValue)
            {
                data.SubCategoryValue = new List<short>();
            }
            for (int i = Utils.EnumLength<TownBuildingSubCategory>(), num = data.SubCategoryValue.Count; num < i; ++num)
            {
                data.SubCategoryValue.Add((short)0);
            }
        }
    }
}
