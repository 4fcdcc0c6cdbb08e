/*
 * Drives the single-player quest selection screen with a per-frame state machine. Init caches the
 * view model and battle menu UI. FadeIn shows the quest list and any help tip. Tick then advances
 * the State value while this view is on top. OnButtonClicked routes clicks, and StartCurrentQuest
 * checks whether the quest is playable and whether the player can pay its cost. It then opens the
 * quest info scene, or for raid quests the matching-content scene; the raid join itself runs later
 * from Tick through CanStartRaidBattle. Error states wait for their popup to close and then read
 * which button closed it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

namespace UiScene
{
	/// <summary>
	/// The state field also acts as an input lock: scrolling is re-enabled only when state returns
	/// to None, and OnButtonClicked ignores most clicks outside None and three shortage states.
	/// </summary>
	public class BattleMenuQuestSelectForSingleView : HeaderMenuViewBase
	{
		/// <summary>
		/// Start waits out the fade-in delay and None is idle. StartQuestReq has no Tick case, so
		/// it holds after a request. Each NotPlayable or NotEnough value waits for the popup it
		/// opened. ShopWaiting re-enables scrolling on the next top tick, and JoiningRaidRoom
		/// settles the raid join result.
		/// </summary>
		enum State
		{
			Start,

			None,
			StartQuestReq,

			//スタート不可能状態でのメッセージ表示
			NotPlayable,
			NotEnoughStamina,
			NotEnoughHeart,
			NotEnoughDiamond,
			NotEnoughRaidTicket,
			ShopWaiting,

			JoiningRaidRoom,
		}


		/// <summary>
		/// None after Init, QuitAnimWait at the first FadeOut frame, End once FadeOut returns true.
		/// </summary>
		enum EndState
		{
			None,
			QuitAnimWait,
			EndWait,
			End
		}

		protected BattleMenuQuestSelectForSingleViewModel viewModel;
		protected UI.BattleMenuUi battleMenu;

		/// <summary>
		/// Reused buffer that UpdateQuestBalloon clears and refills before passing it to
		/// SetQuestBalloon.
		/// </summary>
		List<string> staminaBalloonTextList = new List<string>();

		EndState endState = EndState.None;

		State state = State.Start;


		/// <summary>
		/// Extra frames FadeOut holds after the end animation; set to 5 on its first frame.
		/// </summary>
		int waitFrame;
		/// <summary>
		/// Seconds left before ExecStateStart enables input; set to 0.6 in FadeIn and reduced by
		/// Engine.GameDeltaTime each tick.
		/// </summary>
		float waitTime;

		/// <summary>
		/// Fills viewModel and battleMenu on the first frame only; every other method dereferences
		/// them, so they must be set before FadeIn or Tick run. Returns true on every call.
		/// </summary>
		protected override bool Init(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				viewModel = GetViewModel<BattleMenuQuestSelectForSingleViewModel>();

				battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
				endState = EndState.None;
			}
			return true;
		}

		/// <summary>
		/// All work happens on the first frame: state goes back to Start and IsReqRoomHost to
		/// false, and the list is shown for the current difficulty with scrolling locked. The
		/// 0.6-second input delay also starts here. Later frames only return true.
		/// </summary>
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				PrevSceneId = viewModel.PrevUiSceneId;
				viewModel.IsReqRoomHost = false;
				state = State.Start;


				battleMenu.SingleQuestSelect.Show(viewModel.GetQuestList(viewModel.Difficulty), viewModel.QuestId,
					viewModel.GroupId, viewModel.Difficulty, true);
				battleMenu.SingleQuestSelect.ResetQuestBalloon();
				// Scrolling stays locked until ExecStateStart finishes the delay and moves state
				// to None.
				battleMenu.SingleQuestSelect.SetEnableScroll(false);

				var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu(false);
				}

				UpdateQuestBalloon();

				var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if (commonMenuUi != null)
				{
					commonMenuUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("QuestTittleQuestSelect"));
					commonMenuUi.TitleMenuRoot.ShowMenu(false, false);
				}

				waitTime = 0.6f;

				var help = Machikoro.HelpFlags.None;
				var path = (string)null;
				// Only these four groups set a help tip; any other group, such as RaidQuest,
				// leaves help at None and no tip is shown.
				var group = Machikoro.QuestTypeUtil.GroupIdToQuestGroup(viewModel.GroupId);
				switch (group)
				{
				case Machikoro.QuestGroup.Tutorial:
					help = Machikoro.HelpFlags.TutorialList;
					path = "SceneTips_SingleBattle_Tutorial";
					break;
				case Machikoro.QuestGroup.Quest:
					help = Machikoro.HelpFlags.QuestList;
					path = "SceneTips_SingleBattle_Quest";
					break;
				case Machikoro.QuestGroup.DowQuest:
					help = Machikoro.HelpFlags.DailyList;
					path = "SceneTips_SingleBattle_DailyQuest";
					break;
				case Machikoro.QuestGroup.EventQuest:
					help = Machikoro.HelpFlags.EventList;
					path = "SceneTips_SingleBattle_LimitedQuest";
					break;
				}
				if (help != Machikoro.HelpFlags.None && EngineSingleton<Machikoro.TutorialManager>.Instance.ShowsHelp(help))
				{
					EngineSingleton<Machikoro.TutorialManager>.Instance.ShowHelp(path, help);
				}
			}
			return true;
		}

		/// <summary>
		/// On becoming top again, the header is hidden again and the matching type is refreshed.
		/// Scrolling comes back only if state is None, so a pending error or request keeps input
		/// locked. On losing top, scrolling is locked.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu(false);
				}

				if (state == State.None)
				{
					battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
				}

				//マッチングタイプ更新
				viewModel.UpdateSelectMachingType();
			}
			else
			{
				battleMenu.SingleQuestSelect.SetEnableScroll(false);
			}
		}

		/// <summary>
		/// Nothing advances while another scene is on top, including the Start countdown.
		/// </summary>
		protected override void Tick(bool isFirstFrame)
		{
			if (IsTopScene)
			{
				switch (state)
				{
				case State.Start:
					ExecStateStart();
					break;
				case State.None:
					if (viewModel.CanStartRaidBattle)
					{
						// State is set before OnStartRaidBattle so that method can overwrite it
						// with JoiningRaidRoom or Start; clearing CanStartRaidBattle afterwards
						// limits each request to one join attempt.
						state = State.StartQuestReq;
						//マルチ参加を試みる
						OnStartRaidBattle();
						//1回やったら初期化
						viewModel.CanStartRaidBattle = false;
					}
					break;
				case State.NotPlayable:
					ExecNotPlayable();
					break;
				case State.NotEnoughStamina:
					ExecNotEnoughStamina();
					break;
				case State.NotEnoughHeart:
					ExecNotEnoughHeart();
					break;
				case State.NotEnoughDiamond:
					ExecNotEnoughDiamond();
					break;
				case State.NotEnoughRaidTicket:
					ExecNotEnoughRaidTicket();
					break;
				// Reached on the first top tick after the shop scene closes, because Tick is
				// skipped while the shop is on top.
				case State.ShopWaiting:
					battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
					state = State.None;
					break;
				case State.JoiningRaidRoom:
					OnJoinRaidRoom();
					break;
				}
			}
		}

		/// <summary>
		/// First frame: starts the end animation, locks scrolling, hides the menus and any open
		/// card detail, and returns false. After the animation stops, each frame hides the list and
		/// counts waitFrame down. With waitFrame 5, true comes on the sixth frame after the
		/// animation ends.
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				battleMenu.SingleQuestSelect.StartEndAnimation();
				battleMenu.SingleQuestSelect.SetEnableScroll(false);
				endState = EndState.QuitAnimWait;
				var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}

				var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if (commonMenuUi != null)
				{
					commonMenuUi.TitleMenuRoot.HideMenu(false);
				}

				//カードの詳細を消す
				var cardDetails = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
				if (cardDetails != null && cardDetails.IsMenuComplete == false)
				{
					cardDetails.HideMenu();
				}

				//念の為少しの間待つ
				waitFrame = 5;

				return false;
			}
			if (battleMenu.SingleQuestSelect.IsPlaying())
			{
				return false;
			}
			//questListの表示が中途半端に切り替わることがあるので終了アニメの後に隠す
			if (battleMenu.SingleQuestSelect != null)
			{
				battleMenu.SingleQuestSelect.Hide();
			}

			//少しの間待つ
			if (waitFrame > 0)
			{
				waitFrame--;
				return false;
			}

			endState = EndState.End;
			return true;
		}


		/// <summary>
		/// Hides the same UI as FadeOut but at once, without waiting for the list's end animation
		/// or the frame delay.
		/// </summary>
		public override void Uninit()
		{
			//アニメーション処理は中断する
			if (battleMenu.SingleQuestSelect != null)
			{
				battleMenu.SingleQuestSelect.Hide();
			}

			//カードの詳細を消す
			var cardDetails = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			if (cardDetails != null && cardDetails.IsMenuComplete == false)
			{
				cardDetails.HideMenu();
			}

			var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}

			var commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonMenuUi != null)
			{
				commonMenuUi.TitleMenuRoot.HideMenu(true);
			}
		}

		/// <summary>
		/// Returns true when the click is consumed. Handlers run in a fixed order: state gate,
		/// card-detail back, base handling, quest list, slide check, then this view's own buttons.
		/// A handler that consumes the click stops all later ones.
		/// </summary>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{

			// Clicks are swallowed in Start, StartQuestReq, NotPlayable, NotEnoughRaidTicket,
			// ShopWaiting and JoiningRaidRoom.
			if (state != State.None && state != State.NotEnoughDiamond &&
				state != State.NotEnoughStamina &&
				state != State.NotEnoughHeart)
			{
				return true;
			}

			var cardDetails = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// Back closes an open card detail window instead of being passed on.
			if (cardDetails != null && cardDetails.IsMenuComplete == false && buttonPressed.ButtonID == EButtonID.Common_Back)
			{
				cardDetails.HideMenu();
				return true;
			}

			//GlobalMenuの処理より優先する
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			//問題リスト内の処理であれば現在指定された問題で遷移する、また、一覧内の処理であれば内部処理のみで終了する
			var questList = getQuestList();
			if (questList.OnButtonClicked(buttonPressed))
			{
				if (questList.IsReqDecide)
				{
					//スタート
					StartCurrentQuest();
				}

				return true;
			}

			// While the list slides, view buttons are ignored so SelectedQuestId is not read
			// mid-slide.
			if (battleMenu != null && battleMenu.SingleQuestSelect != null && battleMenu.SingleQuestSelect.IsSliding())
			{
				return true;
			}
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.BattleMenuQuestDetail:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
				battleMenu.SingleQuestSelect.SetEnableScroll(false);
				int questId = battleMenu.SingleQuestSelect.SelectedQuestId;
				var rewardInfoViewModel = UiSceneView.GetViewModel<BattleMenuRewardInfoViewModel>(98);
				rewardInfoViewModel.Setup(questId);
				EngineSingleton<UiSceneManager>.Instance.CreateScene(98, SceneId, false);
				return true;

			case EButtonID.Common_Window_Ok:
				//遷移
				StartCurrentQuest();
				return true;

			// Passes reqLeader false, unlike Common_Window_Ok, so a raid quest started here does
			// not request hosting and skips the raid ticket check.
			case EButtonID.BattleMenuBattleStart:
				//遷移
				StartCurrentQuest(false);
				return true;

			// Landmark buttons build a temporary CardModel from their card id and pass their
			// price. Other buttons take the card from the parent BuildingListButtonRoot and show
			// no price.
			case EButtonID.Building_Type:
				Machikoro.CardViewModel cardData = null;
				var btn1 = buttonPressed.GetComponent<BattleMenuLandmark>();
				int cost = 0;
				if (btn1 != null)
				{
					Machikoro.Model.CardModel data = new Machikoro.Model.CardModel()
					{
						id = 1,
						card_id = btn1.CardData.Id
					};
					cardData = new Machikoro.CardViewModel(data);
					cost = btn1.Price;
				}
				else
				{
					var btn2 = buttonPressed.GetComponentInParent<BuildingListButtonRoot>();
					cardData = btn2.GetCard();
				}

				if (cardDetails != null && cardData != null)
				{
					//相手のカードであっても詳細は見れるようにする
					cardDetails.ShowMenu(CardDetailBase.SoundMode.Anytime);
					// cost is above 0 only when btn1 was found and its Price is positive, so btn1
					// is set here.
					if (cost > 0)
					{
						cardDetails.SetCard(cardData, false, btn1.Price);
					}
					else
					{
						cardDetails.SetCard(cardData, false);
					}
				}
				return true;
			case EButtonID.BattleMenuChallengeLevelChange:
			PushedDifficultyButton();
			return true;

			// Flag rewards open the title detail scene and Item rewards open the item detail
			// scene; other item types are consumed with no effect.
			case EButtonID.Mission_ItemIcon:
				var reward = buttonPressed.GetComponent<MissionListReward>();
				if (reward != null)
				{
					if (reward.ItemType == Machikoro.ItemType.Flag)
					{
						AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
						int titleId = reward.TitleId;
						var titleViewModel = UiSceneView.GetViewModel<PlayerTitleDetailWindowViewModel>(47);
						titleViewModel.Setup(titleId);
						EngineSingleton<UiSceneManager>.Instance.CreateScene(47, SceneId, false);
					}
					else if (reward.ItemType == Machikoro.ItemType.Item)
					{
						AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
						var itemViewModel = UiSceneView.GetViewModel<UiSceneItemDetaileWindowViewModel>(46);
						itemViewModel.Setup(reward.ItemId, reward.ItemNum);
						EngineSingleton<UiSceneManager>.Instance.CreateScene(46, SceneId, false);
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Counts waitTime down first, then keeps waiting while a tutorial plays after the home
		/// menu is unlocked. Only then does it enable scrolling and move to None. With waitTime 0.6
		/// and a 1/60 s delta, about 36 ticks pass first.
		/// </summary>
		void ExecStateStart()
		{
			if (waitTime > 0.0f)
			{
				waitTime -= Engine.GameDeltaTime;
				return;
			}

			var tutorialManager = EngineSingleton<Machikoro.TutorialManager>.Instance;
			if (tutorialManager.IsHomeMenuUnlocked && tutorialManager.IsPlaying)
			{
				return;
			}

			battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
			state = State.None;
		}

		/// <summary>
		/// Tutorial and raid quests keep one difficulty, so the button only plays SE_02 for them.
		/// Otherwise the index steps forward and wraps; with three selectable difficulties, index 2
		/// becomes 0.
		/// </summary>
		void PushedDifficultyButton()
		{
			if (viewModel.IsQuestTypeTutorial || viewModel.QuestGroup == Machikoro.QuestGroup.RaidQuest)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1.0f, false);
				return;
			}
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);

			int index = viewModel.CurrentDifficultyIndex;
			index++;
			if (index >= viewModel.SelectableDifficultyList.Count)
			{
				index = 0;
			}

			ChangeDifficultyIndex(index);
		}

		/// <summary>
		/// The selected id is saved before the switch so ResetQuestList gets viewModel.QuestId and
		/// can select the same quest in the new list.
		/// </summary>
		void ChangeDifficultyIndex(int index)
		{
			//現在選択しているQuestのIDを保存
			int selectedId = battleMenu.SingleQuestSelect.SelectedQuestId;
			viewModel.SetQuestId(selectedId);

			viewModel.ChangeDifficultyIndex(index);
			battleMenu.SingleQuestSelect.ResetQuestList(viewModel.GetQuestList(viewModel.Difficulty), viewModel.QuestId);
			battleMenu.SingleQuestSelect.SetDifficulty(viewModel.Difficulty);
		}

		public virtual BattleMenuSingleQuestList getQuestList()
		{
			return battleMenu.SingleQuestSelect.QuesetList;
		}

		/// <summary>
		/// Checks in order: playable, then enough of the cost item. The first failure sets its
		/// error state, opens a popup and returns false. Raid quests open the matching-content
		/// scene; others go to the quest info scene through OnSelectQuest. reqLeader is stored as
		/// IsReqRoomHost.
		/// </summary>
		bool StartCurrentQuest(bool reqLeader = true)
		{
			battleMenu.SingleQuestSelect.SetEnableScroll(false);
			//現在選択しているクエストスタート
			var questList = battleMenu.SingleQuestSelect;
			int questId = questList.SelectedQuestId;
			var questData = ResourceManager.QuestDatabase.GetQuest(questId);
			if (viewModel.IsQuestPlayable(questId) == false)
			{
				//メッセージ
				state = State.NotPlayable;
				var message = ResourceManager.CommonTextTable.GetFormatText("BattleMenuCanNotStartQuest",
					new object[] { Machikoro.QuestTextManager.GetBattleDifficlutyText(questData.Difficulty - 1) });
				StartMessage(message, UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.Error);
				return false;
			}

			if (questData.CostType == Machikoro.ItemType.Stamina)
			{
				int myStamina = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Stamina;
				int costStamina = questData.Cost.num;

				// Only stamina costs go through the buff. For example, if ReducedStamina turns a
				// cost of 10 into 5, a player with 5 stamina may start; heart and diamond compare
				// the raw cost.
				if (Machikoro.MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
				{
					costStamina = Machikoro.MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedStamina(costStamina);
				}

				if (costStamina > myStamina)
				{
					state = State.NotEnoughStamina;
					//スタミナが足りませんモーダル
					var notEnoughStaminaMessage = ResourceManager.CommonTextTable.GetText("MissionError3");
					StartMessage(notEnoughStaminaMessage, UiSceneView.MessageButtonType.YesNo, UiSceneView.MessageErrorType.Error);
					return false;
				}
			}
			else if (questData.CostType == Machikoro.ItemType.Heart)
			{
				int myHeart = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Heart;
				if (questData.Cost.num > myHeart)
				{
					state = State.NotEnoughHeart;
					//ハートが足りませんモーダル
					var notEnoughHeartMessage = ResourceManager.CommonTextTable.GetText("MissionError");
					StartMessage(notEnoughHeartMessage, UiSceneView.MessageButtonType.YesNo, UiSceneView.MessageErrorType.Error);
					return false;
				}
			}
			else if (questData.CostType == Machikoro.ItemType.Diamond)
			{
				int myDiamond = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Diamond;
				if (questData.Cost.num > myDiamond)
				{
					state = State.NotEnoughDiamond;
					//ダイヤが足りませんモーダル
					var notEnoughDiamondMessage = ResourceManager.CommonTextTable.GetText("MissionError2");
					StartMessage(notEnoughDiamondMessage, UiSceneView.MessageButtonType.YesNo, UiSceneView.MessageErrorType.Error);
					return false;
				}
			}

			if (Machikoro.BattleUtils.IsRaidBattle(questData.BattleMode))
			{
				//マルチ参加クエスト
				viewModel.IsReqRoomHost = reqLeader;
				if (reqLeader)
				{
					//必要アイテムの確認
					bool isPossible = false;
					// No LeaderCost means hosting is free. Otherwise the player needs a RaidTicket
					// misc item whose Id equals LeaderCost.id and whose Num is above 0. A null
					// list or no matching id leaves isPossible false.
					if (questData.LeaderCost == null)
					{
						isPossible = true;
					}
					else
					{
						var list = Machikoro.MachikoroClient.ViewModel.GetMiscItem(Machikoro.MiscItemType.RaidTicket);
						if (list != null)
						{
							for (int i = 0; i < list.Count; i++)
							{
								if (questData.LeaderCost.id == list[i].Id)
								{
									//足りている
									if (list[i].Num > 0)
									{
										isPossible = true;
									}
									break;
								}
							}
						}
					}

					if (!isPossible)
					{
						state = State.NotEnoughRaidTicket;
						//必要なアイテムが足りません(XXXX)
						var itemData = ResourceManager.MiscItemDatabase.GetData(questData.LeaderCost.id);
						string name = itemData.Name;
						var message = ResourceManager.CommonTextTable.GetFormatText("QuestRaidStartError", new object[] { name });
						StartMessage(message, UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.Error);
						return false;
					}
				}

				// Stored because the join runs later from Tick through OnStartRaidBattle, which
				// reads viewModel.QuestId.
				viewModel.SetQuestId(questId);


				//マルチに参加するモード一覧
				var matchingContentViewModel = UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>(96);
				matchingContentViewModel.Setup();
				EngineSingleton<UiSceneManager>.Instance.CreateScene(96, SceneId, false);
				return true;
			}
			else
			{
				// StartQuestReq blocks further clicks while the scene change proceeds.
				state = State.StartQuestReq;
				//クエストスタートへ
				OnSelectQuest();
				AnalysisManager.QuestReady(questId);
				return true;
			}
		}

		/// <summary>
		/// Opens the quest info scene with the current deck and list index, then stores the quest
		/// id. A quest id of 0 or less only plays the sound and locks scrolling.
		/// </summary>
		void OnSelectQuest()
		{
			AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04, 1.0f, false );
			battleMenu.SingleQuestSelect.SetEnableScroll(false);

			int questId = battleMenu.SingleQuestSelect.SelectedQuestId;

			if (questId > 0)
			{
				var deckIndex = Machikoro.MachikoroClient.ViewModel.CurrentDeckIndex;
				var listIndex = (battleMenu != null) ? battleMenu.SingleQuestSelect.SelectedQuestIndex : 0;

				var sceneId = 101;
				// This local shadows the field, so the field is reached below as this.viewModel.
				var viewModel = UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>(sceneId);
				viewModel.Setup(SceneId, questId, deckIndex, listIndex);
				ChangeNextScene(sceneId, false);
				this.viewModel.SetQuestId(questId);
			}
		}

		/// <summary>
		/// Waits for the error popup to close, then returns to None and restores scrolling.
		/// </summary>
		void ExecNotPlayable()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}
			state = State.None;
			battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
		}

		/// <summary>
		/// After the popup closes, Yes opens the stamina shop scene and moves to ShopWaiting; any
		/// other button returns to None with scrolling restored.
		/// </summary>
		void ExecNotEnoughStamina()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}

			bool IsYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes;
			if (IsYes)
			{
				//ショップへ
				var viewModel = UiSceneView.GetViewModel<ShopMenuStaminaViewModel>(34);
				viewModel.Setup(0);
				EngineSingleton<UiSceneManager>.Instance.CreateScene(34, SceneId, false);
				state = State.ShopWaiting;
			}
			else
			{
				//もどる、とくに何もしないで終了
				state = State.None;
				battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
			}
		}

		/// <summary>
		/// Same flow as ExecNotEnoughStamina, with the ShopMenuHeartViewModel scene.
		/// </summary>
		void ExecNotEnoughHeart()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}

			bool IsYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes;
			if (IsYes)
			{
				//ショップへ
				var viewModel = UiSceneView.GetViewModel<ShopMenuHeartViewModel>(33);
				viewModel.Setup(0);
				EngineSingleton<UiSceneManager>.Instance.CreateScene(33, SceneId, false);
				state = State.ShopWaiting;
			}
			else
			{
				//もどる、とくに何もしないで終了
				state = State.None;
				battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
			}
		}

		/// <summary>
		/// Same flow as ExecNotEnoughStamina, with the ShopMenuDiamondViewModel scene and its own
		/// Setup argument.
		/// </summary>
		void ExecNotEnoughDiamond()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}

			bool IsYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes;
			if (IsYes)
			{
				//ショップへ
				var viewModel = UiSceneView.GetViewModel<ShopMenuDiamondViewModel>(31);
				viewModel.Setup(29);
				EngineSingleton<UiSceneManager>.Instance.CreateScene(31, SceneId, false);
				state = State.ShopWaiting;
			}
			else
			{
				//もどる、とくに何もしないで終了
				state = State.None;
				battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
			}
		}

		/// <summary>
		/// No shop option here; it only waits for the popup and returns to None.
		/// </summary>
		void ExecNotEnoughRaidTicket()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}
			//もどる、とくに何もしないで終了
			state = State.None;
			battleMenu.SingleQuestSelect.SetEnableScroll(viewModel.IsInputEnabled);
		}

		/// <summary>
		/// Uses create-room mode when the player asked to host and search mode otherwise; it
		/// returns true on every call.
		/// </summary>
		bool ChangeInputPasscodeScene(int questId, int listIndex = 0)
		{
			//(マルチ)そのまま遷移指定で終了
			var sceneId = 104;
			var viewModel = UiSceneView.GetViewModel<BattleMenuRoomPasswordInputViewModel>(sceneId);
			PasscodeInputMode mode;
			if (this.viewModel.IsReqRoomHost)
			{
				mode = PasscodeInputMode.CreateFriendRoom;
			}
			else
			{
				mode = PasscodeInputMode.SearchRoom;
			}
			viewModel.Setup(SceneId, mode, questId, listIndex);
			ChangeNextScene(sceneId, false);
			return true;
		}

		/// <summary>
		/// On success the next top tick runs OnJoinRaidRoom through the JoiningRaidRoom state.
		/// </summary>
		bool JoinRaidRoomForTeam()
		{
			var task = viewModel.ApiTaskRandomRaidRoomJoinForTeam();
			// The view waits for the response only if the task was created and started. Otherwise
			// the caller returns it to Start.
			if (task != null && ExecWebApiTask(task))
			{
				state = State.JoiningRaidRoom;
				return true;
			}
			return false;
		}

		bool JoinRaidRoomForRandom()
		{
			var task = viewModel.ApiTaskRandomRaidRoomJoinForRandom();
			if (task != null && ExecWebApiTask(task))
			{
				state = State.JoiningRaidRoom;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets state to None first, so it runs once per join. If the shared web task succeeded and
		/// returned a positive quest id, it opens the quest info scene. Otherwise state goes to
		/// Start, and ExecStateStart re-enables input.
		/// </summary>
		bool OnJoinRaidRoom()
		{
			state = State.None;

			var webApiTask = WebApi.WebApiManager.WebApiTask;
			if (webApiTask != null && webApiTask.IsSucceeded)
			{
				var task = viewModel.JoinRandomRaidRoomTask;
				int questId = task.QuestId;
				var deckIndex = Machikoro.MachikoroClient.ViewModel.CurrentDeckIndex;
				var listIndex = (battleMenu != null) ? battleMenu.SingleQuestSelect.SelectedQuestIndex : 0;

				if (questId > 0)
				{
					var sceneId = 101;
					var viewModel = UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>(sceneId);
					viewModel.Setup(SceneId, questId, deckIndex, listIndex);
					ChangeNextScene(sceneId, false);
					return true;
				}
			}

			//失敗なので状態を戻す
			state = State.Start;
			return false;
		}

		/// <summary>
		/// Dispatches on SelectedMatchingType. A join that fails to start, or an unlisted type,
		/// sends the view back to Start.
		/// </summary>
		void OnStartRaidBattle()
		{
			int questId = viewModel.QuestId;
			switch (viewModel.SelectedMatchingType)
			{
			case BattleMenuSelectMatchingContentViewModel.MatchingType.PasscodeMatching:
				//合言葉で参加する
				var listIndex = battleMenu.SingleQuestSelect.SelectedQuestIndex;
				ChangeInputPasscodeScene(questId, listIndex);
				break;

			case BattleMenuSelectMatchingContentViewModel.MatchingType.TeamPartnerMatching:
				//チームプレイヤー検索
				if (!JoinRaidRoomForTeam())
				{
					state = State.Start;
				}
				break;

			case BattleMenuSelectMatchingContentViewModel.MatchingType.RandomPartnerMatching:
				//誰でもプレイヤー検索
				if (!JoinRaidRoomForRandom())
				{
					state = State.Start;
				}
				break;

			default:
				state = State.Start;
				break;
			}
		}

		/// <summary>
		/// Opens the quest info scene without a list index; returns false for a quest id of 0 or
		/// less.
		/// </summary>
		bool SelectRaidBattleQuest(int questId)
		{
			var deckIndex = Machikoro.MachikoroClient.ViewModel.CurrentDeckIndex;

			if (questId > 0)
			{
				var sceneId = 101;
				var viewModel = UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>(sceneId);
				viewModel.Setup(SceneId, questId, deckIndex);
				ChangeNextScene(sceneId, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does nothing before the home menu is unlocked. Otherwise it rebuilds the list: one
		/// stamina-reduce text while the buff is active, or no entries. The zero key is used when
		/// StaminaReducePermyriad is 0 or below.
		/// </summary>
		void UpdateQuestBalloon()
		{
			//チュートリアル中は表示しない
			var tutorialManager = EngineSingleton<Machikoro.TutorialManager>.Instance;
			if (!tutorialManager.IsHomeMenuUnlocked)
			{
				return;
			}

			staminaBalloonTextList.Clear();
			if (Machikoro.MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
			{
				bool isZero = Machikoro.MachikoroClient.ViewModel.ScheduleBuffEffect.StaminaReducePermyriad <= 0;
				string staminaReduceText = isZero ? "EventStaminaReduceEffect_Zero" : "EventStaminaReduceEffect";
				staminaBalloonTextList.Add(ResourceManager.BattleTextTable.GetText(staminaReduceText));
			}
			battleMenu.SingleQuestSelect.SetQuestBalloon(staminaBalloonTextList);
		}
	}
}
