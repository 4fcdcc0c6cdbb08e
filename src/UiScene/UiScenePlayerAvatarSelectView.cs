/*
 * Runs the screen where the player picks a character card as their avatar. FadeIn sets up the
 * shared card list in picture-book character mode with the current avatar selected, and Tick
 * drives a small state machine only while this scene is on top. Backing out after choosing a
 * different card opens a three-button confirmation popup: Yes sends a PlayerAvatar web request,
 * Cancel leaves without changing anything, and any other answer resets the selection and stays. A
 * successful request updates the avatar-change mission count, notifies the client and leaves the
 * screen.
 */
using Machikoro;
using WebApi;
using UI;
using UnityEngine;
using UnityEngine.UI;

//ユーザアイコン変更画面
namespace UiScene
{
    public class UiScenePlayerAvatarSelectView : AppUiSceneView
    {
        private UiScenePlayerAvatarSelectViewModel viewModel;
        private CardListRoot cardList;
        private HelpCardSelectRoot helpCardSelectRoot;

		/// <summary>
		/// The usual flow is None, then ReqConfirmSelectCard (set by OnBack), then
		/// ConfirmSelectCard (popup shown), then ApiSelectCard (request sent), ending in End;
		/// ApiError drops back to None.
		/// </summary>
		enum State{
			None,
			ReqConfirmSelectCard,  //アイコン変更確認要求
			ConfirmSelectCard,  //アイコン変更確認
			ApiSelectCard,  //アイコン変更APIコール
			ApiError,
			End,
		}
		State currentState = State.None;

		/// <summary>
		/// The card chosen last. PushedCardButton compares it with the new selection to detect a
		/// repeat tap, and StartApiSelectCard sends its id.
		/// </summary>
		CardViewModel selectCard = null;
		
		// 初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<UiScenePlayerAvatarSelectViewModel>();

			CommonMenuUi common = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			cardList = common.CardListWindow;

			HomeMenuUi homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			helpCardSelectRoot = homeMenuUi.HelpCardSelectRoot;

			return true;
		}
		// 表示開始
		protected override bool FadeIn(bool isFirstFrame)
		{
			// The list opens on the character tab with the avatar from the view model preselected
			// and its detail shown.
			if(cardList!=null){
			    cardList.ReRegisterButtons();
			    cardList.SetViewType(CardListRoot.EViewType.Type_SelectAvatarCard);
				cardList.SetCardList(CardListTabButtonGroup.ETabType.Chara, CardListRoot.ECardReferenceType.PictureBook);
				cardList.SetShowInDeckIndex(false);//デッキのインデックス数値は不要
				cardList.UpdateSelectTabButton(CardListTabButtonGroup.ETabType.Chara);
				cardList.ShowList(false);
				cardList.HideDetailWindow(false);
				cardList.ShowDetailWindow(viewModel.FirstSelectCard, false);
				cardList.SetSelectedButton(viewModel.FirstSelectCard, true);
			}

			if (helpCardSelectRoot != null)
			{
				string title = ResourceManager.CommonTextTable.GetText("PlayerAvatarSelectTitle");
				string info = ResourceManager.CommonTextTable.GetText("PlayerAvatarSelectInfomation");
				helpCardSelectRoot.Show(title, info);
			}

			// Reset so that a screen shown again starts idle.
			currentState = State.None;
			return true;
		}

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

		// 0フレーム目は入らない
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			// The state machine pauses while another scene is above this one.
			if (!IsTopScene)
            {
                return;
            }
			UpdateState();
		}
		// 表示終了
		protected override bool FadeOut(bool isFirstFrame)
		{//画面遷移のフェードアウト

			// The first frame starts the out animation and hides the list, then returns false to
			// keep fading. Later frames return true only once the animation has stopped.
			if (isFirstFrame)
			{
				if (helpCardSelectRoot != null)
				{
					helpCardSelectRoot.SetWindowAnim(HelpCardSelectRoot.WindowAnimName.Out);
				}
				if(cardList!=null){
			        cardList.HideList(true);
				}
				return false;
			}
			if (helpCardSelectRoot.IsPlayingAnim())
			{
				return false;
			}
			return true;
		}
		// 終了
		public override void Uninit()
		{
			if (helpCardSelectRoot != null)
			{
				helpCardSelectRoot.Hide();
			}
			if(cardList!=null){
				cardList.HideList(true);
			}
		}
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{//画面をタップした時の処理
			// While finished or waiting on the request, taps are consumed so that no second
			// request can start.
			if(currentState==State.End)return true;
			if(currentState==State.ApiSelectCard)return true;
			// The check evaluates as (back pressed while a sort choice is open) or (building
			// window menu not complete); either case leaves the tap unhandled.
			if (buttonPressed.ButtonID == EButtonID.Common_Back && cardList.IsSelectingSort || !EngineSingleton<UIManager>.Instance.GetBuildingWindow().IsMenuComplete)
           {//ソートメニューを開いている場合は閉じるのみ
                return false;
            }
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			switch(buttonPressed.ButtonID){
				case EButtonID.Building_Type:
				  PushedCardButton( buttonPressed );
  				  return true;
  			  case EButtonID.Book_Avatar_Detaile: 
  			      PushedAvatarDetaileButton();
  			      return true;
  			  default:			  
			         return false;
			}
		}
		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{//画面をタップした時の処理
			return false;
		}
		/// <summary>
		/// Backing out with no selection, or with the card that was already the avatar, leaves
		/// normally. Otherwise the back is consumed and the next Tick opens the confirmation.
		/// </summary>
		public override bool OnBack() {
			if (cardList.GetSelectedCardInfo() == null)
			{
				return base.OnBack();
			}
			if (viewModel.FirstSelectCard != null && cardList.GetSelectedCardInfo().Id == viewModel.FirstSelectCard.Id)
			{
				return base.OnBack();
			}

			currentState = State.ReqConfirmSelectCard;

			return true;
		}
		//==========================================================================
		// Stateごとの処理

		/// <summary>
		/// Stateに対応した処理を呼び出します
		/// </summary>
		private void UpdateState()
		{
			switch (currentState)
			{
				case State.None:
					ExecNone();
					break;
				case State.ReqConfirmSelectCard:
					ExecReqConfirmSelectCard();
					break;
				case State.ConfirmSelectCard:
					ExecConfirmSelectCard();
					break;
				case State.ApiSelectCard:
					ExecApiSelectCard();
					break;
				case State.ApiError:
					ExecApiError();
					break;
			}
		}

		/// <summary>
		/// [State.None]
		/// </summary>
		private void ExecNone()
		{
		}

		/// <summary>
		/// [State.ReqConfirmSelectCard]
		/// </summary>
		private void ExecReqConfirmSelectCard()
		{
			StartConfirmSelectCard();
		}

		//======================================================
		//アバター選択確認
		// [State.ConfirmSelectCard]
		private void StartConfirmSelectCard()
		{
			selectCard = cardList.GetSelectedCardInfo();
	
			currentState = State.ConfirmSelectCard;
			string text = ResourceManager.CommonTextTable.GetFormatText("AvatarSelectDecide", selectCard.FullName );
			PopUpInfo info = new PopUpInfo(EPopUpLayout.Button3, text);
			EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, false, false);
		}
		/// <summary>
		/// Waits every Tick until the popup closes, then reads which button closed it. Yes starts
		/// the request, Cancel leaves the screen unsaved, and any other button clears the pending
		/// selection and returns to idle.
		/// </summary>
		private void ExecConfirmSelectCard()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}

			bool isFavorite = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);
			bool cancel = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Cancel);
			if (isFavorite)
			{//アバター変更
				StartApiSelectCard();
				return;
			}
			else if (cancel)
			{
				base.OnBack();
				currentState = State.None;
			}
			else
			{
				cardList.ResetAddRequestToHelpCardSelect();
				currentState = State.None;
			}
		}

		//======================================================
		// 「currentState.PushedCardButton」
		private void PushedCardButton(ButtonBase buttonPressed){  //カードのボタンを押して選択
			cardList.HelpCardSelectButtonClicked( buttonPressed ); //カード選択
			CardViewModel card = selectCard;
			selectCard = cardList.GetSelectedCardInfo();
			if (card != selectCard)
            {
  			  AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f );
            }
			else
			{
			    PushedAvatarDetaileButton();
            }
		}
		/// <summary>
		/// Falls back to the current avatar when nothing is selected. With neither, it plays
		/// another sound and opens nothing. The detail view model gets the card before the detail
		/// scene is created.
		/// </summary>
		private void PushedAvatarDetaileButton() //カード拡大 currentState.PushedAvatarDetaileButton
		{
            CardViewModel detailCard = cardList.GetSelectedCardInfo();
		    if(detailCard==null){
				if (viewModel.FirstSelectCard != null)
                {
                    detailCard = viewModel.FirstSelectCard;
                }
                else
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1.0f );
                    return;
                }
            }
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f );

		  	PictureBookDetaileWindowViewModel pictureBookDetaileWindowViewModel = GetViewModel<PictureBookDetaileWindowViewModel>((int)UiSceneId.PictureBookDetaile);
    		pictureBookDetaileWindowViewModel.Setup( detailCard );
			
		    EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PictureBookDetaile, SceneId );
		}
		//======================================================
		//アバターを選択(デッキ外)
		// [State.ApiSelectCard]
		private bool StartApiSelectCard()
		{//アバター選択
			CardViewModel card =selectCard;
			if(card==null){
			    currentState = State.ApiError;
				return false;
			}
			int cardId = card.Id;
			PlayerAvatar playerAvatar = new PlayerAvatar(cardId);
			if (ExecWebApi(playerAvatar))
			{
				currentState = State.ApiSelectCard;
				return true;
			}
			else
			{
				currentState = State.ApiError;
				return false;
			}
		}
		/// <summary>
		/// Polled on each Tick. Success records the change under the ChangeAvatarCount mission and
		/// finishes; any other result goes to ApiError.
		/// </summary>
		private void ExecApiSelectCard()
		{
            if( WebApiManager.WebApi.IsSucceeded )
			{
				MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.ChangeAvatarCount, -1, 1);
				OnFinish();
            }
			else
			{
				currentState = State.ApiError;
            }
		}

		//======================================================
		//エラー
		// [State.ApiError]
		private void ExecApiError()
		{
			cardList.ResetAddRequestToHelpCardSelect();
			currentState = State.None;
		}

		//======================================================
		//選択画面から戻る
		// [State.ApiSelectCard]
		private void OnFinish()
		{
		    MachikoroClient.ViewModel.OnPlayerAvatarChagned();
			cardList.ResetAddRequestToHelpCardSelect();
			base.OnBack();
			currentState = State.End;
		}
	}
}
