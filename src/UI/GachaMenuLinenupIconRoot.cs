/*
 * Fills one lineup list item according to its ViewType: a title, a total row, a card row or a free
 * text line, or nothing for an indent. The four roots are toggled first so that only the root
 * matching the type is visible, then only that part receives data. Title and text rows both read
 * the Title field, and total rows take only rarity and rate.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;

namespace UI
{
    public class GachaMenuLinenupIconRoot : EngineBehaviour
    {
        /// <summary>
        /// タイトル
        /// </summary>
        public GameObject TitleRoot;

        /// <summary>
        /// タイトルの文字
        /// </summary>
        public Text TitleText;

        /// <summary>
        /// 全体図
        /// </summary>
        public GachaMenuLinenupIconBase TotalRoot;

        /// <summary>
        /// カード
        /// </summary>
        public GachaMenuLinenupIconBase CardRoot;

        /// <summary>
        /// テキスト
        /// </summary>
        public GameObject TextRoot;

        /// <summary>
        /// 文字
        /// </summary>
        public Text Text;

        public void SetInfo(GachaMenuLinenupList.ViewModel data)
        {
            // A null entry leaves the item exactly as it was last drawn, because nothing is
            // toggled.
            if (data == null)
            {
                return;
            }

            if (TitleRoot != null)
            {
                TitleRoot.SetActive(data.ViewType == GachaMenuLinenupList.IconViewType.Title);
            }
            if (TotalRoot != null)
            {
                TotalRoot.SetActive(data.ViewType == GachaMenuLinenupList.IconViewType.Total);
            }
            if (CardRoot != null)
            {
                CardRoot.SetActive(data.ViewType == GachaMenuLinenupList.IconViewType.Card);
            }
            if (TextRoot != null)
            {
                TextRoot.SetActive(data.ViewType == GachaMenuLinenupList.IconViewType.Text);
            }

            // An indent shows no root, since every comparison above was false, and stops here. The
            // hidden parts keep their old data.
            if (data.ViewType == GachaMenuLinenupList.IconViewType.Indent)
            {
                // なにもしない
                return;
            }

            if (data.ViewType == GachaMenuLinenupList.IconViewType.Title && TitleText != null)
            {
                TitleText.text = data.Title;
            }
            if (data.ViewType == GachaMenuLinenupList.IconViewType.Total && TotalRoot != null)
            {
                TotalRoot.SetInfo(data.Rarity, data.ParcentText);
            }
            if (data.ViewType == GachaMenuLinenupList.IconViewType.Card && CardRoot != null)
            {
                // Card rows are the only ones that pass card type and category, which choose the
                // name colour, icon and background.
                CardRoot.SetInfo(data.Title, data.Rarity, data.ParcentText, data.CardType, data.CardCategory);
            }
            if (data.ViewType == GachaMenuLinenupList.IconViewType.Text && Text != null)
            {
                Text.text = data.Title;
            }
        }
    }
}
