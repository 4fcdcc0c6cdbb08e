/*
 * Drives the picture-book screen. SetupList rebuilds the PictureBookList for one category and
 * shows the opened-over-total count and sort name. SetCardDetaile shows a chosen card in a
 * CardDetailBase, marks it in the list and toggles the level, voice and detail button roots. The
 * detail card is rebuilt from the card id at level 1 or the card's max level according to
 * LevelType, and ChangeLevelType rebuilds it on a change. Detail is created in Awake, so
 * SetCardDetaile does nothing before then.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Machikoro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PictureBookMainMenu : EngineBehaviour
    {
        #region //ステート

        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        //表示タイプ
        public enum ELevelType
        {
            Min,// 最低
            Max,// 最大
        }
        /// <summary>
        /// Starts at Min, so a shown card uses level 1 until ChangeLevelType picks Max.
        /// </summary>
        public ELevelType LevelType { get; private set; }

        #endregion

        public GameObject ItemList;
        public Animator animator;
        public Text CountText;
        public GameObject CardDetailPrefab;
        public GameObject CardDetailRoot;
        public GameObject LevelChangeButtonRoot;
        public GameObject VoiceButtonRoot;
        public GameObject DetaileButtonRoot;
        public GameObject SortRoot;
        public Text SortText;
        /// <summary>
        /// Stored by SetupButton and applied to the button roots whenever a card is shown.
        /// </summary>
        bool canLevelChange = false;
        bool isAvatarMode = false;
        public CardDetailBase Detail { get; private set; }

        public PictureBookList list;
        Machikoro.CardViewModel cardData;

        // Use this for initialization
        void Awake()
        {
            var old = InstantiatePrefab(CardDetailPrefab, CardDetailRoot, false);
            // Searches inactive children too, so the detail is found while hidden.
            Detail = old.GetComponentInChildren<CardDetailBase>(true);
            Detail.ShowIcon = false;
            // The level button root stays hidden until a card is displayed.
            LevelChangeButtonRoot.SetActive(false);
            if(VoiceButtonRoot != null)
                VoiceButtonRoot.SetActive(false);
            if (DetaileButtonRoot != null)
                DetaileButtonRoot.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);
            ItemList.SetActive(true);
        }

        /// <summary>
        /// ボタンの表示設定
        /// </summary>
        public void SetupButton(bool canLevelChange,bool isAvatarMode)
        {
            this.canLevelChange = canLevelChange;
            this.isAvatarMode = isAvatarMode;
            if (LevelChangeButtonRoot != null)
                LevelChangeButtonRoot.SetActive(false);
            if (VoiceButtonRoot != null)
                VoiceButtonRoot.SetActive(false);
            if (DetaileButtonRoot != null)
                DetaileButtonRoot.SetActive(isAvatarMode);
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        public void StartAnimation()
        {
            if(animator != null) animator.Play(AnimationNameHash_In);
        }

        public void CloseAnimation()
        {
            if (animator != null) animator.Play(AnimationNameHash_Out);
        }

        public bool IsPlayingAnimation()
        {
            // True while layer 0's current state has not reached its end; without an animator
            // nothing counts as playing.
            if (animator != null) return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            return false;
        }

        public void SetupList(BookListTable table, EEtcPictureBookItem itemType, ESortSet sortType)
        {
            // The list is rebuilt first; the counter then passes, say, 12 opened and 30 total to
            // the MailCount format.
            list.Reset(table,itemType,sortType);
            if (CountText != null)
            {
                var count = 0;
                var max = 0;
                switch (itemType)
                {
                    case EEtcPictureBookItem.Building:
                        max = table.buildList.Count;
                        count = GetPrctureBookItemOpenCount(table.buildList);
                        break;
                    case EEtcPictureBookItem.Landmark:
                        max = table.landmarkList.Count;
                        count = GetPrctureBookItemOpenCount(table.landmarkList);
                        break;
                    case EEtcPictureBookItem.Chara:
                        max = table.avatarList.Count;
                        count = GetPrctureBookItemOpenCount(table.avatarList);
                        break;
                }
                CountText.text = ResourceManager.CommonTextTable.GetFormatText("MailCount", count, max);
            }

            if (SortRoot != null)
                SortRoot.SetActive(itemType != EEtcPictureBookItem.Landmark);
            SetSortText(CardStatsSorter.GetSortName(sortType));
        }

        public void SetSortText(String text)
        {
            if (SortText != null)
            {
                SortText.text = text;
            }
        }

        // ルーペ画面からもどったらアイコンを更新する
        public void UpdateAllItemInfo()
        {
            if (list != null)
            {
                list.ResetAllButtonState();
            }
        }

        /// <summary>開いているアイテムの数を取得する</summary>
        int GetPrctureBookItemOpenCount(List<BookListItem> list)
        {
            // Counts entries flagged open; a null list counts as 0.
            if (list == null) { return 0; }

            var count = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].open) count++;
            }
            return count;
        }

        // ルーペ用api
        public Machikoro.CardViewModel GetCardDetaile()
        {
            return cardData;
        }

        public void SetCardDetaile(Machikoro.CardViewModel card)
        {
            if (Detail == null)
            {
                return;
            }

            // Stored before the branch so GetCardLevel and ChangeLevelType see the new card or
            // none.
            cardData = card;

            if (card == null)
            {
                if(VoiceButtonRoot != null)
                    VoiceButtonRoot.SetActive(false);
                if (Detail.IsInitialized())
                {
                    Detail.OnWindowClosed();
                }
                list.SetSelectCard(-1);
            }
            else
            {
                // Marks the card in the list, refreshes every cell, then rebuilds the detail at
                // the level chosen by LevelType.
                list.SetSelectCard(card.CardInfo.Id);

                UpdateAllItemInfo();

                UpdateCardData(card.CardInfo.Id, GetCardLevel());

                Detail.SetActiveAwaken(false);
                Detail.ShowMenu(CardDetailBase.SoundMode.Normal);

                if (LevelChangeButtonRoot != null)
                    LevelChangeButtonRoot.SetActive(canLevelChange);
                if(VoiceButtonRoot != null)
                    VoiceButtonRoot.SetActive(isAvatarMode && card.CharaData != null && card.CharaData.VoiceList != null && card.CharaData.VoiceList.Length > 0);
                if (DetaileButtonRoot != null)
                    DetaileButtonRoot.SetActive(isAvatarMode);
            }
        }

        private void UpdateCardData(int cardId, int level)
        {
            // A fresh model holding only the card id and the experience required for the wanted
            // level, so the detail shows the card at exactly that level.
            var model = new Machikoro.Model.CardModel();
            model.card_id = cardId;
            model.exp = ResourceManager.CardDatabase.CalcRequiredExp(cardId, level);
            var card = new CardViewModel(model);
            Detail.SetCard(card, false);
        }

        private int GetCardLevel()
        {
            if (cardData == null) return 0;
            switch(LevelType)
            {
                case ELevelType.Min: return 1;
                // Max uses the shown card's MaxLevel; other values give 0.
                case ELevelType.Max: return cardData.MaxLevel;
                default: return 0;
            }
        }

        public void ChangeLevelType(ELevelType levelType)
        {

            // Choosing the current type does nothing; otherwise the shown card, if any, is rebuilt
            // at the new level.
            if (LevelType == levelType)
            {
                return;
            }
            LevelType = levelType;

            if (cardData != null)
            {
                UpdateCardData(cardData.CardInfo.Id, GetCardLevel());
            }
        }

    } // CLASS
} // NAMESPACE
