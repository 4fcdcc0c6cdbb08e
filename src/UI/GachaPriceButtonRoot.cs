/*
 * One price button of the gacha menu: it shows or hides itself and displays a title, a diamond or
 * gold icon and the total price.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{

    /// <summary>
    /// ガチャボタンスクリプト、ガチャボタン一個分
    /// </summary>
    public class GachaPriceButtonRoot : EngineBehaviour
	{
        /// <summary>
        /// 宝石アイコン
        /// </summary>
        public GameObject DiamondIcon = null;

        /// <summary>
        /// ゴールドアイコン
        /// </summary>
        public GameObject GoldIcon = null;

        /// <summary>
        /// 値段
        /// </summary>
        public Text PriceText = null;

        /// <summary>
        /// タイトル
        /// </summary>
        public Text Title = null;

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        public void SetInfo(string title, PriceInfo price, int count)
        {
            // All four references are required; if any is missing, nothing is updated.
            if (DiamondIcon == null || GoldIcon == null || PriceText == null || Title == null)
            {
                return;
            }

            // Each icon is on only for its own currency, so a price type other than diamond or
            // gold shows neither.
            DiamondIcon.SetActive(price.Type == ItemType.Diamond);
            GoldIcon.SetActive(price.Type == ItemType.Gold);
            // Shows the unit price times the count, e.g. Num 300 and count 10 show 3000.
            PriceText.text = (price.Num * count).ToString();
            Title.text = title;
        }
    }
}
