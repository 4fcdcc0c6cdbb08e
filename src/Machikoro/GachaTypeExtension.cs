/*
 * Classifies GachaType values: only Gold is a gold gacha, only Parking1 to Parking3 are parking
 * gachas, and every other value, including any added later, answers false to both.
 */
namespace Machikoro {
	public static class GachaTypeExtension{
		// ゴールドガチャかどうか
		public static bool IsGoldGacha(this GachaType type){
			switch (type) {
			case GachaType.Gold:
				return true;
			default:
				return false;
			}
		}

        // パーキングガチャかどうか
        public static bool IsParkingGacha(this GachaType type)
        {
            switch (type)
            {
                case GachaType.Parking1:
                case GachaType.Parking2:
                case GachaType.Parking3:
                   return true;
                default:
                    return false;
            }
        }

    }
}
