/*
 * Shows a price by turning on only the pay icon whose currency matches priceType (diamond, gold or
 * ticket) and writing the given text. Any other price type leaves all three icons off, and each
 * unassigned reference is skipped.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class ShopMenuPriceManger : EngineBehaviour
    {
        public GameObject PayIconDiamond;
        public GameObject PayIconGold;
        public GameObject PayIconTicket;
        public UnityEngine.UI.Text PriceText;
        public void SetInfo(ItemType priceType, string priceText)
        {
            if (PayIconDiamond != null)
            {
                PayIconDiamond.SetActive(priceType == ItemType.Diamond);
            }
            if (PayIconGold != null)
            {
                PayIconGold.SetActive(priceType == ItemType.Gold);
            }
            if (PayIconTicket != null)
            {
                PayIconTicket.SetActive(priceType == ItemType.Ticket);
            }
            if (PriceText != null)
            {
                PriceText.text = priceText;
            }
        }
    }
}
