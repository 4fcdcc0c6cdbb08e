/*
 * Shows the buildings registered for one dice value as a row of icon slots, with the number drawn
 * by DiceLabel or replaced by OtherLabel. Awake creates one icon per root and an empty card list.
 * AddBuilding and RemoveBuilding change the list, refresh the icons and queue an enter or exit
 * clip, which LateUpdate then plays. OnEnable replays the last queued clip so a re-enabled tile
 * takes the pose of its latest change. Initialize re-applies the stored dice value and the icons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Machikoro;

namespace UI
{
    // タイル状の建物アイコン
    public class DeckCollapseIcon : EngineInitializeBehaviour
    {

        // ビルディングアイコンプレハブ
        public GameObject BuildingIconPrefab;

        // 建物アイコンルート（子供のインデックス順に並んでいる必要がある）
        public GameObject[] BuildingIconRoots;

        // 作ったアイコン
        private BuildingIconBase[] iconBaseList;

        // ダイス番号
        public ImageFontValueDigit DiceLabel;

        // その他表記
        public GameObject OtherLabel;

        // 建物一覧
        private List<CardViewModel> cardList;

        // さいころ番号
        private int diceValue;

        private Animator animator;

        private int playerIndex
            ;
        /// <summary>
        /// Set by the add and remove methods and cleared by LateUpdate once the queued
        /// animationName has been played.
        /// </summary>
        private bool playAnimation = false;
        private string animationName = string.Empty;


        // [インデックスで指定したカードデータを取得]
        // @param		index		指定番号
        // @return		指定したカードデータ　存在しないならnull
        public CardViewModel GetCard(int index)
        {
            // An index at or past the count gives null instead of throwing; e.g. with 2 cards,
            // GetCard(2) returns null.
            if (index >= cardList.Count)
            {
                return null;
            }
            return cardList[index];
        }

        public int GetCardCount()
        {
            return cardList.Count;
        }

        void Awake()
        {
            cardList = new List<CardViewModel>();
            animator = gameObject.GetComponentInChildren<Animator>();

            // 建物アイコン生成
            if (BuildingIconPrefab != null)
            {
                iconBaseList = new BuildingIconBase[BuildingIconRoots.Length];
                for (int i = 0; i < BuildingIconRoots.Length; i++)
                {
                    // Each root gets its own prefab copy. The icon component is searched including
                    // inactive children, and the root stays hidden until a card is shown in it.
                    var obj = InstantiatePrefab(BuildingIconPrefab, BuildingIconRoots[i], false);
                    iconBaseList[i] = obj.GetComponentInChildren<BuildingIconBase>(true);
                    BuildingIconRoots[i].SetActive(false);
                }
            }
        }

        public void LateUpdate()
        {
            // OnEnable で アニメーション設定すると壊れる
            if( playAnimation && animationName != string.Empty ) {
                PlayAnimation(animationName);
                playAnimation = false;
            }
        }

        void OnEnable()
        {
            // An empty name means no building change has happened yet, so nothing plays on the
            // first enable.
            if (animationName != string.Empty)
            {
                //アイコンを開店させながら開く
                PlayAnimation(animationName);
            }
        }


        protected override void Initialize()
        {
            base.Initialize();
            var tr = GetComponent<Transform>();
            tr.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            // 番号反映し直す
            SetDiceValue(diceValue);
            // アイコン更新
            UpdateIcon();
        }

        public void SetPlayerIndex(int index)
        {
            playerIndex = index;
        }

        private void PlayAnimation(string animName)
        {
            // Skipping when layer 0 is already in the requested state keeps a repeated call from
            // restarting the clip.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(animName))
            {
                return;
            }
            animator.Play(animName);
        }

        // [建物を追加]
        // 建物を登録し、アイコンを更新する
        public void AddBuilding(CardViewModel data)
        {
            // 既に含まれている
            if (cardList.Contains(data))
            {
                return;
            }
            cardList.Add(data);
            UpdateIcon();

            // The clip number is the new card count clamped to 1 through 5; e.g. the third card
            // plays "BattleCardChagne3In", and the seventh still plays the 5 variant.
            int index = Mathf.Clamp(cardList.Count, 1,5);
            animationName = "BattleCardChagne" + index + "In";
            playAnimation = true;

        }

        public void RemoveBuilding(CardViewModel card)
        {
            bool removed = false;
            for (int i=0;i< cardList.Count;i++)
            {
                if (cardList[i].UniqueId == card.UniqueId)
                {
                    cardList.RemoveAt(i);
                    removed = true;
                    break;
                }
            }
            if (!removed)
            {
                // 該当なし
                return;
            }

            UpdateIcon();

            // Adding 1 gives the count before removal, so going from 3 cards to 2 plays
            // "BattleCardChagne3Out". Removing the only card plays the 1 variant.
            int index = Mathf.Clamp(cardList.Count+1, 1, 5);
            animationName = "BattleCardChagne" + index + "Out";
            playAnimation = true;
        }

        public void RemoveAllBuildings()
        {
            cardList.Clear();
            animationName = "BattleCardChagne0Idle";
            playAnimation = true;
        }

        // [アイコン更新]
        public void UpdateIcon()
        {
            // Slot i shows card start + i, where start is the card count minus the slot count,
            // floored at 0, so the newest cards fill the slots. For example, 3 slots and 5 cards
            // show cards 2, 3 and 4. With 2 cards, slots 0 and 1 are filled and the loop returns
            // at slot 2.
            for (int i = 0; i < iconBaseList.Length; i++)
            {
                if (i >= cardList.Count)
                {
                    return;
                }
                // リストの後ろから取得していく
                int index = cardList.Count - iconBaseList.Length;
                if ( index  < 0 )
                {
                    index = 0;
                }
                var item = new CardListItem( cardList[index + i]);
                iconBaseList[i].SetVisible(true);
                iconBaseList[i].SetCardListItem(item);
            }
        }

        public void SetDiceValue(int value)
        {
            diceValue = value;

            // Values above 12 hide the digit and show OtherLabel; e.g. 13 shows only OtherLabel,
            // while 1 through 12 show the number.
            if (diceValue > 12)
            {
                DiceLabel.gameObject.SetActive(false);
                OtherLabel.SetActive(true);
            }
            else
            {
                DiceLabel.gameObject.SetActive(true);
                DiceLabel.SetValue(diceValue);
                OtherLabel.SetActive(false);
            }
        }
    }
}
