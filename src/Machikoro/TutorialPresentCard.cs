/*
 * Runs the present-card tutorial as a state machine that Tick advances by one step per call until
 * it reaches End. Init reads the stored tutorial progress and either starts at the opening talk or
 * resumes at the closing talk. From the start, it plays a talk and shows the cards listed for
 * CardPresent1Done. It then reports that progress to the server, adds those cards locally to decks
 * 0 and 1, posts both decks one after the other, and fades to the main town. Next it plays the
 * closing talk, reports HomeMenu1Unlocked, refreshes banners and chat, and may open a review
 * prompt before ending. Server steps wait until the recorded top UI scene is on top again before
 * reading WebApiManager.WebApi. A failed result moves the machine back to a state that sends a
 * request again.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using UiScene;
using WebApi;
using Machikoro.Model;

namespace Machikoro
{
	/// <summary>
	/// プレゼントカードのチュートリアル
	/// </summary>
	public class TutorialPresentCard : TutorialBase
	{
		/// <summary>
		/// Progress key whose GameProgressDatabase entry lists the cards to present.
		/// StartPresentCard reports the same value to the server.
		/// </summary>
		const GameProgress TargetGameProgress = GameProgress.CardPresent1Done;

		/// <summary>
		/// Start and GotPresent are the two entry points chosen in Init. While state is None, Tick
		/// only updates the background and returns true.
		/// </summary>
		private enum State
		{
			None = 0,
			Start,
			PresentCard,
			EditDeckInfo,
			PresentCardWaitApi,
			EditDeckWaitApi,
			FadeInTown,
			FadeWait,
			FadeOutTown,
			GotPresent,
			PostApi,
			WaitApi,
			WaitReview,
			End,
		}

		/// <summary>
		/// Card ids filled by ExecStart from the progress data. StartEditDeck reads them again to
		/// put the same cards into decks 0 and 1.
		/// </summary>
		private List<int> addCardIds = new List<int>();
		/// <summary>
		/// Top UI scene id captured when a request is started. The wait states return early until
		/// the top scene id matches it again.
		/// </summary>
		private int currentTopUISceneId = -1;

		private State state = State.None;
		private TalkMessageWindowRoot tutorialMsg;
		/// <summary>
		/// Seconds left in FadeWait before the town is loaded.
		/// </summary>
		private float waitTime;
		private TutorialPresentCardUI presentCardUi;
		/// <summary>
		/// Deck index whose post is outstanding: 0 for the first deck request and 1 for the second.
		/// </summary>
		private int editDeckIndex;


		//------------------- メソッド -------------------

		protected override bool Init()
		{
			// Before any talk starts, the talk window is set to speak as the configured avatar and
			// name, then cleared.
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			if (tutorialMsg != null)
			{
				tutorialMsg.SetInfoToTalkMode(MachikoroClient.GameConfig.MachikoAvatarId, MachikoroClient.MachikoName);
				tutorialMsg.ClearText();
			}

			// CardPresent1 plays from the opening talk, and HomeMenu1Unlock resumes at the closing
			// talk. Any other value leaves state at None.
			switch (EngineSingleton<TutorialManager>.Instance.CurrentProgress)
			{
				case TutorialProgress.CardPresent1:
					StartFirstMessage();
					break;

				case TutorialProgress.HomeMenu1Unlock:
					StartGotPresent();
					break;
			}

			// presentCardUi stays null when there is no common menu UI, and every use below checks
			// for that.
			var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenuUi != null)
			{
				presentCardUi = commonMenuUi.TutorialPresentCardUIRoot;
			}

			return true;
		}

		protected override bool Tick()
		{
			// ExecEditDeckWaitApi shows the background before the fade and ExecFadeOutTown hides
			// it afterwards. The per-tick update is therefore skipped in the three fade states.
			if (state != State.FadeInTown
				&& state != State.FadeWait
				&& state != State.FadeOutTown
				)
			{
				UpdatePreventableButtonBG();
			}

			switch (state)
			{
				case State.Start:
					ExecStart();
					break;

				case State.PresentCard:
					ExecPresentCard();
					break;

				case State.EditDeckInfo:
					ExecEditDeckInfo();
					break;
				case State.PresentCardWaitApi:
					ExecPresentCardWaitApi();
					break;
				case State.EditDeckWaitApi:
					ExecEditDeckWaitApi();
					break;
				case State.FadeInTown:
					ExecFadeInTown();
					break;
				case State.FadeWait:
					ExecFadeWait();
					break;
				case State.FadeOutTown:
					ExecFadeOutTown();
					break;
				case State.GotPresent:
					ExecGotPresent();
					break;

				case State.PostApi:
					ExecPostApi();
					break;

				case State.WaitApi:
					ExecWaitApi();
					break;

				case State.WaitReview:
					ExecWaitReview();
					break;

				// Returning false here is the only way this Tick reports that the tutorial has
				// finished.
				case State.End:
					return false;
			}

			return true;
		}

		protected override bool End()
		{
			if (tutorialMsg != null)
			{
				tutorialMsg.HideMenu();
			}
			return true;
		}

		/// <summary>
		/// Hides both the background and the talk window, so neither stays visible if the tutorial
		/// is torn down partway through.
		/// </summary>
		public override void Uninit()
		{
			base.Uninit();
			HidePreventableButtonBG();
			if (tutorialMsg != null)
			{
				tutorialMsg.HideMenu();
			}
		}

		//------------------- シーケンス -------------------
		void StartFirstMessage()
		{
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("PresentCardTutorial1-1");
			state = State.Start;
		}

		/// <summary>
		/// Polled every tick. It returns while the opening talk plays, then hides the window and
		/// prepares the cards to present.
		/// </summary>
		void ExecStart()
		{
			if (tutorialMsg != null)
			{
				if (tutorialMsg.IsPlaying())
				{
					return;
				}
				tutorialMsg.HideMenu();
			}

			// プレゼントカード作成

			addCardIds.Clear();

			// GetSecondCards yields one model per progress item, so a card id that appears twice
			// in the items becomes two entries here.
			List<CardModel> cardModels = GetSecondCards();
			if (cardModels != null)
			{
				for (int i = 0; i < cardModels.Count; i++)
				{
					addCardIds.Add(cardModels[i].card_id);
				}
			}

			// The display models are new level-1 cards with id 0, built only to render the
			// present. They are not the owned cards that are added to decks later.
			List<CardViewModel> view_list = new List<CardViewModel>();
			for (int i = 0; i < addCardIds.Count; ++i)
			{
				CardModel card_model = new CardModel()
				{
					id = 0,
					card_id = addCardIds[i],
					level = 1,
				};
				view_list.Add(new CardViewModel(card_model));
			}

			if (presentCardUi != null)
			{
				presentCardUi.ShowMenu(view_list, ResourceManager.CommonTextTable.GetText("PresentCardTutorial-Present"));
			}
			// The state advances even when there is no present UI; ExecPresentCard then moves
			// straight on.
			state = State.PresentCard;
		}

		/// <summary>
		/// Waits for the present presentation to finish, then shows the talk window again for the
		/// deck explanation. Failed requests also return here, so a failure replays this talk
		/// before anything is sent again.
		/// </summary>
		void ExecPresentCard()
		{
			if (presentCardUi != null)
			{
				if (presentCardUi.IsPlaying())
				{
					return;
				}
				presentCardUi.HideMenu();
			}

			// トークボックスメニュー再度表示
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("PresentCardTutorial1-2");
			state = State.EditDeckInfo;
		}

		/// <summary>
		/// Once the talk has finished, this state sends the progress request. If ExecWebApi does
		/// not start it, state stays here and the next tick tries again.
		/// </summary>
		void ExecEditDeckInfo()
		{
			if (tutorialMsg != null)
			{
				if (tutorialMsg.IsPlaying())
				{
					return;
				}
				tutorialMsg.HideMenu();
			}

			// プレゼントAPI通信
			StartPresentCard();
		}

		/// <summary>
		/// Reads the progress entry for TargetGameProgress. A null Items array gives an empty list,
		/// so no cards are shown or added. Each item becomes a model with only card_id set; for
		/// example, items with CardIds 10 and 12 give two models with card_id 10 and 12.
		/// </summary>
		static List<CardModel> GetSecondCards()
		{
			var result = new List<CardModel>();
			var data = ResourceManager.GameProgressDatabase.GetData((int)TargetGameProgress);
			if (data.Items == null)
			{
				return result;
			}
			for (var i = 0; i < data.Items.Length; i++)
			{
				var card = new CardModel()
				{
					id = 0,
					card_id = data.Items[i].CardId,
				};
				result.Add(card);
			}
			return result;
		}

		/// <summary>
		/// The top scene id is recorded before the request so that ExecPresentCardWaitApi can tell
		/// when the scene flow has come back.
		/// </summary>
		void StartPresentCard()
		{
			GameProgress progress = GameProgress.CardPresent1Done;
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			WebApi.TutorialNextStep web_api = new WebApi.TutorialNextStep(progress);
			if (AppUiSceneView.ExecWebApi(web_api, 0))
			{
				state = State.PresentCardWaitApi;
			}
		}

		/// <summary>
		/// Returns while another UI scene is on top. Once the recorded scene is top again, success
		/// starts deck editing, and failure returns to PresentCard, which replays the talk and
		/// repeats this request.
		/// </summary>
		void ExecPresentCardWaitApi()
		{
			if (EngineSingleton<UiSceneManager>.Instance.TopSceneId != currentTopUISceneId)
			{
				return;
			}

			WebApiBase api = WebApiManager.WebApi;
			if (api != null && api.IsSucceeded)
			{
				StartEditDeck();
				return;
			}
			else
			{
				state = State.PresentCard;
			}
		}

		/// <summary>
		/// The cards go into both decks in the local view model first, but only deck 0 is posted
		/// here. ExecEditDeckWaitApi posts deck 1 after deck 0 succeeds, still comparing against
		/// the scene id recorded here.
		/// </summary>
		void StartEditDeck()
		{
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			DebugAddDeckCardFromIds(0, addCardIds);
			DebugAddDeckCardFromIds(1, addCardIds);
			editDeckIndex = 0;

			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			ulong deckId = viewModel.GetDeckId(editDeckIndex);
			DeckModel deckModel = CreateDeckModel(editDeckIndex);

			WebApi.DecksDeckIdPost web_api = new WebApi.DecksDeckIdPost(deckId, deckModel);
			if (AppUiSceneView.ExecWebApi(web_api, 0))
			{
				state = State.EditDeckWaitApi;
			}
		}

		bool DeleteDeckCardFromIds(int deckIndex, List<int> deleteCards)
		{
			int deleteCount = 0;

			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			DeckViewModel targetDeckViewModel = viewModel.GetDeck(deckIndex);

			int cardCount = viewModel.CardCount;

			for (int i = 0; i < deleteCards.Count; i++)
			{
				for (int cardIndex = 0; cardIndex < cardCount; cardIndex++)
				{
					CardViewModel cardViewModel = viewModel.GetCardByIndex(cardIndex);

					if (cardViewModel.Id != deleteCards[i])
					{
						continue;
					}
					if (cardViewModel.IsDecoration)
					{
						continue;
					}

					if (viewModel.IsCardInDeck(deckIndex, cardViewModel.UniqueId))
					{
						viewModel.RemoveCardFromDeck(targetDeckViewModel, cardViewModel.UniqueId);
						deleteCount++;
						break;
					}
				}
			}

			return deleteCount > 0;
		}

		/// <summary>
		/// For each requested id, scans owned cards from the last index down and takes the first
		/// non-decoration copy that is not yet in the deck, then moves on to the next id. Each list
		/// entry therefore handles at most one card. The card is added only when
		/// GetPlaceableCardLocation returns neither coordinate as -1, yet the result is true
		/// whenever such a copy was found. Example: ids [7, 7] with two free copies of 7 that both
		/// fit adds both, starting with the higher index.
		/// </summary>
		bool DebugAddDeckCardFromIds(int deckIndex, List<int> addCards)
		{
			bool result = false;

			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			DeckViewModel targetDeckViewModel = viewModel.GetDeck(deckIndex);

			int cardCount = viewModel.CardCount;

			for (int i = 0; i < addCards.Count; i++)
			{
				for (int cardIndex = cardCount - 1; cardIndex >= 0; cardIndex--)
				{
					CardViewModel cardViewModel = viewModel.GetCardByIndex(cardIndex);

					if (cardViewModel.Id != addCards[i])
					{
						continue;
					}
					if (cardViewModel.IsDecoration)
					{
						continue;
					}

					if (!viewModel.IsCardInDeck(deckIndex, cardViewModel.UniqueId))
					{
						Vector2 placeableLocation = viewModel.GetPlaceableCardLocation(targetDeckViewModel, cardViewModel.UniqueId, -1);
						if (placeableLocation.x != -1f && placeableLocation.y != -1f)
						{
							viewModel.AddCardToDeck(targetDeckViewModel, cardViewModel.UniqueId);
						}

						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds the request body from the deck's current local state, so it includes the cards
		/// added just before.
		/// </summary>
		DeckModel CreateDeckModel(int deckIndex)
		{
			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			DeckViewModel deckViewModel = viewModel.GetDeck(deckIndex);
			return MachikoroViewModel.CreateDeckModel(deckViewModel);
		}

		/// <summary>
		/// Handles both deck posts. After deck 0 succeeds it posts deck 1 and stays in this state;
		/// after deck 1 succeeds it shows the background and starts the transition.
		/// </summary>
		void ExecEditDeckWaitApi()
		{
			// 同じシーンが続く場合は他のシーンの開閉でコールバックが呼ばれている
			if (EngineSingleton<UiSceneManager>.Instance.TopSceneId != currentTopUISceneId)
			{
				return;
			}

			WebApiBase api = WebApiManager.WebApi;
			if (api != null && api.IsSucceeded)
			{
				// If the deck 1 post cannot start, editDeckIndex goes back to 0, so this branch
				// runs again on the next tick that sees a success.
				if (editDeckIndex == 0)
				{
					// 2枚目まで
					editDeckIndex = 1;
					MachikoroViewModel viewModel = MachikoroClient.ViewModel;
					ulong deckId = viewModel.GetDeckId(editDeckIndex);
					DeckModel deckModel = CreateDeckModel(editDeckIndex);

					WebApi.DecksDeckIdPost web_api = new WebApi.DecksDeckIdPost(deckId, deckModel);
					if (AppUiSceneView.ExecWebApi(web_api, 0))
					{
						return;
					}
					else
					{
						editDeckIndex = 0;
						return;
					}
				}

				//ネットワークした結果を反映
				ShowPreventableButtonBG();
				// トランジション
				Engine.TransitionManager.StartTransition();
				state = State.FadeInTown;
				return;
			}
			else
			{
				// A failure on either deck returns to PresentCard. That replays the talk, repeats
				// the progress request and then posts both decks again.
				state = State.PresentCard;
			}
		}

		/// <summary>
		/// When the transition reports completed, a 0.25 second pause starts.
		/// </summary>
		void ExecFadeInTown()
		{
			if (!Engine.TransitionManager.IsCompleted)
			{
				return;
			}
			waitTime = 0.25f;
			state = State.FadeWait;
		}

		/// <summary>
		/// Counts waitTime down by the game delta each tick; at about 1/60 s per tick, 0.25 s lasts
		/// around 15 ticks. The town is loaded and the transition ended only when the current scene
		/// is a HomeScene; otherwise it keeps waiting.
		/// </summary>
		void ExecFadeWait()
		{
			if (waitTime > 0f)
			{
				waitTime -= Engine.GameDeltaTime;
				return;
			}
			HomeScene scene = Engine.SceneBase as HomeScene;
			if (scene == null)
			{
				return;
			}

			scene.LoadMainTown();
			Engine.TransitionManager.EndTransition();
			state = State.FadeOutTown;
		}

		/// <summary>
		/// Waits for the transition to report ready, then hides the background shown before the
		/// fade and starts the closing talk.
		/// </summary>
		void ExecFadeOutTown()
		{
			if (!Engine.TransitionManager.IsReady)
			{
				return;
			}
			HidePreventableButtonBG();
			// 街画面が表示が切り替わり
			StartGotPresent();
		}

		// プレゼントカードを受け取った
		void StartGotPresent()
		{
			// トークボックスメニュー再度表示
			tutorialMsg.ResetAssigmentText();
			// The player's name fills assignment slot 0 of the closing talk. Init also enters here
			// directly when progress is HomeMenu1Unlock.
			tutorialMsg.SetAssigmentText(MachikoroClient.ViewModel.PlayerInfo.Name, 0);
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("PresentCardTutorial1-3");
			state = State.GotPresent;
		}

		/// <summary>
		/// After the talk, this refreshes the mission count if the current scene is the home scene
		/// and sends the progress request at once. If the request cannot start, state stays
		/// GotPresent and the next tick repeats the hide, the refresh and the request.
		/// </summary>
		void ExecGotPresent()
		{
			if (tutorialMsg != null)
			{
				if (tutorialMsg.IsPlaying())
				{
					return;
				}
				tutorialMsg.HideMenu();
			}

			HomeScene scene = Engine.SceneBase as HomeScene;
			if (scene != null)
			{
				scene.UpdateMissionListCount();
			}
			ExecPostApi();
		}

		/// <summary>
		/// Reports HomeMenu1Unlocked. It runs from GotPresent, and through PostApi after a failed
		/// result in WaitApi. State changes only if the request starts.
		/// </summary>
		void ExecPostApi()
		{
			GameProgress progress = GameProgress.HomeMenu1Unlocked;
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			WebApi.TutorialNextStep web_api = new WebApi.TutorialNextStep(progress);
			if (AppUiSceneView.ExecWebApi(web_api, 0))
			{
				state = State.WaitApi;
			}
		}

		/// <summary>
		/// Returns until the recorded scene is on top again. On success, banners and chat are
		/// refreshed before the review check.
		/// </summary>
		void ExecWaitApi()
		{
			if (EngineSingleton<UiSceneManager>.Instance.TopSceneId != currentTopUISceneId)
			{
				return;
			}

			WebApiBase api = WebApiManager.WebApi;
			if (api != null && api.IsSucceeded)
			{

				//ネットワークした結果を反映
				HomeMenuUi homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
				HomeMenuRoot homeMenuRoot = homeMenuUi == null ? null : homeMenuUi.FooterMenuRoot;
				if (homeMenuRoot != null)
				{
					homeMenuRoot.SetupBanner(MachikoroClient.ViewModel.Banners);
				}

				EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowChat(0);

				// レビュー表示確認
				if (GetCurrentViewReviewPoint() >= 0)
				{
					StartViewReviewPoint();
				}
				else
				{
					ShowPreventableButtonBG();
					state = State.End;
				}
				return;
			}
			else
			{
				// A failed result sends the progress request again on the next tick.
				state = State.PostApi;
			}
		}

		/// <summary>
		/// Keeps waiting while the review scene is still on the scene stack, then shows the
		/// background and ends.
		/// </summary>
		void ExecWaitReview()
		{
			// シーンが終わるまで待機
			if (EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.InductionToReview))
			{
				return;
			}
			ShowPreventableButtonBG();
			state = State.End;
		}

		/// <summary>
		/// Returns 1 when the player has not reviewed and review point 1 is not yet done, and -1
		/// otherwise. For example, not reviewed with ReviewPointDoneList[1] false gives 1.
		/// </summary>
		int GetCurrentViewReviewPoint()
		{
			// 評価してない
			if (!MachikoroClient.ViewModel.LocalReviewModel.HasNotReviewed)
			{
				return -1;
			}

			// 出現ポイント[0]はガチャ10回回したら表示
			if (!MachikoroClient.ViewModel.LocalReviewModel.ReviewPointDoneList[1])
			{
				return 1;
			}

			return -1;
		}

		// 指定のポイントで誘導画面表示
		void StartViewReviewPoint()
		{
			// State is set first so the next tick waits in WaitReview. The point is computed
			// again, which gives the one-element array [1], and the review scene is created above
			// the current top scene.
			state = State.WaitReview;

			InductionToReviewViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<InductionToReviewViewModel>((int)UiSceneId.InductionToReview);
			viewModel.Setup(new int[] { GetCurrentViewReviewPoint() });
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.InductionToReview, EngineSingleton<UiSceneManager>.Instance.TopSceneId);
		}

	}
}
