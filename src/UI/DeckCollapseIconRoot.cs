/*
 * Wraps one DeckCollapseIcon created from a prefab under this object and forwards player, add and
 * remove calls to it. SetPrefab must run before the other methods, because it creates the icon
 * they use. The dice value is the list index plus one, so index 0 shows 1.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    // デッキ返し用のアイコンをつかさどるルート
    public class DeckCollapseIconRoot : EngineBehaviour
    {
        private int listIndex;

        // dice collapse icon.
        private DeckCollapseIcon iconObject;


        // [アイコンオブジェクトを設定]
        // リストのインデックスから取得する番号を計算する使用
        public void SetPrefab( GameObject prefab ,int index)
        {
            listIndex = index;
            var iconObj = InstantiatePrefab(prefab, gameObject, true).gameObject;
            iconObject = iconObj.GetComponentInChildren<DeckCollapseIcon>();
            iconObject.SetDiceValue(listIndex + 1);
        }

        public void SetPlayerIndex(int index)
        {
            iconObject.SetPlayerIndex(index);
        }

        public void AddBuilding(CardViewModel card)
        {
            iconObject.AddBuilding(card);
        }

        public void RemoveBuilding(CardViewModel card)
        {
            iconObject.RemoveBuilding(card);
        }
        public void RemoveAllBuildings()
        {
            iconObject.RemoveAllBuildings();
        }
    }
}
