/*
 * Shows one entry of a box gacha's contents: a building card, its name, its battle help text and a
 * held/capacity count. Awake creates the card from BuildingListPrefab under CardPos and works out
 * a scale from CardPos's rect, so it must run before SetInfo. SetInfo builds a CardViewModel from
 * the entry's card id and pushes its name, help text and list item into the labels and the card
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;
using System.Text;

namespace UI
{
    public class GachaBoxDetailIconRoot : EngineBehaviour
    {
        /// <summary>
        /// 建物Prefab
        /// </summary>
        public GameObject BuildingListPrefab;

        /// <summary>
        /// 建物Script
        /// </summary>
        BuildingListButtonRoot CardButtonRoot;

        /// <summary>
        /// 建物カード名
        /// </summary>
        public Text ItemName;

        /// <summary>
        /// カードの場所
        /// </summary>
        public GameObject CardPos;

        /// <summary>
        /// カードの説明文
        /// </summary>
        public Text CardText;

        /// <summary>
        /// 在庫と上限の表示
        /// </summary>
        public Text StokAndCapacityNum;

        /// <summary>
        /// カードの大きさ
        /// </summary>
        Vector2 BuildingCardSize;

        void Awake()
        {
            //カードButton生成
            var cardPopup = InstantiatePrefab(BuildingListPrefab, CardPos, false);
            CardButtonRoot = cardPopup.GetComponentInChildren<BuildingListButtonRoot>();
            CardButtonRoot.SetButtonActive(true);

            // Example: CardPos at local scale 1 with a 200 by 280 rect gives cardScale (0.01,
            // 0.01) and BuildingCardSize (2, 2.8). SetInfo later applies that vector as the card's
            // local scale.
            Vector2 cardScale = new Vector2(CardPos.transform.localScale.x / 100, CardPos.transform.localScale.y / 100);
            Rect cardPosSize = CardPos.GetComponent<RectTransform>().rect;
            BuildingCardSize = new Vector2(cardPosSize.width * cardScale.x, cardPosSize.height * cardScale.y);
        }

        public void SetInfo(BoxGachaListRoot.BoxGachaItemList data)
        {
            CardViewModel viewModel = new CardViewModel(new CardModel { card_id = data.CardId });
            ItemName.text = viewModel.Name;
            CardText.text = viewModel.BattleHelp;

            // The text reads held/capacity. For example, CardNum 3 and CapacityNum 5 give "3/5".
            StringBuilder number = new StringBuilder();
            number.Append(data.CardNum.ToString());
            number.Append("/");
            number.Append(data.CapacityNum.ToString());
            StokAndCapacityNum.text = number.ToString();

            CardButtonRoot.SetCardListItem(new CardListItem(viewModel));
            CardButtonRoot.SetButtonActive(true);

            CardButtonRoot.transform.localScale = BuildingCardSize;

            // Each call to SetInfo sets the card's inner ButtonBase back to the normal button
            // type.
            CardButtonRoot.GetComponentInChildren<ButtonBase>().ButtonType = EButtonType.Button_Type_Normal;
        }
    }
}
