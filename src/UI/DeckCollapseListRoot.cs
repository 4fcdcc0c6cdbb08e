/*
 * Drives the row of dice-number tiles. Awake collects each DeckCollapseIconRoot child in hierarchy
 * order and gives child i the prefab and index i, so that child stands for dice value i+1. Adding
 * or removing a card touches each tile in the card's dice range, and the other calls fan out to
 * all tiles.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    // デッキ返し用のアイコンをつかさどるルート
    public class DeckCollapseListRoot : EngineInitializeBehaviour
    {

        public GameObject IconPrefab;

        // アイコンリスト
        private DeckCollapseIconRoot[] iconList;

        // Use this for initialization
        void Awake()
        {
            iconList = GetComponentsInChildren<DeckCollapseIconRoot>();
            for (int i = 0; i < iconList.Length; i++)
            {
                iconList[i].SetPrefab(IconPrefab, i);

            }
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Registers the buttons under this object with the scene once the engine initializes
            // it.
            Engine.SceneBase.RegisterButtons(this.gameObject);
        }

        // [プレイヤーのインデックスをセット]
        public void SetPlayerIndex(int index)
        {
            for (int i = 0; i < iconList.Length; i++)
            {
                iconList[i].SetPlayerIndex(index);
            }
        }
        

        // カード単物を追加
        public void AddBuilding(CardViewModel card)
        {
            CardBattleData battle = card.Battle;

            int min = battle.DiceValueMin;
            // The range covers Width values starting at DiceValueMin. For example, min 4 and width
            // 3 give 4, 5 and 6, stored in tiles 3, 4 and 5. A width of 0 or less leaves only min.
            int max = battle.DiceValueMin + battle.Width - 1;
            if (max < min)
            {
                max = min;
            }

            for (int i = min; i <= max; i++)
            {
                // 範囲外の場合は最後の列を変更する
                int index = i - 1;
                // Values outside 1 through 12 go to the last tile; e.g. a range of 11 to 13 adds
                // to tiles 10 and 11 and then to the last tile for 13.
                if (index < 0 || index > 11)
                {
                    index = iconList.Length - 1;
                }

                iconList[index].AddBuilding(card);
            }


        }

        public void RemoveBuilding(CardViewModel card)
        {
            CardBattleData battle = card.Battle;
            int min = battle.DiceValueMin;
            int max = battle.DiceValueMin + battle.Width - 1;
            if (max < min)
            {
                max = min;
            }
            for (int i = min; i <= max; i++)
            {
                // 範囲外の場合は最後の列を変更する
                int index = i - 1;
                if (index < 0 || index > 11)
                {
                    index = iconList.Length - 1;
                }
                // Uses the same range and fallback as AddBuilding, so a card is removed from the
                // tiles it was added to as long as its battle data is unchanged.
                iconList[index].RemoveBuilding(card);
            }
        }

        public void RemoveAllBuildings()
        {
            for (int i=0;i<iconList.Length;i++)
            {
                iconList[i].RemoveAllBuildings();
            }
        }
    }
}
