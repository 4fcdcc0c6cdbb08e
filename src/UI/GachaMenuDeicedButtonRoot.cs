/*
 * Represents one draw button in the gacha menu. It remembers the gacha id it was set up for and
 * shows the draw count either as a number or as a separate graphic for ten or more. It shows the
 * price through a ShopMenuPriceManger and can also show a message and an info image. ShowBasicData
 * hides the message and info parts, so callers reset with it before SetData and then show only
 * what applies. Each part is optional and is skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{    
    public class GachaMenuDeicedButtonRoot : EngineBehaviour
    {
        /// <summary>
        /// Only SetData writes this property, and it stays 0 until then.
        /// </summary>
        public int GachaId
        {
            get;
            private set;
        }
        public ButtonBase Button;

        public GameObject GachaNum0Root;

        public GameObject GachaNum10Root;

        public ImageFontValueRoot GachaNum0Value;

        public ShopMenuPriceManger Price;

        public GameObject MessageRoot;

        public Text MessageText;

        public GameObject InfoRoot;

        public Image InfoImage;

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void SetInteractable(bool interctable)
        {
            if (Button != null)
            {
                // The inverse is written first, so the final write always changes the value from
                // the one just before it.
                Button.interactable = !interctable;
                Button.interactable = interctable;
            }
        }

        /// <summary>
        /// Returns false when no Button is assigned, so callers treat a missing button as not
        /// clickable.
        /// </summary>
        public bool ButtonInteractable()
        {
            if (Button != null)
            {
                return Button.interactable;
            }
            return false;
        }

        public void ShowBasicData()
        {
            if (MessageRoot != null)
            {
                MessageRoot.SetActive(false);
            }
            if (InfoRoot != null)
            {
                InfoRoot.SetActive(false);
            }
        }

        public void SetData(int gachaId, int gachaNum, ItemType priceType, string priceText)
        {
            GachaId = gachaId;

            // A count of 10 or more shows GachaNum10Root instead of the number. For example, 5
            // shows GachaNum0Root with the value 5, while 10 shows only GachaNum10Root and leaves
            // GachaNum0Value unchanged.
            var isGachaNum10Root = gachaNum >= 10;
            if (GachaNum0Root != null)
            {
                GachaNum0Root.SetActive(!isGachaNum10Root);
            }
            if (GachaNum10Root != null)
            {
                GachaNum10Root.SetActive(isGachaNum10Root);
            }
            if (!isGachaNum10Root && GachaNum0Value != null)
            {
                GachaNum0Value.SetValue(gachaNum, 0f);
            }

            if (Price != null)
            {
                Price.SetInfo(priceType, priceText);
            }
        }

        /// <summary>
        /// Shows the message area and sets its text. UpdateMessageData changes only the text and
        /// leaves visibility as it is.
        /// </summary>
        public void ShowMessageData(string message)
        {
            if (MessageRoot != null)
            {
                MessageRoot.SetActive(true);
            }
            UpdateMessageData(message);
        }

        public void UpdateMessageData(string message)
        {
            if (MessageText != null)
            {
                MessageText.text = message;
            }
        }

        public void ShowInfoImage(Sprite image)
        {
            if (InfoRoot != null)
            {
                InfoRoot.SetActive(true);
            }
            if (InfoImage != null)
            {
                InfoImage.overrideSprite = image;
            }
        }
    }
}
