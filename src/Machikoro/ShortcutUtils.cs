/*
 * Groups ShortcutType values into menu destinations through plain equality checks. Each method is
 * a pure predicate with no shared state.
 */
namespace Machikoro
{
    public static class ShortcutUtils
    {
        /// <summary>
        /// ホームにある情報に関するショートカットタイプかどうか
        /// </summary>
        public static bool IsHomeTopMenu(this ShortcutType type)
        {
            // Seven values count as home shortcuts. KoroTicketShop returns true here, and
            // HomeShopOpen belongs here rather than to IsShopMenu.
            return type == ShortcutType.HomeTop || type == ShortcutType.HomeRanking
              || type == ShortcutType.HomeRankingReward || type == ShortcutType.HomeMenuOpen
              || type == ShortcutType.HomeFriendOpen || type == ShortcutType.HomeCardOpen
              || type == ShortcutType.HomeShopOpen
              || type == ShortcutType.KoroTicketShop;
        }

        /// <summary>
        /// ガチャに関する情報かどうか
        /// </summary>
        public static bool IsGachaMenu(this ShortcutType type)
        {
            // The four gacha shortcut values return true.
            return type == ShortcutType.Gacha || type == ShortcutType.GachaGold
                || type == ShortcutType.GachaDiamond || type == ShortcutType.GachaChara;
        }

        /// <summary>
        /// バトルセレクトに関する情報かどうか
        /// </summary>
        public static bool IsSceneBattleMenu(this ShortcutType type)
        {
            // The six battle-select values return true; anything else returns false.
            return type == ShortcutType.BattleSelectTop || type == ShortcutType.BattleSelectQuestTop
              || type == ShortcutType.BattleSelectEventTop || type == ShortcutType.BattleSelectFriendTop
              || type == ShortcutType.BattleSelectRankingTop || type == ShortcutType.BattleSelectQuest;
        }

        /// <summary>
        /// ショップに入るショートカットタイプかどうか
        /// </summary>
        public static bool IsShopMenu(this ShortcutType type)
        {
            // Only ShopMenuTop returns true.
            return type == ShortcutType.ShopMenuTop;
        }

        /// <summary>
        /// 図鑑に入るショートカットタイプかどうか
        /// </summary>
        public static bool IsPictureBookMenu(this ShortcutType type)
        {
            return type == ShortcutType.PictureBookCard || type == ShortcutType.PictureBookChara;
        }

        /// <summary>
        /// 合成・進化・覚醒・売却に入るショートカットタイプかどうか
        /// </summary>
        public static bool IsConbinerMenu(this ShortcutType type)
        {
            // The four combiner values return true, one for each of combine, evolve, awaken and
            // sell.
            return type == ShortcutType.CombinerMenuCobine || type == ShortcutType.CombinerMenuEvolve
              || type == ShortcutType.CombinerMenuAwaken || type == ShortcutType.CombinerMenuSell;
        }
    }
}
