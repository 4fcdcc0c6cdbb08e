/*
 * Drives a card detail popup that positions itself through its RectTransform. Next to a card's
 * help text, it shows either a character image with a coin price or an instantiated building icon.
 * SetCardInfo skips the work when it is handed the card already shown. SetTextField switches to
 * plain text and clears the remembered card, so the next SetCardInfo always redraws. The building
 * icon is created only in Start, so Start must run before SetCardInfo or SetTextField.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CardDetailWindow : EngineInitializeBehaviour
    {
        // 説明文
        public Text TextField;

        // 場に出してた時の説明文
        public Text IconField;

        // 立ち絵のImage
        public Image CharaImage;

        // コイン表示用
        public Image CoinIcon;
        public ImageFontValueRoot CoinLabel;

        // 建物表示用
        public GameObject BuildingIconPrefab;
        public GameObject InfoRoot;

        // アイコン参照用
        private BuildingListButtonRoot buildingIcon;
        private RectTransform rectTransform;

        // 設定されているカードの情報
        private Machikoro.CardViewModel cardViewModel;

        public bool IsShowing
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        void Start()
        {
            rectTransform = this.gameObject.GetComponent<RectTransform>();
            // A single building icon is created under InfoRoot and reused for every card the
            // window shows.
            var icon = InstantiatePrefab(BuildingIconPrefab, InfoRoot, false);
            buildingIcon = icon.GetComponentInChildren<BuildingListButtonRoot>();
        }

        // この値になるように位置調整
        public void SetPosition(Vector2 pos)
        {
            // The RectTransform is also fetched lazily here, so positioning works even before
            // Start has run.
            if (rectTransform == null)
            {
                rectTransform = this.gameObject.GetComponent<RectTransform>();
            }

            rectTransform.anchoredPosition = pos;
        }

        public void SetBottomAnchor()
        {
            if (rectTransform == null)
            {
                rectTransform = this.gameObject.GetComponent<RectTransform>();
            }

            // Only the vertical anchors move, to the bottom edge, with the window placed 70 units
            // above it; SetDefaultAnchor does the same at the top edge, placing the window 50
            // units down.
            rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0f);
            rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 0f);
            rectTransform.anchoredPosition = new Vector2(0f, 70f);
        }

        public void SetDefaultAnchor()
        {
            if (rectTransform == null)
            {
                rectTransform = this.gameObject.GetComponent<RectTransform>();
            }

            rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 1f);
            rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 1f);
            rectTransform.anchoredPosition = new Vector2(0f, -50f);
        }

        public Vector2 GetPosition()
        {
            if (rectTransform == null)
            {
                rectTransform = this.gameObject.GetComponent<RectTransform>();
            }

            return rectTransform.anchoredPosition;
        }

        public void SetCardInfo(Machikoro.CardViewModel card, bool showIcon, ECardViewInfo infoType)
        {
            // A null card clears the text and the coin label, then matches the stored null below
            // and returns, so the icon and the image keep their last state.
            if (card == null)
            {
                this.cardViewModel = card;
                this.TextField.text = string.Empty;
                CoinLabel.SetValue(0, 0f);
            }

            if (this.cardViewModel == card)
            {
                return;
            }

            this.cardViewModel = card;

            this.TextField.text = card.BattleHelp;
            this.IconField.text = card.BattleHelp;

            // showIcon picks one presentation: true shows the building icon, false shows the
            // character image, the coin icon and the price.
            this.CoinIcon.gameObject.SetActive(!showIcon);
            this.CoinLabel.gameObject.SetActive(!showIcon);

            CoinLabel.SetValue(card.BattlePrice, 0f);

            buildingIcon.SetButtonActive(showIcon);
            this.CharaImage.gameObject.SetActive(!showIcon);

            if (showIcon)
            {
                buildingIcon.SetCardListItem(new Machikoro.CardListItem(card));
                buildingIcon.SetVisibleInfomation(infoType);
            }
        }

        public void SetTextField(string text)
        {
            // Forgetting the card means a later SetCardInfo with the same card is not skipped.
            cardViewModel = null;
            this.TextField.text = text;
            this.CharaImage.gameObject.SetActive(true);
            this.buildingIcon.SetButtonActive(false);
            this.CoinLabel.gameObject.SetActive(false);
            this.CoinIcon.gameObject.SetActive(false);
        }

        public void SetChara()
        {
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }
        public void HideMenu()
        {
            gameObject.SetActive(false);
        }
    }
}
