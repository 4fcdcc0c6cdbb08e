/*
 * Holds the art and settings for one gacha in the shop, set in the inspector: its id, a
 * GachaSubType, sprite arrays for the tab, draw counts, pickup and banner, the sprites for the
 * single and multi draw buttons, the info sprites, and two flags for info on each button. Nothing
 * in this class writes these fields. Its only logic is the three tab getters, which read fixed
 * positions of TabImage: base, button image and text image, in that order.
 */
using UnityEngine;

namespace UI
{
    public class EachGachaShopMaterial : EngineBehaviour
    {
        /// <summary>
        /// ガチャID
        /// </summary>
        public int GachaId;

        /// <summary>
        /// ガチャタイプ
        /// </summary>
        public GachaSubType gachaSubType;

        /// <summary>
        /// ガチャタブの画像(タブ、文字画像)
        /// </summary>
        public Sprite[] TabImage;

        /// <summary>
        /// ガチャガチャ画像1,5
        /// </summary>
        public Sprite[] NumberImage;

        /// <summary>
        /// ピックアップ画像
        /// </summary>
        public Sprite[] PickUpImage;

        /// <summary>
        /// ガチャバナー画像
        /// </summary>
        public Sprite[] BannerImage;

        /// <summary>
        /// ガチャ1
        /// </summary>
        public Sprite SingleGachaButtonImage;

        /// <summary>
        /// ガチャ5
        /// </summary>
        public Sprite MultiGachaButtonImage;

        /// <summary>
        /// 説明アイコン
        /// </summary>
        public Sprite InfoIcon;

        /// <summary>
        /// 説明引きはなるやつ
        /// </summary>
        public Sprite InfoFrare;

        public bool SingleButtonInfo;

        public bool MultiButtonInfo;

        /// <summary>
        /// The explicit values 0 to 3 fix each subtype's integer, so a cast to or from int gives
        /// the same result even if the members are reordered.
        /// </summary>
        public enum GachaSubType
        {
            NormalType = 0,
            LimitType = 1,
            BoxType = 2,
            OpenInTimeGacha = 3,
        }

        public Sprite GetTabButtonBaseImage()
        {
            // TabImage needs at least three sprites. With fewer, this getter or the ones at
            // indices 1 and 2 throw IndexOutOfRangeException.
            return TabImage[0];
        }

        public Sprite GetTabButtonImage()
        {
            return TabImage[1];
        }

        public Sprite GetTabButtonTextImage()
        {
            return TabImage[2];
        }
    }
}
