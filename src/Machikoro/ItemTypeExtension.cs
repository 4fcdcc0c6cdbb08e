/*
 * Groups helpers over item ids and enums: ItemType checks, a cached list of MiscItemType values,
 * and the packing of a flag type and an item id into one int, done the same way for FlagType and
 * TeamFlagType.
 */
using System;

namespace Machikoro {
	public static class ItemTypeExtension
	{
		// カードタイプかどうか
		public static bool IsCardType(this ItemType type){
			switch (type) {
			case ItemType.Card:
				return true;
			default:
				return false;
			}
		}

        // ダイヤかどうか
        public static bool IsDiamond(this ItemType type)
        {
            return ( type == ItemType.Diamond || type == ItemType.DiamondCharge );
        }
    }

	public static class MiscItemTypeUtils
	{
		static MiscItemType[] values;

		static void SetupEnumValues(){
			if (values == null) {
				values = Enum.GetValues (typeof(MiscItemType)) as MiscItemType[];
			}
		}

		/// <summary>
		/// Returns the same cached array on every call, so changing its contents changes what later
		/// callers see.
		/// </summary>
		public static MiscItemType[] GetValues() {
			SetupEnumValues ();
			return values;
		}
	}

	public static class FlagTypeUtils
	{
		const int FlagTypeItems = 1000000; // AB T SSSSSS Aはアイテムタイプ、Tは未使用、Bは今後の予約用、SSSSSSはそのアイテムのアイテムIDとなる

		/// <summary>
		/// Example: IdToFlagId with type 3 and id 42 gives 3000042; GetFlagType then returns type 3
		/// and FlagIdToId returns 42.
		/// </summary>
		public static FlagType GetFlagType(int flagId) {
			int flagType = flagId / FlagTypeItems;
			FlagType ret = (FlagType)flagType;
			return ret;
		}

		public static int IdToFlagId(FlagType flagType, int id) {
			int flagId = (int)flagType * FlagTypeItems + id;
			return flagId;
		}

		public static int FlagIdToId(FlagType flagType, int flagId) {
			// Keeps the low six digits; the flagType argument does not enter the result.
			int ret = flagId % FlagTypeItems;
			return ret;
		}

		public static bool IsFlagId(int flagId) {
			// Any id with a nonzero type part, that is 1000000 or more, counts as a flag id.
			return flagId >= FlagTypeItems;
		}
	}

	public static class TeamFlagTypeUtils
	{
		const int TeamFlagTypeItems = 1000000;

		public static TeamFlagType GetFlagType(int flagId) {
			int flagType = flagId / TeamFlagTypeItems;
			TeamFlagType ret = (TeamFlagType)flagType;
			return ret;
		}

		public static int IdToFlagId(TeamFlagType flagType, int id) {
			int flagId = (int)flagType * TeamFlagTypeItems + id;
			return flagId;
		}

		public static int FlagIdToId(TeamFlagType flagType, int flagId) {
			int ret = flagId % TeamFlagTypeItems;
			return ret;
		}

		public static bool IsFlagId(int flagId) {
			return flagId >= TeamFlagTypeItems;
		}
	}

}
