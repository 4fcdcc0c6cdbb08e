/*
 * Serializable master data for the town view. It covers base themes, residents, cars, trains, NPC
 * schedules, building types and building animations, and naming and style rules. Records point at
 * each other by integer ids, such as CarIds, TrainIds, CandidateHomeListId and
 * TargetBuildingListId, rather than by object references. RoadTypeUtils classifies ERoadType
 * values for road and rail checks.
 */
using System;
using System.Collections.Generic;
using Machikoro.Model;

namespace Machikoro
{
    [Serializable]
    public class TownBaseData
    {
        public int Id;
        public string Id2;
        public string Label;
        public string Name;
        public string Help;
        public string ThemeName;
        public bool ForTown;
        public float CoinMultiplier;
        //Resource
        public string BgPrefab;
        public string TilePrefab;
        public string[] EtcPrefabs;
    }

    //道に対するExtentionメソッド
    public static class RoadTypeUtils
    {
        public static bool IsRoad(this ERoadType type)
        {
            // Compares numeric enum values, so every ERoadType from Type_Road through Type_Gravel
            // counts as a road, and a value inserted between them would too.
            return ((int)type >= (int)ERoadType.Type_Road && (int)type <= (int)ERoadType.Type_Gravel);
        }

        public static bool IsNormalRoad(this ERoadType type)
        {
            // Only these two exact values match; any values lying between them in the enum do not.
            return (type == ERoadType.Type_Road) || (type == ERoadType.Type_Gravel);
        }

        public static bool IsRail(this ERoadType type)
        {
            // Type_Rail alone returns true.
            return (type == ERoadType.Type_Rail);
        }
    }

    public class ResidentData
    {
        public int Id;
        public string FileName;
        public int Type;
    }

    [Serializable]
    public class TrainData
    {
        public int Id;
        public string FileName;
        public int Type;
        public float Speed;
        public float Accelerator;
        public float Offset;
    }

    [Serializable]
    public class CarData
    {
        public int Id;
        public string FileName;
        public int Type;
    }

    [Serializable]
    public class TownNpcActionData
    {
        public int StartTime;
        public float Rate;
        public TownNpcActionType ActionType;
        public int TargetBuildingListId;
    }

    [Serializable]
    public class TownNpcData
    {
        public int Id;
        public string Id2;
        public string Label;
        public int AvatarId;
        public float BaseSpeed;
        public float RunSpeed;
        public int CandidateHomeListId;
        public int CandidateWorkListId;
        public TownNpcActionData[] ActionList;
    }

    [Serializable]
    public class TownBuildingRatioData
    {
        public int BuildingId;
        public int Ratio;
    }

    [Serializable]
    public class TownBuildingTypeData
    {
        public int Id;
        public string Id2;
        public string Label;
        public TownBuildingRatioData[] BuildingList;
    }

    [Serializable]
    public class TownBuildingActionData
    {
        public int StartTime;
        public float Rate;
        public string AnimationName;
        public bool IsLoop;
        public TownBuildingLightMode lightMode;
    }

    [Serializable]
    public class TownBuildingData
    {
        public int Id;
        public int BuildingId;
        public int[] CarIds;
        public int[] TrainIds;
        public bool HasRail;
        public short DevelopmentPercent;
        public List<short> BaseCategoryValue;
        public List<short> SubCategoryValue;
        public string FirstAnimation;
        public TownBuildingLightMode FirstLightMode;
        public TownBuildingActionData[] ActionList;
    }

    [Serializable]
    public class TownNameSystemFuncData
    {
        public short Value;
        public TownNameSystemFuncType FuncType;
    }

    [Serializable]
    public class TownSymbolNameData
    {
        public int Id;
        public short TotalDevelopmentPercent;
        public float TownCoinMult;
        public TownNameSystemFuncType FuncType;
    }

    [Serializable]
    public class TownStyleData
    {
        public int Id;
        public int SortKey;
        public float TownCoinMult;
        public int GroupId;
        public List<TownNameSystemFuncData> BaseCategoryValue;
        public List<TownNameSystemFuncData> SubCategoryValue;
        public TownNameSystemFuncData RoadCount;
        public TownNameSystemFuncData RoadMaxCount;
        public TownNameSystemFuncData RailCount;
        public TownNameSystemFuncData RailMaxCount;
        public string Name;
    }

    [Serializable]
    public class TownNameData
    {
        public int Id;
        public string Name;
        public int StyleBGroupId;
        public int SymbolDataId;
    }
}
