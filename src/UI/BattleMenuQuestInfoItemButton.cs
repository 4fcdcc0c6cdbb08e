/*
 * Represents one purchasable battle item: it holds the item id and price shown by
 * BattleMenuQuestInfo, plus a selected flag whose ON and OFF objects are toggled together,
 * starting unselected in Awake.
 */
using Machikoro;
using UnityEngine;


namespace UI
{
    public class BattleMenuQuestInfoItemButton : EngineBehaviour
    {
        public int ItemId { get; private set; }

        public ButtonBase ButtonBase;
        public ImageFontValueRoot GoldValue;
        public GameObject ItemON;
        public GameObject ItemOFF;

        /// <summary>
        /// Read by BattleMenuQuestInfo.GetEnabledItemIdList to collect chosen item ids, and changed
        /// only through SetIsUseItem.
        /// </summary>
        public bool IsSelected { get; private set; }

        private void Awake()
        {
            SetIsUseItem(false);
        }

        public void SetVisible(bool isVisible)
        {
            if (this.gameObject == null)
            {
                return;
            }
            this.gameObject.SetActive(isVisible);
        }

        public void SetEnable(bool isEnable)
        {
            if (this.ButtonBase == null)
            {
                return;
            }
            
            // Only interactability changes here; the selected flag is kept as it was.
            this.ButtonBase.interactable = isEnable;
        }

        public void SetInfo(int itemId, int coinValue)
        {
            ItemId = itemId;

            // 金額
            if (GoldValue != null)
            {
                GoldValue.SetValue(coinValue, 0f);
            }
        }

        public void SetIsUseItem(bool isUse)
        {
            IsSelected = isUse;

            if (ItemON != null)
            {
                ItemON.SetActive(isUse);
            }

            if (ItemOFF != null)
            {
                ItemOFF.SetActive(!isUse);
            }
        }
    }
}
