/*
 * Drives the battle-room quest panel. Show prepares the panel for a room: title, item prices and
 * availability, visible player slots, the entry count and the passcode. After that, room events
 * call SetRoomState, SetRoomPlayerInfo and SetRoomPlayerNum to refresh it. SetRoomMode and
 * StartEndAnimation pick matching in and out clips from the room mode, and IsPlaying tells
 * SetRoomState whether the current clip is still running. Show sets PlayerNum and resets the
 * cached entry counts, so it has to run before per-player updates; GetEnabledItemIdList reads back
 * which item buttons the player selected.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuQuestInfo : EngineBehaviour
    {
        /// <summary>
        /// Size of playerList and the upper bound on room slots this panel can show.
        /// </summary>
        public const int MaxPlayers = 4;

        /// <summary>
        /// Full-path state hashes are computed once and passed to Animator.Play; each In clip here
        /// has an Out counterpart used by StartEndAnimation.
        /// </summary>
        private static readonly int StringToHash_AniName_DeckSelectIn = Animator.StringToHash("Base Layer.DeckSelectIn");
        private static readonly int StringToHash_AniName_RankingIn = Animator.StringToHash("Base Layer.RankingIn");
        private static readonly int StringToHash_AniName_QuestIn = Animator.StringToHash("Base Layer.QuestIn");
        private static readonly int StringToHash_AniName_DeckSelectOut = Animator.StringToHash("Base Layer.DeckSelectOut");
        private static readonly int StringToHash_AniName_RankingOut = Animator.StringToHash("Base Layer.RankingOut");
        private static readonly int StringToHash_AniName_QuestOut = Animator.StringToHash("Base Layer.QuestOut");

        // コントロールしやすいようにインスペクタにまとめておく
        public Text PlayerNumText;
        public BattleMenuPlayerInfo playerInfo;
        /// <summary>
        /// Slot i shows the player at room index i; Show makes only the first numPlayers slots
        /// visible.
        /// </summary>
        public BattleMenuRoomPlayerInfo[] playerList = new BattleMenuRoomPlayerInfo[MaxPlayers];        // 参加プレイヤー情報テーブル
        public BattleMenuQuestInfoEntryCharactorInfo opponentInfo;
        public ButtonBase ReadyButton;

        public Text ButtonTitle; // デッキ選択メニューへ進むボタンのタイトル

        public GameObject WaitingPlayerBG;  // 対戦相手を待っている時に表示する背景
        public GameObject WaitingPlayerTextRoot; // 対戦相手を待っている時に表示するテキスト
        public Text WaitingPlayerText;       // 対戦相手を待っている時に表示するテキスト

        // クエスト情報
        public Text TitleText;      // ページ中央のタイトルテキスト
        public Text QuestTitleText; // ミニマップの下にあるクエストタイトル
        public Text PasswordText;   // 合言葉テキスト

        // アイテム情報
        public int DeckIndex { get { return 0; } }

        // アイテム
        private int[] itemIdList = new int[]
        {
            1,
            2,
            5,
            3,
            4,
        };
        /// <summary>
        /// ItemList[i] is paired with the id at the same position in itemIdList, and slots past the
        /// end of that table are hidden by SetItemInfo.
        /// </summary>
        public BattleMenuQuestInfoItemButton[] ItemList;

        public BattleMenuChallengeTopicManager ChallengeMenu;

        // アニメーション
        public Animator animator;

        // パスポート
        public GameObject PassportEffectRoot;
        public Text PassportText;       // 使用したパスポートのテキスト
        public Text PassportLimitText;  // 今日上限使えるパスポートのテキスト
        
        /// <summary>
        /// Set by Show and read by SetRoomPlayerInfo to decide which slot is flagged as the
        /// challenge monster.
        /// </summary>
        public int PlayerNum { get; private set; }       // 参加プレイヤー数
        /// <summary>
        /// -1 means nothing has been displayed yet, so the next SetRoomPlayerNum call always writes
        /// the text; Show resets both fields to -1.
        /// </summary>
        private int currentEntryPlayerNum = -1;    // 現在入室済みプレイヤー数
        private int currentNumPlayers = -1;        // 最大人数
        /// <summary>
        /// ルームステート変更
        /// </summary>
        public void SetRoomState(RoomState state)
        {
            // The waiting background is shown only in OnlineReady and only once the current clip
            // has finished; while a clip is still running it stays hidden.
            if (WaitingPlayerBG != null)
            {
                bool isActive = !IsPlaying() && state == RoomState.OnlineReady;

                WaitingPlayerBG.SetActive(isActive);
            }

            // isActiveRoot is false only in the two waiting states; then the waiting text is shown
            // and the ready button made non-interactable, and in every other state the reverse.
            bool isActiveRoot = (state != RoomState.WaitingPlayer && state != RoomState.WaitingEntryPlayer);

            if (WaitingPlayerTextRoot != null)
            {
                WaitingPlayerTextRoot.SetActive(!isActiveRoot);
            }

            if (ReadyButton != null)
            {
                SetReadyBottonInteractable(isActiveRoot);
            }
// If either text is missing the method stops here, so the button id reset, the title switch and
// the chat display below are all skipped.
if (ButtonTitle == null || WaitingPlayerText == null)
                {
                    return;
                }

                // ボタンIDを初期値に戻す
                ReadyButton.ButtonID = EButtonID.BattleMenuBattleStart;

                switch(state)
                {
                    case RoomState.WaitingPlayer:  // ルーム人数未達で部屋入室 or オンラインルーム
                         ButtonTitle.text = ResourceManager.CommonTextTable.GetText("BattleStart");
                        WaitingPlayerText.text = ResourceManager.CommonTextTable.GetText("BattleWaitPlayer");
                        break;
                     case RoomState.WaitingEntryPlayer:  // 参加できないルームへ入室
                        ButtonTitle.text = ResourceManager.CommonTextTable.GetText("BattleStart");
                        WaitingPlayerText.text = ResourceManager.CommonTextTable.GetText("BattleWaitEntryPlayer");
                        break;
                    case RoomState.OnlineOwnerReady:  // オンラインルームホスト
                        ButtonTitle.text = ResourceManager.CommonTextTable.GetText("BattleStart");
                        break;
                    case RoomState.OnlineNotReady: // オンラインルームプレイヤー準備前
                        ButtonTitle.text = ResourceManager.CommonTextTable.GetText("BattleReady");
                        break;
                    case RoomState.OnlineReady: // オンラインルームプレイヤー準備完了時
                        ReadyButton.ButtonID = EButtonID.BattleMenuRoomReadyCancel;
                        ButtonTitle.text = ResourceManager.CommonTextTable.GetText("BattleCancel");
                        break;
                    default:
                        ButtonTitle.text = ResourceManager.CommonTextTable.GetText("BattleStart");
                        break;
                }

                // オンライン対戦中にグローバルメニューの開閉ができないため
                // ここでオンラインチャットメニューを表示する
                EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowTemporary();
        }

        /// <summary>
        /// Plays the entry clip for the room mode. Friend gets the deck-select clip. Partner and
        /// raid matching get it only with a passcode and otherwise the ranking clip. RankingBattle
        /// gets the ranking clip, and Offline or any other mode the quest clip. Without an Animator
        /// nothing happens.
        /// </summary>
        public void SetRoomMode(UiScene.RoomMode roomMode, bool hasPassward = false)
        {
            if(animator == null)
            {
                return;
            }

            switch (roomMode)
            {
                case UiScene.RoomMode.Friend:
                    {
                        animator.Play(StringToHash_AniName_DeckSelectIn);
                        break;
                    }
                case UiScene.RoomMode.PartnerMatching:
                case UiScene.RoomMode.RaidMatching:
                    {
                        if (hasPassward)
                        {
                            animator.Play(StringToHash_AniName_DeckSelectIn);
                        }
                        else
                        {
                            animator.Play(StringToHash_AniName_RankingIn);
                        }
                        break;
                    }
                case UiScene.RoomMode.RankingBattle:
                    {
                        animator.Play(StringToHash_AniName_RankingIn);
                        break;
                    }
                case UiScene.RoomMode.Offline:
                    {
                        animator.Play(StringToHash_AniName_QuestIn);
                        break;
                    }
                default:
                    {
                        animator.Play(StringToHash_AniName_QuestIn);
                        break;
                    }
            }
        }

        /// <summary>
        /// opponentInfo picks its layout from the battle mode and fills it with the given players.
        /// </summary>
        public void SetRoomPlayerInfoForQuest(Machikoro.BattleMode battleMode, UiScene.BattleRoomViewModel.Player[] playerInfoList)
        {
            if (opponentInfo == null) { return; }

            opponentInfo.SetupEntryPlayers(battleMode, playerInfoList);
        }

        /// <summary>
        /// ルームにいるプレイヤーの情報をUIに反映
        /// </summary>
        /// <param name="playerIndex">プレイヤー番号</param>
        /// <param name="name">プレイヤーの名前</param>
        /// <param name="avatarId">アバターID</param>
        /// <param name="isReady">準備完了ならTrue</param>
        /// <param name="isHost">オーナープレイヤーならTrue</param>
        /// <param name="isNpc">Npcならtrue</param>
        public void SetRoomPlayerInfo(
            int playerIndex, int playerId, string name, int avatarId,
            bool isReady, bool isHost, bool isNpc,UiScene.RoomMode roomMode = UiScene.RoomMode.Friend)
        {
            // playerIndex must be below the MaxPlayers length of playerList.
            var playerInfo = playerList[playerIndex];

            PlayerMatchingType type = PlayerMatchingType.Normal;
            if (isHost == true)
            {
                type = PlayerMatchingType.Host;
            }
            // A slot is flagged as the challenge monster when it is the last slot within PlayerNum
            // or beyond it: with PlayerNum 2, index 0 gives 2 <= 1, false, and index 1 gives 2 <=
            // 2, true.
            bool isChallengeMonster = (this.PlayerNum <= (playerIndex + 1));
            playerInfo.SetPlayerInfo(playerId, name, (int)type, -1, isNpc, roomMode, isChallengeMonster);

            // The ready state is applied after the player info has been set on the slot.
            playerInfo.SetReadyCondition(isReady);
        }

        /// <summary>
        /// プレイ側プレイヤーの情報をUIに反映
        /// </summary>
        /// <param name="avatarId">アバターID</param>
        /// <param name="diceId">ダイスID</param>
        /// <param name="diceNum">ダイス数</param>
        /// <param name="deckId">デッキID</param>
        /// <param name="questId">クエストID</param>
        /// <param name="helperCard">ヘルパーカードviewmodel</param>
        public void SetPlayerInfo(int avatarId, int diceId, int diceNum, int deckId, int questId, Machikoro.CardViewModel helperCard)
        {
            // Dice and deck names fall back to empty strings when no data is found for the id, and
            // the title and effect texts are passed empty.
            if (playerInfo == null) { return; }

            var titleText = string.Empty;
            var titleEffectText = string.Empty;
            var diceText = string.Empty;
            var deckText = string.Empty;
            var effectText = string.Empty;
            var diceData = ResourceManager.DiceDatabase.GetDiceData(diceId);
            if (diceData != null)
            {
                diceText = diceData.Name;
            }
            var deckData = Machikoro.MachikoroClient.ViewModel.GetDeck(deckId);
            if (deckData != null)
            {
                deckText = deckData.Name;
            }
            var questData = ResourceManager.QuestDatabase.GetQuest(questId);

            // ヘルパーカード
            var isEnableHelperCard = (questData.HelperUseType != Machikoro.HelperCardUseType.Disable) ? true : false;

            // The helper card is marked usable unless the quest's HelperUseType is Disable.
            playerInfo.SetPlayerInfo(avatarId, titleText, effectText, titleEffectText,
                diceId, diceNum, diceText, deckText, helperCard, isEnableHelperCard);
        }

        /// <summary>
        /// 宿屋利用時のパスポートメッセージの表示非表示を設定
        /// </summary>
        /// <param name="isActive"></param>
        public void SetActivePassprotEffectRoot(bool isActive)
        {
            if (PassportEffectRoot != null)
            {
                PassportEffectRoot.SetActive(isActive);
            }
        }

        /// <summary>
        /// 宿屋利用時のパスポートメッセージを設定する
        /// </summary>
        /// <param name="text">テキスト</param>
        public void SetPassprotEffectText(string text, string limitText)
        {
            // Each text is set on its own, so a missing Text component does not stop the other
            // from being updated.
            if (PassportText != null)
            {
                PassportText.text = text;
            }

            if (PassportLimitText != null)
            {
                PassportLimitText.text = limitText;
            }
        }

        /// <summary>
        /// マップ情報をからアイテム情報をセットする
        /// </summary>
        /// <param name="hasPassport">パスポート効果有無</param>
        public void SetItemInfo(bool hasPassport)
        {
            var viewModel = Machikoro.MachikoroClient.ViewModel;
            if (ItemList != null)
            {
                for (int i = 0; i < ItemList.Length; ++i)
                {
                    if (ItemList[i] == null) { continue; }

                    // リストオーバー
                    if (i >= this.itemIdList.Length)
                    {
                        ItemList[i].SetVisible(false);
                        continue;
                    }

                    ItemList[i].SetVisible(true);
                    // The base price comes from the view model for the item id before any
                    // discount.
                    var coinValue = viewModel.GetBattleItemGoldCost(this.itemIdList[i]);

                    // パスポート割引
                    if (hasPassport)
                    {
                        // The rate is in parts per ten thousand and integer division drops the
                        // remainder: a cost of 300 at 8000 becomes 300 * 8000 / 10000 = 240, and a
                        // cost of 7 at 8000 becomes 5.
                        coinValue = (coinValue * Machikoro.MachikoroClient.GameConfig.passport_2_battle_shop_item_discount_permyriad) / 10000;
                    }

                    ItemList[i].SetInfo(this.itemIdList[i], coinValue);
                }
            }
        }

        /// <summary>
        /// マップ情報からアイテムの使用可能情報を更新する
        /// </summary>
        /// <param name="questId">クエストID</param>
        public void SetEnableItem(int questId)
        {
            // Either every item button is enabled or every one is disabled, depending only on
            // whether the quest is a tutorial quest; an unknown quest id leaves the buttons as
            // they are.
            if (ItemList == null) { return; }

            var questData = ResourceManager.QuestDatabase.GetQuest(questId);
            if (questData == null) { return; }

            // ボタン制御
            var invalidItem = Machikoro.MachikoroClient.IsTutorialQuest(questData);
            for (int i = 0; i < ItemList.Length; ++i)
            {
                if (ItemList[i] == null) { continue; }

                ItemList[i].SetEnable(!invalidItem);
            }
        }

        /// <summary>
        /// 使用アイテムのIDリストを返す
        /// </summary>
        /// <returns></returns>
        public List<int> GetEnabledItemIdList()
        {
            // Ids are collected in ItemList order, one per selected button; with nothing selected
            // the list is empty.
            var targetItemIdList = new List<int>();
            for (int i = 0; i < ItemList.Length; ++i)
            {
                // null
                if (ItemList[i] == null) { continue; }

                 if (ItemList[i].IsSelected == true)
                {
                    targetItemIdList.Add(ItemList[i].ItemId);
                }
            }

            return targetItemIdList;
        }

        /// <summary>
        /// 入室人数・最大人数を表示
        /// </summary>
        /// <param name="entryPlayerNum">入室人数</param>
        /// <param name="numPlayers">最大人数</param>
        public void SetRoomPlayerNum(int entryPlayerNum, int numPlayers)
        {

            // Skips the text update when both counts match the values last displayed.
            if (entryPlayerNum == this.currentEntryPlayerNum && numPlayers == this.currentNumPlayers)
            {
                return;
            }

            this.currentEntryPlayerNum = entryPlayerNum;
            this.currentNumPlayers = numPlayers;
            this.PlayerNumText.text = ResourceManager.CommonTextTable.GetFormatText("QuestPlayerNum", entryPlayerNum, numPlayers);
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="roomMode">ルームモード</param>
        /// <param name="questId">クエストID</param>
        /// <param name="numPlayers">最大人数</param>
        /// <param name="passcode">合言葉</param>
        /// <param name="hasPasscode">合言葉の有無</param>
        public void Show(UiScene.RoomMode roomMode, int questId, int numPlayers, string passcode, bool hasPasscode = false)
        {
           gameObject.SetActive(true);

           // hasPasscode makes partner and raid matching use the deck-select clip instead of the
           // ranking clip.
           SetRoomMode(roomMode, hasPasscode);

            // Clearing the cache before SetRoomPlayerNum below makes sure the count text is
            // rewritten even when the values match the previous room's.
            this.currentNumPlayers = -1;
            this.currentEntryPlayerNum = -1;

            setupMapData(questId);

            // アイテム情報を初期化
            SetItemInfo(false);
            SetEnableItem(questId);
            
            var viewModel = UiSceneView.GetViewModel<UiScene.DiceSelectMenuMainViewModel>(24);
            viewModel.SelectDiceCheck();

            PlayerNum = numPlayers;

            // 入室できるプレイヤーの数だけ有効化
            for (int i = 0; i < this.playerList.Length; ++i)
            {
                if (playerList[i] != null)
                {
                    // With numPlayers 3, slots 0 to 2 are shown and slot 3 is hidden; a value of
                    // MaxPlayers or more shows every slot.
                    playerList[i].SetVisible(numPlayers > i);
                }
            }

            // 入室人数を表示
            SetRoomPlayerNum(1, numPlayers);

            //合言葉をセット
            var localPasscode = passcode == "invalid" ? string.Empty : passcode;
            // The literal "invalid" is displayed as an empty passcode; any other value is shown as
            // given.
            this.PasswordText.text = localPasscode;
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// アクティブであるか
        /// </summary>
        /// <returns>表示時にはTrue</returns>
        public bool IsVisible()
        {
           // activeSelf reflects only this object's own flag, not whether its parents are active.
           return gameObject.activeSelf;
        }

        /// <summary>
        /// 合言葉を外部から変更する
        /// </summary>
        /// <param name="passcode"></param>
        public void SetPasscode(string passcode)
        {
            // An empty string is ignored, so the passcode already shown stays.
            if (passcode == string.Empty) { return; }
            this.PasswordText.text = passcode;
        }

        /// <summary>
        /// 残カウンターを表示するか
        /// </summary>
        public void SetVisibleCounter(bool visible)
        {
            return;
        }

        /// <summary>
        /// 残カウンター値を設定
        /// </summary>
        public void SetCounterValue(int count)
        {
            return;
        }

        /// <summary>
        /// Mirrors SetRoomMode with the matching Out clips, so callers should pass the same mode
        /// and passcode flag to leave through the clip that matches the entry.
        /// </summary>
        public void StartEndAnimation(UiScene.RoomMode roomMode, bool hasPassward = false)
        {
            if (this.animator != null)
            {
                switch (roomMode)
                {
                    case UiScene.RoomMode.Friend:
                        {
                            this.animator.Play(StringToHash_AniName_DeckSelectOut);
                            break;
                        }
                    case UiScene.RoomMode.PartnerMatching:
                    case UiScene.RoomMode.RaidMatching:
                        {
                            if (hasPassward)
                            {
                                this.animator.Play(StringToHash_AniName_DeckSelectOut);
                            }
                            else
                            {
                                this.animator.Play(StringToHash_AniName_RankingOut);
                            }
                            break;
                        }
                    case UiScene.RoomMode.RankingBattle:
                        {
                            this.animator.Play(StringToHash_AniName_RankingOut);
                            break;
                        }
                    case UiScene.RoomMode.Offline:
                        {
                            this.animator.Play(StringToHash_AniName_QuestOut);
                            break;
                        }
                    default:
                        {
                            this.animator.Play(StringToHash_AniName_QuestOut);
                            break;
                        }
                }
            }
        }

        public bool IsPlaying()
        {
            if (this.animator == null)
            {
                return false;
            }

            // normalizedTime counts passes through the current state on layer 0, so a value below
            // 1 means its first pass has not finished; without an Animator this reports not
            // playing.
            return (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        }

        #region UI

        public void SetReadyBottonInteractable(bool isInteractavle)
        {
            // Calls through only when the value changes, so repeated SetRoomState calls with the
            // same state do not re-apply it.
            if (ReadyButton.interactable != isInteractavle)
            {
                ReadyButton.SetInteractableForNavigation(true, isInteractavle);
            }
        }

        private void setupMapData(int questId)
        {
            // The central title and the title under the minimap both show the quest title.
            var quest = ResourceManager.QuestDatabase.QuestMap[questId];
            if (quest == null) { return; }

            if (TitleText != null)
            {
                TitleText.text = quest.Title;
            }

            if (QuestTitleText != null)
            {
                QuestTitleText.text = quest.Title;
            }
        }

        private void ResetChallengeList()
        {
            this.ChallengeMenu.ResetAllData();
        }

        public void SetChallengeInfo(int questId)
        {
            this.ChallengeMenu.SetData(questId, null);
        }

        #endregion UI
    }
}
