/*
 * Lays out the cards of a multi-card gacha draw on fixed slots. Awake places one card object under
 * every entry of GachaPosList. SetGachaList hides them all and fills the slots chosen from
 * gachaOrderList for the card count, face down, adding an effect behind high-rarity cards.
 * OpenGacha turns one placed card face up, and EnableButtons toggles the card colliders and the
 * close button.
 */
using Machikoro;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class GachaResultRoot : EngineBehaviour
    {
        public GameObject[] GachaPosList;    //ガチャランダム出現位置
        public GameObject GachaPrefab;       //ガチャランダム生成Prefub
        public GameObject EffectPrefab;      //ガチャ提示演出Prefub
        public GameObject CloseButton;

        BattleCard[] gachaResultList;
        List<CardViewModel> gachaList;

        // 位置検索結果
        static readonly int[][] gachaOrderList = {
                new int[]{ 10 },
                new int[]{ 2, 7 },
                new int[]{ 1, 3, 7 },
                new int[]{ 1, 3, 6, 8 },
                new int[]{ 1, 2, 3, 6, 8 },
                new int[]{ 1, 2, 3, 6, 7, 8 },
                new int[]{ 0, 1, 3, 4, 6, 7, 8 },
                new int[]{ 0, 1, 2, 3, 4, 6, 7, 8 },
                new int[]{ 0, 1, 2, 3, 4, 5, 6, 8, 9 },
                new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }
        };

        void Awake()
        {
            // ランダムカードを生成し全部位置を指定する。
            gachaResultList = new BattleCard[GachaPosList.Length];
            for (int i = 0; i < GachaPosList.Length; i++)
            {
                var result = InstantiatePrefab(GachaPrefab, GachaPosList[i], false);
                gachaResultList[i] = result.GetComponentInChildren<BattleCard>();
            }
        }

        public void SetGachaList(List<CardViewModel> list, List<bool> ownedList)
        {
            gachaList = list;
            // Row index into gachaOrderList, so the list must hold 1 to 10 cards.
            int param = gachaList.Count - 1;

            for ( int i = 0; i < gachaResultList.Length; i++ )
            {
                gachaResultList[ i ].HideCard( 0.0f );
            }

            // 配置する部品をすべて裏向きで初期化する。
            for (int i = 0; i < gachaList.Count; i++)
            {
                int index = gachaOrderList[param][i];
                // ownedList must be parallel to list; the negated owned flag is what SetCard
                // receives, so an unowned card passes true.
                gachaResultList[index].SetCard(gachaList[i], !ownedList[i] );
                gachaResultList[index].ShowCard(false);

                // Legend and higher get an extra effect, placed as the first sibling so it draws
                // behind the card.
                if (gachaList[i].Rarity >= BuildingRank.Legend)
                {
                    var instance = InstantiatePrefab(EffectPrefab, GachaPosList[index], false);
                    instance.transform.SetAsFirstSibling();
                }
            }
        }

        // 1枚ガチャを開く
        public void OpenGacha(int index)
        {
            // An index at or past the drawn count is ignored.
            if (index >= gachaList.Count)
            {
                return;
            }

            int cardIndex = gachaOrderList[gachaList.Count - 1][index];
            gachaResultList[cardIndex].ShowCard(false);
        }

        public void EnableButtons(bool set)
        {
            // With a single card, enabling leaves the colliders unchanged while disabling always
            // reaches them; the close button follows set in every case.
            if (gachaList.Count > 1 || set == false)
            {
                for (int i = 0; i < gachaList.Count; i++)
                {
                    int cardIndex = gachaOrderList[gachaList.Count - 1][i];
                    gachaResultList[cardIndex].EnableCollider(set);
                }
            }
            CloseButton.gameObject.SetActive(set);
        }

        public void ShowMenu()
        {
            gameObject.SetActive( true );
        }

        public void HideMenu()
        {
            gameObject.SetActive( false );
        }

        public bool IsHideDetailCard(BattleCard card)
        {
            // Slot 10 is the slot that single-card draws use.
            return card == gachaResultList[10];
        }

    }
}
