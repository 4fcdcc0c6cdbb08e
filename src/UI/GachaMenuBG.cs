/*
 * Sets the menu background through overrideSprite, and does nothing when no Image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;

namespace UI
{
    public class GachaMenuBG : EngineBehaviour
    {
        public Image BG;

        public void SetBgImage(Sprite image)
        {
            if (BG != null)
            {
                BG.overrideSprite = image;
            }
        }
    }
}
