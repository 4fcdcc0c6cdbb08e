/*
 * Shows one of several rarity objects for a title: a null title hides the whole object, and
 * otherwise only the element whose index plus one equals the rarity's numeric value stays active.
 */
using Machikoro;
using UnityEngine;

namespace UI {
    public class PlayerTitleGetIcon : EngineBehaviour {
        public GameObject[] TitleRarityList;
        public PlayerTitleData TitleData { get; private set; }

        public void SetData(PlayerTitleData data) {
            TitleData = data;

            if (TitleData == null) {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            for (int i = 0; i < TitleRarityList.Length; i++) {
                TitleRarityList[i].SetActive(((i + 1) == (int)TitleData.RarityType));
            }
        }
    }
}
