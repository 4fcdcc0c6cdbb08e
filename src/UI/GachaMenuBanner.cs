/*
 * Sets the banner through overrideSprite, and does nothing when no Image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Model;

namespace UI
{
    public class GachaMenuBanner : EngineBehaviour
    {
        public Image BannerImage;

        public void SetImage(Sprite image)
        {
            if (BannerImage != null)
            {
                BannerImage.overrideSprite = image;
            }
        }
    }
}
