/*
 * Lets the player replace the helper card from the shared card list, driven by a small state
 * machine that Tick advances while this scene is on top. OnBack either leaves at once or opens a
 * confirmation popup. Yes sends a NEW-flag-off request for changed cards, then the set-helper
 * request. On success it updates mission progress and leaves through OnFinish. Cancel only flushes
 * the NEW flags and leaves. UpdateDifferenceCardList fills cardIds, which both request paths read.
 * selectCard carries the chosen card from the popup to the set-helper request.
 */
using System;
using System.Collections.Generic;

using UI;
using Machikoro;
using WebApi;

namespace UiScene
{
    /// <summary>
    /// FirstSelectCard reads the player's current helper card anew on each access, so it reflects
    /// the latest player info.
    /// </summary>
    public class UiSceneHelpCardSelectViewModel : UiSceneViewModel
    {
        public CardViewModel FirstSelectCard { get { return MachikoroClient.ViewModel.PlayerInfo.HelperCard; } }

        public UiSceneHelpCardSelectViewModel()
        {
        }

        public void Setup()
        {
        }
    }

    public class UiSceneHelpCardSelectView : AppUiSceneView
    {
        /// <summary>
        /// UpdateState dispatches on this value. End has no handler, so once End is reached no
        /// further state work runs. End and ApiSelectCard also block button input.
        /// </summary>
        private enum State
        {
            None,
            ConfirmSelectCard,
            ApiNewCardFlag,
            ApiSelectCard,
            ApiError,
            StartEnd,
            End,
        }

        UiSceneHelpCardSelectViewModel viewModel;
        CardListRoot cardList;
        HelpCardSelectRoot helpCardSelectRoot;

        State currentState = State.None;
        /// <summary>
        /// Rebuilt by UpdateDifferenceCardList before each CardsNewOff request and cleared when the
        /// scene fades out.
        /// </summary>
        List<ulong> cardIds = new List<ulong>();

        /// <summary>
        /// Captured when the confirmation popup opens; StartApiSelectCard sends its UniqueId.
        /// </summary>
        CardViewModel selectCard;

        /// <summary>
        /// Only looks up the shared card list and help-card panel; returns true on the first call.
        /// </summary>
        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<UiSceneHelpCardSelectViewModel>();
            
            var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            cardList = commonMenuUi.CardListWindow;

            var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
            helpCardSelectRoot = homeMenuUi.HelpCardSelectRoot;

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // Sets up the list for helper selection on the battle tab. It then opens the detail
            // window on the current helper card and marks that card as selected.
            if (cardList != null)
            {
                cardList.ReRegisterButtons();
                cardList.SetViewType(CardListRoot.EViewType.Type_SelectHelpCard);
                cardList.SetCardList(CardListTabButtonGroup.ETabType.Battle, CardListRoot.ECardReferenceType.HaveCardList);
                cardList.SetShowInDeckIndex(false, 0);
                cardList.UpdateSelectTabButton(CardListTabButtonGroup.ETabType.Battle);

                cardList.ShowList(false);
                cardList.HideDetailWindow(false);
                cardList.ShowDetailWindow(viewModel.FirstSelectCard, viewModel.FirstSelectCard.IsNew);
                cardList.SetSelectedButton(viewModel.FirstSelectCard, true);

                
            }

            if(helpCardSelectRoot != null)
            {
                var title = ResourceManager.CommonTextTable.GetText("QuestHelpSelectTitle");
                var info = ResourceManager.CommonTextTable.GetText("HelpCardSelectInfomation");
                helpCardSelectRoot.Show(title, info);
            }

            // Reset on every fade-in so a state left from an earlier visit does not carry over.
            currentState = State.None;
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            base.Tick(isFirstFrame);
        
            // The state machine pauses while another scene is on top.
            if (!IsTopScene) return;

            UpdateState();
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            // The first frame starts the out animation and hides the list, then returns false.
            // Later frames return true once the panel animation has stopped.
            if (isFirstFrame)
            {
                if (helpCardSelectRoot != null) helpCardSelectRoot.SetWindowAnim(HelpCardSelectRoot.WindowAnimName.Out);
                if (cardList != null) cardList.HideList(true);

                cardIds.Clear();
                return false;
            }
            else
            {
                if (helpCardSelectRoot.IsPlayingAnim()) return false;
                return true;
            }
        }

        public override void Uninit()
        {
            if (helpCardSelectRoot != null) helpCardSelectRoot.Hide();
            if (cardList != null) cardList.HideList(true);
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // Both blocked states return true, so the click is consumed and ignored.
            if (currentState == State.End)
            {
                return true;
            }

            if (currentState == State.ApiSelectCard)
            {
                return true;
            }

            // Because && binds tighter than ||, this returns false when Back is pressed while
            // sorting is open. It also returns false for any button while the building window menu
            // is not complete.
            if (buttonPressed.ButtonID == EButtonID.Common_Back && cardList.IsSelectingSort || !EngineSingleton<UIManager>.Instance.GetBuildingWindow().IsMenuComplete)
            {
                return false;
            }

            // 親クラスの共通ロジック.
            if (base.OnButtonClicked(buttonPressed)) return true;
            var buttonId = buttonPressed.ButtonID;
            switch (buttonId)
            {
                // A card button in the list: it plays the sound, and the list moves its selection
                // to that card.
                case EButtonID.Building_Type:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
                    cardList.HelpCardSelectButtonClicked(buttonPressed);
                    return true;
                default:
                    break;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        /// <summary>
        /// Leaves without a request when nothing is selected or the selection has the same UniqueId
        /// as the current helper. Otherwise it opens the confirmation popup and consumes the back
        /// press.
        /// </summary>
        public override bool OnBack()
        {
            if (cardList.GetSelectedCardInfo() == null)
            {
                return StartEnd();
            }

            if (viewModel.FirstSelectCard != null && cardList.GetSelectedCardInfo().UniqueId == viewModel.FirstSelectCard.UniqueId)
            {
                return StartEnd();
            }

            StartConfirmSelectCard();
            return true;
        }

        void UpdateState()
        {
            switch (currentState)
            {
                case State.None:
                    ExecNone();
                    break;

                case State.ConfirmSelectCard:
                    ExecConfirmSelectCard();
                    break;

                case State.ApiNewCardFlag:
                    ExecApiNewCardFlag();
                    break;
                case State.ApiSelectCard:
                    ExecApiSelectCard();
                    break;
                case State.ApiError:
                    ExecApiError();
                    break;
                case State.StartEnd:
                    ExecStartEnd();
                    break;
            }
        }

        private void ExecNone()
        {
        }

        void StartConfirmSelectCard()
        {
            selectCard = cardList.GetSelectedCardInfo();

            currentState = State.ConfirmSelectCard;

            // The popup text is formatted with the chosen card's full name.
            var text = ResourceManager.CommonTextTable.GetFormatText("HelpCardSelectConfirm", selectCard.FullName);
            var popupinfo = new PopUpInfo(EPopUpLayout.Button3, text);
            EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupinfo, false);
        }

        /// <summary>
        /// Waits until the popup closes, then reads which button closed it. On Yes, the NEW flags
        /// are sent, then the helper is set. On Cancel, the scene leaves without changing the
        /// helper. Any other button clears the list's pending request and returns to None, keeping
        /// the scene open.
        /// </summary>
        void ExecConfirmSelectCard()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return;
            }

            var isOk = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            var isCancel = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Cancel;

            if (isOk)
            {
                // 決定.
                StartApiUpdateNewCardFlag();
            }
            else if (isCancel)
            {
                StartEnd();
            }
            else
            {
                cardList.ResetAddRequestToHelpCardSelect();
                currentState = State.None;
            }
        }

        /// <summary>
        /// On success it waits in ApiSelectCard for the result; if ExecWebApi refuses, it goes
        /// straight to ApiError.
        /// </summary>
        bool StartApiSelectCard()
        {
            var card = selectCard;
            var request = new CardsCardIdSetHelper(card.UniqueId);
            if (ExecWebApi(request))
            {
                currentState = State.ApiSelectCard;
                return true;
            }

            // WebApi失敗.
            currentState = State.ApiError;
            return false;
        }

        /// <summary>
        /// With no flags to send it skips to the set-helper request. It then returns true even if
        /// that call set ApiError.
        /// </summary>
        bool StartApiUpdateNewCardFlag()
        {
            // 一部のカードのNEWフラグを解除する.
            UpdateDifferenceCardList();

            // 要求するカードがない場合は既読フラグ等は送らない.
            if (cardIds.Count <= 0)
            {
                StartApiSelectCard();
                return true;
            }

            var request = new CardsNewOff(cardIds);
            if (ExecWebApi(request))
            {
                currentState = State.ApiNewCardFlag;
                return true;
            }

            // WebApi失敗.
            currentState = State.ApiError;
            return false;
        }

        /// <summary>
        /// With nothing to send it leaves at once and returns base.OnBack's result. Otherwise it
        /// waits in StartEnd until the request finishes.
        /// </summary>
        bool StartEnd()
        {
            // 一部のカードのNEWフラグを解除する.
            UpdateDifferenceCardList();

            // 要求するカードがない場合は既読フラグ等は送らない.
            if (cardIds.Count <= 0)
            {
                return base.OnBack();
            }

            var request = new CardsNewOff(cardIds);
            if (ExecWebApi(request))
            {
                currentState = State.StartEnd;
                return true;
            }

            // WebApi失敗.
            currentState = State.ApiError;
            return false;
        }

        void ExecApiNewCardFlag()
        {
            // Success chains into the set-helper request; any other result goes to ApiError.
            if (WebApiManager.WebApi.IsSucceeded)
            {
                StartApiSelectCard();
            }
            else
            {
                currentState = State.ApiError;
            }
        }

        void ExecApiSelectCard()
        {
            if (WebApiManager.WebApi.IsSucceeded)
            {
                // Records a helper-card change for mission progress before the scene closes.
                MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.ChangeHelpCardCount, -1, 1);

                OnFinish();
            }
            else
            {
                currentState = State.ApiError;
            }
        }

        /// <summary>
        /// Clears the list's pending request and returns to None, so the player stays on the screen
        /// and can try again.
        /// </summary>
        void ExecApiError()
        {
            cardList.ResetAddRequestToHelpCardSelect();
            currentState = State.None;
        }

        void ExecStartEnd()
        {
            // The scene is left only after the NEW-off request succeeded.
            if (WebApiManager.WebApi.IsSucceeded)
            {
                base.OnBack();
            }
            else
            {
                currentState = State.ApiError;
            }
        }

        /// <summary>
        /// Notifies the view model of the new helper and leaves the scene. It then sets End, so
        /// later clicks are consumed and UpdateState does nothing.
        /// </summary>
        void OnFinish()
        {
            MachikoroClient.ViewModel.OnPlayerHelperCardChanged();
            cardList.ResetAddRequestToHelpCardSelect();

            base.OnBack();

            currentState = State.End;
        }

        /// <summary>
        /// Rebuilds cardIds from scratch over every client card, keeping those no longer IsNew but
        /// marked NewRemoved. Example: of three cards, if only one has IsNew false and NewRemoved
        /// true, cardIds holds that one id. If none match, the callers skip the request.
        /// </summary>
        private void UpdateDifferenceCardList()
        {
            cardIds.Clear();
            for (var i = 0; i < MachikoroClient.ViewModel.CardCount; i++)
            {
                var card = MachikoroClient.ViewModel.GetCardByIndex(i);
                if (!card.IsNew && card.NewRemoved)
                {
                    cardIds.Add(card.UniqueId);
                }
            }
        }
    }
}
