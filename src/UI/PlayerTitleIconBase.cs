/*
 * Sets a title's text and rarity badge, picking the sprite at the rarity's numeric value minus
 * one. A value of 0 gives index -1 and, like any index past the sprite list, hides the badge
 * instead.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class PlayerTitleIconBase : EngineBehaviour {
        public Image RarityImage;
        public Sprite[] RaritySpriteList;
        public Text TitleText;

        public void SetInfo(string playerTitle, PlayerTitleRarityType rarityType) {
            if (TitleText != null) {
                TitleText.text = playerTitle;
            }

            if (RarityImage != null && RaritySpriteList != null) {
                var rarityIndex = (int)rarityType - 1;
                if (rarityIndex < 0 || RaritySpriteList.Length <= rarityIndex) {
                    RarityImage.gameObject.SetActive(false);
                    return;
                }

                RarityImage.gameObject.SetActive(true);
                RarityImage.overrideSprite = RaritySpriteList[rarityIndex];
            }
        }
    }
}
