/*
 * A gacha entry button in the menu's list. SetInfo records the gacha id and overrides the base and
 * face sprites, each only when its Image is assigned. SetStartSelectMode sets the button's
 * selected state with the other two SetSelected flags false.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;

namespace UI
{
    public class GachaMenuListButtonRoot : EngineBehaviour
    {
        public int GachaId
        {
            get;
            private set;
        }

        public Image ButtonBaseImage;

        public Image ButtonImage;

        public ButtonBase Button;

        public void SetInfo(int gachaId, Sprite baseSprite, Sprite imageSprite)
        {
            GachaId = gachaId;

            if (ButtonBaseImage != null)
            {
                ButtonBaseImage.overrideSprite = baseSprite;
            }
            if (ButtonImage != null)
            {
                ButtonImage.overrideSprite = imageSprite;
            }
        }

        public void SetStartSelectMode(bool isSelect)
        {
            if (Button != null)
            {
                Button.SetSelected(isSelect, false, false);
            }
        }
    }
}
