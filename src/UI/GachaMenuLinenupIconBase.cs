/*
 * Draws one row of a gacha lineup: the card name tinted by card type, a category icon and
 * background, a rarity and a rate text. Awake creates a CardCategoryBGControl under CategoryBg
 * from a prefab once. The full SetInfo asks that control for the background sprite of the card
 * type, so the background changes only when both the prefab and CategoryBg are set. The short
 * SetInfo sets only rarity and rate, and total rows use it on its own. Every part is optional and
 * is skipped when not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class GachaMenuLinenupIconBase : EngineBehaviour
    {
        /// <summary>
        /// 文字色(まったく属性持っていない)
        /// </summary>
        public Color ColorNone;
        /// <summary>
        /// 文字色(青属性)
        /// </summary>
        public Color ColorBlue;
        /// <summary>
        /// 文字色(緑属性)
        /// </summary>
        public Color ColorGreen;
        /// <summary>
        /// 文字色(赤属性)
        /// </summary>
        public Color ColorRed;
        /// <summary>
        /// 文字色(紫属性)
        /// </summary>
        public Color ColorPurple;
        /// <summary>
        /// 文字色(ランドマーク属性)
        /// </summary>
        public Color ColorLandmark;
        /// <summary>
        /// 文字色(ブースタ属性)
        /// </summary>
        public Color ColorBoost;
        /// <summary>
        /// 文字色(家属性)
        /// </summary>
        public Color ColorHouse;
        /// <summary>
        /// 文字色(デコ属性)
        /// </summary>
        public Color ColorDeco;
        /// <summary>
        /// 文字色(魔法属性)
        /// </summary>
        public Color ColorMagic;
        /// <summary>
        /// 文字色(チーム属性)
        /// </summary>
        public Color ColorTeam;

        public RarityLabel Rarity;

        public Text Name;

        public Text Parcent;

        public Image CategoryIcon;

        public Image CategoryBg;

        public GameObject TypeIconBGControlPrefab;

        /// <summary>
        /// This stays null unless Awake found both CategoryBg and the prefab, and in that case
        /// SetInfo leaves the background unchanged.
        /// </summary>
        CardCategoryBGControl typeIconBGControl;

        void Awake()
        {
            // The null check on typeIconBGControl keeps a second control from being created if
            // this runs again.
            if (this.typeIconBGControl == null && CategoryBg != null && TypeIconBGControlPrefab != null)
            {
                var popup = InstantiatePrefab(TypeIconBGControlPrefab, CategoryBg.gameObject, true);
                typeIconBGControl = popup.GetComponent<CardCategoryBGControl>();
            }
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void SetInfo(string title, CardRarity rarity, string parcent, CardType cardType, CardCategory categoryId)
        {
            // 名前
            if (Name != null)
            {
                Name.text = title;
                // GetCardTextColor falls back to black for a card type it has no case for.
                Name.color = GetCardTextColor(cardType) ;
            }

            if (CategoryIcon != null)
            {
                // This assigns sprite rather than overrideSprite, so it replaces the Image's own
                // sprite, unlike the background below.
                CategoryIcon.sprite = ResourceManager.GetCategoryIcon(categoryId);
            }

            if (CategoryBg != null && typeIconBGControl != null)
            {
                CategoryBg.overrideSprite = typeIconBGControl.GetBGSprite(cardType);
            }

            // Rarity and rate go through the shorter overload, so both entry points set them the
            // same way.
            SetInfo(rarity, parcent);
        }

        /// <summary>
        /// 属性からカード上の文字色を取得
        /// </summary>
        /// <param name="CardType">属性</param>
        /// <returns>カード上の文字色</returns>
        private UnityEngine.Color GetCardTextColor(CardType CardType)
        {
            // Black is kept only for a CardType value that matches none of the cases. Every listed
            // type, from None to Team, takes its inspector colour.
            UnityEngine.Color textColor = UnityEngine.Color.black;

            switch (CardType)
            {
                // 属性なし
                case Machikoro.CardType.None:
                    textColor = ColorNone;
                    break;
                // 青
                case Machikoro.CardType.Blue:
                    textColor = ColorBlue;
                    break;
                // 緑
                case Machikoro.CardType.Green:
                    textColor = ColorGreen;
                    break;
                // 赤
                case Machikoro.CardType.Red:
                    textColor = ColorRed;
                    break;
                // 紫
                case Machikoro.CardType.Purple:
                    textColor = ColorPurple;
                    break;
                // ランドマーク
                case Machikoro.CardType.Landmark:
                    textColor = ColorLandmark;
                    break;
                // ブースター
                case Machikoro.CardType.Boost:
                    textColor = ColorBoost;
                    break;
                // 家
                case Machikoro.CardType.House:
                    textColor = ColorHouse;
                    break;
                // デコ
                case Machikoro.CardType.Deco:
                    textColor = ColorDeco;
                    break;
                // マジック
                case Machikoro.CardType.Magic:
                    textColor = ColorMagic;
                    break;
                // チーム
                case Machikoro.CardType.Team:
                    textColor = ColorTeam;
                    break;
            }

            return textColor;
        }

        public void SetInfo(CardRarity rarity, string parcent)
        {
            // レアリティ
            if (Rarity != null)
            {
                Rarity.SetRarity(rarity);
            }
            // 確率
            if (Parcent != null)
            {
                Parcent.text = parcent;
            }
        }

        /// <summary>
        /// 枠スプライトの並び
        /// </summary>
        enum FrameSprite
        {
            /// <summary>
            /// Blue to Magic take the values 0 to 7 in declaration order, and GetFrameSpriteIndex
            /// returns these numbers.
            /// </summary>
            Blue,
            Green,
            Red,
            Purple,
            Landmark,
            Boost,
            Deco,
            Magic,
        }

        /// <summary>
        /// 引数のCardTypeと対応する枠スプライトのインデックスを返す
        /// </summary>
        /// <param name="type">属性</param>
        int GetFrameSpriteIndex(CardType type)
        {
            //引数のCardTypeに対応するインデックスを返す
            int index = 5;
            // Types with no case here, such as None, House and Team, keep the starting index 5,
            // the same index Boost gets. For example, House returns 5.
            switch (type)
            {
                case CardType.Blue:
                    index = (int)FrameSprite.Blue;
                    break;
                case CardType.Green:
                    index = (int)FrameSprite.Green;
                    break;
                case CardType.Red:
                    index = (int)FrameSprite.Red;
                    break;
                case CardType.Purple:
                    index = (int)FrameSprite.Purple;
                    break;
                case CardType.Landmark:
                    index = (int)FrameSprite.Landmark;
                    break;
                case CardType.Boost:
                    index = (int)FrameSprite.Boost;
                    break;
                case CardType.Deco:
                    index = (int)FrameSprite.Deco;
                    break;
                case CardType.Magic:
                    index = (int)FrameSprite.Magic;
                    break;
            }
            return index;
        }
    }
}
