/*
 * Runs the character-card present tutorial as a state machine that Tick advances until it returns
 * false at End. Init starts either at the opening talk for CharaCardPresent1 or at the closing
 * talk for PostCharaCardPresent1. From the start it plays a talk using the player's name and shows
 * the cards listed for CharaCardPresent1Done. It then reports that progress, adds those cards
 * locally to deck 1, posts that deck, plays the closing talk and reports
 * PostCharaCardPresent1Done. Requests record the top UI scene id and wait until it is on top again
 * before reading WebApiManager.WebApi. A failure returns to a state that sends a request again.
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
	/// キャラプレゼントチュートリアル
	/// </summary>
	public class TutorialPresentCharaCard : TutorialBase
	{
		private enum State
		{
			None = 0,
			Start,
			PresentCardApi,
			PresentCardWaitApi,
			EditDeckWaitApi,
			FadeInTown,
			FadeWait,
			FadeOutTown,
			GotPresent,
			GuiderNextBattle,
			WaitNextBattleInfo,
			NextBattleInfo,
			WaitStartBattle,
			WaitQuestStart,
			PostApi,
			WaitApi,
			End,
		}

		/// <summary>
		/// Card ids from the CharaCardPresent1Done entry. ExecStart fills them and StartEditDeck
		/// adds them to deck 1.
		/// </summary>
		private List<int> addCardIds = new List<int>();
		/// <summary>
		/// Top UI scene id captured when a request starts. The wait states return early until it is
		/// on top again.
		/// </summary>
		private int currentTopUISceneId = -1;

		private State state = State.None;
		private TalkMessageWindowRoot tutorialMsg;
		private float waitTime;
		private TutorialPresentCardUI presentCardUi;
		/// <summary>
		/// Index of the deck being posted; StartEditDeck sets it to 1.
		/// </summary>
		private int editDeckIndex;


		//------------------- メソッド -------------------

		protected override bool Init()
		{
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

			// CharaCardPresent1 starts from the opening talk. PostCharaCardPresent1 resumes at the
			// closing talk and skips the present and deck requests. Any other value leaves state
			// at None.
			switch (EngineSingleton<TutorialManager>.Instance.CurrentProgress)
			{
				case TutorialProgress.CharaCardPresent1:
					StartFirstMessage();
					break;

				case TutorialProgress.PostCharaCardPresent1:
					StartGotPresent();
					break;
			}

			// presentCardUi stays null without a common menu UI, and the uses below check for
			// that.
			var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenuUi != null)
			{
				presentCardUi = commonMenuUi.TutorialPresentCardUIRoot;
			}

			return true;
		}

		protected override bool Tick()
		{
			//キャラ演出の終了切り替え時のネットワークを置くロードシーンの割合が多すぎるのでロードシーンで切らないようにする
			if(state != State.End)
			{
				// Unlike the card tutorial, this updates the background in every state except End,
				// including the fade states.
				UpdatePreventableButtonBG();
			}

			switch (state)
			{
				case State.Start:
					ExecStart();
					break;

				case State.PresentCardApi:
					ExecPresentCardApi();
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

				case State.GuiderNextBattle:
					ExecGuiderNextBattle();
					break;

				case State.WaitNextBattleInfo:
					ExecWaitNextBattleInfo();
					break;

				case State.NextBattleInfo:
					ExecNextBattleInfo();
					break;

				case State.WaitStartBattle:
					ExecWaitStartBattle();
					break;

				case State.WaitQuestStart:
					ExecWaitQuestStart();
					break;

				case State.PostApi:
					ExecPostApi();
					break;

				case State.WaitApi:
					ExecWaitApi();
					break;

				// Returning false is how this Tick reports completion.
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
		/// Hides the background and the talk window, so neither stays visible if the tutorial is
		/// torn down partway through.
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

		void ClearNaviagtion()
		{
			UI.ButtonBase.ShowNavigationForButton(false, EButtonID.None, UI.ButtonBase.ENavigationType.Bottom);
		}

		void StartFirstMessage()
		{
			// The player's name fills assignment slot 0 of the opening talk.
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.SetAssigmentText(MachikoroClient.ViewModel.PlayerInfo.Name, 0);
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("PresentCharaCardTutorial1-1");
			state = State.Start;
		}

		/// <summary>
		/// Returns while the opening talk plays, then hides the window and builds the cards to
		/// present.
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

			List<CardModel> cardModels = GetCharaCards();
			if (cardModels != null)
			{
				for (int i = 0; i < cardModels.Count; i++)
				{
					addCardIds.Add(cardModels[i].card_id);
				}
			}

			// The display models are new level-1 cards with id 0, used only to render the present.
			List<CardViewModel> viewModels = new List<CardViewModel>();
			for (int i = 0; i < addCardIds.Count; ++i)
			{
				CardModel cardModel = new CardModel()
				{
					id = 0,
					card_id = addCardIds[i],
					level = 1,
				};
				viewModels.Add(new CardViewModel(cardModel));
			}

			if (presentCardUi != null)
			{
				//キャラツアーチュートリアルでは、表示するカードがカード1枚になっているため、
				//複数だったときのほうが表示物として気持ち悪い。
				//なので、X枚にするところを削り、キャラを受け取った旨のテキストのみを表示する。
				presentCardUi.ShowMenu(viewModels, ResourceManager.CommonTextTable.GetText("PresentCharaCardTutorial-Present"));
			}
			// The state moves on even without a present UI; ExecPresentCardApi then proceeds at
			// once.
			state = State.PresentCardApi;
		}

		/// <summary>
		/// A null Items array gives an empty list, so no card is shown and nothing is added to the
		/// deck. Each item becomes a model with only card_id set.
		/// </summary>
		static List<CardModel> GetCharaCards()
		{
			var result = new List<CardModel>();
			var data = ResourceManager.GameProgressDatabase.GetData((int)GameProgress.CharaCardPresent1Done);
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
		/// Waits for the present UI to finish, hides it and shows the background before the
		/// request. Failed requests return to this state to send again.
		/// </summary>
		void ExecPresentCardApi()
		{
			if (presentCardUi != null)
			{
				if (presentCardUi.IsPlaying())
				{
					return;
				}
				presentCardUi.HideMenu();
			}

			ShowPreventableButtonBG();

			// プレゼントAPI通信
			StartPresentCard();
		}

		/// <summary>
		/// If ExecWebApi starts the request, the present UI is hidden again and the wait begins.
		/// Otherwise state stays PresentCardApi and the next tick tries again.
		/// </summary>
		void StartPresentCard()
		{
			GameProgress progress = GameProgress.CharaCardPresent1Done;
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			TutorialNextStep web_api = new TutorialNextStep(progress);
			if (AppUiSceneView.ExecWebApi(web_api, 0))
			{
				if (presentCardUi != null)
				{
					presentCardUi.HideMenu();
				}
				state = State.PresentCardWaitApi;
			}
		}

		/// <summary>
		/// Returns while another UI scene is on top. Once the recorded scene is back, success
		/// starts the deck edit and failure returns to PresentCardApi.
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
				state = State.PresentCardApi;
			}
		}

		/// <summary>
		/// Only deck 1 receives the cards and is posted. Because editDeckIndex is set to 1,
		/// ExecEditDeckWaitApi treats the first success as the last deck. If the post cannot start,
		/// state stays PresentCardWaitApi.
		/// </summary>
		void StartEditDeck()
		{
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			DebugAddDeckCardFromIds(1, addCardIds);
			editDeckIndex = 1;

			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			ulong deckId = viewModel.GetDeckId(editDeckIndex);
			DeckModel deckModel = CreateDeckModel(editDeckIndex);

			WebApi.DecksDeckIdPost web_api = new WebApi.DecksDeckIdPost(deckId, deckModel);
			if (AppUiSceneView.ExecWebApi(web_api, 0))
			{
				state = State.EditDeckWaitApi;
			}
		}

		/// <summary>
		/// Unlike the card tutorial's version, the scan does not stop at the first match. Every
		/// owned non-decoration copy of each id that is not in the deck is tried, last index first.
		/// Each is added only when GetPlaceableCardLocation returns neither coordinate as -1.
		/// Example: ids [7] with three free copies of 7 tries all three. Returns true if any such
		/// copy was found, even when none fit.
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
					}
				}
			}

			return result;
		}

		DeckModel CreateDeckModel(int deckIndex)
		{
			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			DeckViewModel deckViewModel = viewModel.GetDeck(deckIndex);
			return MachikoroViewModel.CreateDeckModel(deckViewModel);
		}

		/// <summary>
		/// On success this moves straight to the closing talk without a town fade. On failure it
		/// returns to PresentCardApi, which repeats the progress request and the deck post.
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
				StartGotPresent();
				return;
			}
			else
			{
				state = State.PresentCardApi;
			}
		}

		void ExecFadeInTown()
		{
			if (!Engine.TransitionManager.IsCompleted)
			{
				return;
			}
			waitTime = 0.25f;
			state = State.FadeWait;
		}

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

		void ExecFadeOutTown()
		{
			if (!Engine.TransitionManager.IsReady)
			{
				return;
			}
			StartGotPresent();
		}

		// プレゼントカードを受け取った
		void StartGotPresent()
		{
			// Hides the background shown before the requests. Init also enters here directly when
			// progress is PostCharaCardPresent1.
			HidePreventableButtonBG();

			// トークボックスメニュー再度表示
			tutorialMsg.ResetAssigmentText();
			tutorialMsg.ShowMenu();
			tutorialMsg.StartPlayTalkData("PresentCharaCardTutorial1-2");
			state = State.GotPresent;
		}

		/// <summary>
		/// State is set to PostApi before the call, so if the request cannot start, PostApi tries
		/// again on later ticks.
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
			state = State.PostApi;

			ExecPostApi();
		}

		void ExecGuiderNextBattle()
		{
			if (!EngineSingleton<TransitionManager>.Instance.IsReady)
			{
				ClearNaviagtion();
			}

			BattleMenuScene scene = Engine.SceneBase as BattleMenuScene;
			if (scene == null)
			{
				return;
			}

			state = State.WaitNextBattleInfo;
		}

		void ExecWaitNextBattleInfo()
		{
			BattleMenuUi ui = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			if (ui == null || ui.QuestSelect == null)
			{
				return;
			}

			ui.QuestSelect.SetScrollEnabled(false);

			// 振り分けUI表示後
			if (!ui.QuestSelect.IsVisible())
			{
				return;
			}
			if (tutorialMsg != null)
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData("PresentCharaCardTutorial1-3");
			}
			state = State.NextBattleInfo;
		}

		void ExecNextBattleInfo()
		{
			if (tutorialMsg != null)
			{
				if (tutorialMsg.IsPlaying())
				{
					return;
				}
				tutorialMsg.HideMenu();
			}
			BattleMenuUi ui = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			ButtonBase.ShowNavigationForButton(true, EButtonID.BattleMenuQuest1, ButtonBase.ENavigationType.Top);

			ui.QuestSelect.SetScrollEnabled(false);
			state = State.WaitStartBattle;
		}

		void ExecWaitStartBattle()
		{
			BattleMenuUi ui = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			// 詳細表示
			if (!ui.QuestInfo.IsVisible())
			{
				return;
			}
			ClearNaviagtion();
			ButtonBase.ShowNavigationForButton(true, EButtonID.BattleMenuBattleStart, ButtonBase.ENavigationType.Left);
			state = State.WaitQuestStart;
		}

		void ExecWaitQuestStart()
		{
			if (!EngineSingleton<TransitionManager>.Instance.IsReady)
			{
				ClearNaviagtion();
			}

			BattleMenuScene scene = Engine.SceneBase as BattleMenuScene;
			if (scene != null)
			{
				// 遷移中
				return;
			}

			ShowPreventableButtonBG();
			state = State.PostApi;
		}

		/// <summary>
		/// Records the top scene id and reports PostCharaCardPresent1Done. State changes to WaitApi
		/// only if the request starts.
		/// </summary>
		void ExecPostApi()
		{
			GameProgress progress = GameProgress.PostCharaCardPresent1Done;
			currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			TutorialNextStep web_api = new TutorialNextStep(progress);
			if (AppUiSceneView.ExecWebApi(web_api, 0))
			{
				state = State.WaitApi;
			}
		}

		/// <summary>
		/// Success shows the background and ends the tutorial. Failure sends the request again on
		/// the next tick.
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
				ShowPreventableButtonBG();
				state = State.End;
				return;
			}
			else
			{
				state = State.PostApi;
			}
		}
	}
}
