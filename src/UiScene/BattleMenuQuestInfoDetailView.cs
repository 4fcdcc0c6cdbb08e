/*
 * Shows quest details over the battle menu: the view model carries a quest id and raid difficulty,
 * and the view fills BattleMenuUi.QuestInfoDetailRoot from them when it fades in. For raid battles
 * the root also gets the group's quests that still exist in the quest database; other quests pass
 * a null list instead. FadeIn and FadeOut return false until the root reports opened or closed,
 * and clicks are swallowed until opening has finished. After that, clicks open card, reward, title
 * or item detail views, and a stamina-buff balloon is filled once per fade-in.
 */
using Machikoro;
using UI;
using UnityEngine;
using System.Collections.Generic;

namespace UiScene
{
	//////////////////////////////////////////////////////////////////////////////////////
	public class BattleMenuQuestInfoDetailViewModel : UiSceneViewModel
	{
		public int QuestId { get; private set; }

		public int RaidDifficulty { get; private set; }

		/// <summary>
		/// raidDifficulty defaults to 0 when the caller gives none; the view reads both values only
		/// on the first frame of FadeIn.
		/// </summary>
		public void Setup(int questId, int raidDifficulty = 0)
		{
			QuestId = questId;
			RaidDifficulty = raidDifficulty;
		}
	}

	public class BattleMenuQuestInfoDetailView : HeaderMenuViewBase
	{
		private BattleMenuQuestInfoDetailViewModel viewModel;
		private BattleMenuUi battleMenu;
		// StaminaにバフがかかっていたらBalloonで表示させる
		private List<string> staminaBalloonTextList = new List<string>();

		private enum State
		{
			Start = 0,
			Normal,
		}

		private State currentState;

		/// <summary>
		/// Reused between fade-ins: it is cleared and refilled only for raid quests, then handed to
		/// QuestInfoDetailRoot.SetQuestId.
		/// </summary>
		private List<QuestStatusViewModel> questList = new List<QuestStatusViewModel>();

		public BattleMenuQuestInfoDetailView()
                        : base()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = this.GetViewModel<BattleMenuQuestInfoDetailViewModel>();
			this.battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// This is reset on every FadeIn call, so currentState stays Start and OnButtonClicked
			// swallows input until a later frame sees the root opened.
			currentState = State.Start;
			if (isFirstFrame)
			{
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}

				QuestData quest = ResourceManager.QuestDatabase.GetQuest(this.viewModel.QuestId);
				if (this.battleMenu != null && quest != null)
				{
					bool isRaidBattle = BattleUtils.IsRaidBattle(quest.BattleMode);
					this.battleMenu.QuestInfoDetailRoot.ShowMenu();
					// Cleared before filling so that balloon text from an earlier quest does not
					// carry over; UpdateQuestBalloon below sets it again.
					this.battleMenu.QuestInfoDetailRoot.ResetQuestBalloon();
					if (!isRaidBattle)
					{
						this.battleMenu.QuestInfoDetailRoot.SetQuestId(null, this.viewModel.QuestId, this.viewModel.RaidDifficulty);
					}
					else
					{
						questList.Clear();
						SortedList<int, QuestStatusViewModel> groupStatus = MachikoroClient.ViewModel.GetQuestGroupStatus(quest.QuestGroupId);

						if (groupStatus != null)
						{
							for (int i = 0; i < groupStatus.Count; i++)
							{
								// Statuses whose QuestId has no QuestDatabase entry are dropped,
								// so the root only gets quests it can look up; the key order of
								// groupStatus is kept.
								QuestData q = ResourceManager.QuestDatabase.GetQuest(groupStatus.Values[i].QuestId);
								if (q == null)
								{
									continue;
								}

								questList.Add(groupStatus.Values[i]);
							}
						}

						this.battleMenu.QuestInfoDetailRoot.SetQuestId(questList, this.viewModel.QuestId, this.viewModel.RaidDifficulty);
					}
				}

                // Runs even when the quest or the battle menu was missing, because
                // UpdateQuestBalloon checks the battle menu itself.
                this.UpdateQuestBalloon();

				// The first frame always returns false, so the opened check below runs from the
				// next frame on.
				return false;
			}
			else
			{
				if (!this.battleMenu.QuestInfoDetailRoot.IsOpened())
				{
					return false;
				}
				currentState = State.Normal;
				return true;
			}
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				this.battleMenu.QuestInfoDetailRoot.StartClose();
				return false;
			}

			if (!this.battleMenu.QuestInfoDetailRoot.IsClosed())
			{
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			if (this.battleMenu != null && this.battleMenu.QuestInfoDetailRoot != null)
			{
				this.battleMenu.QuestInfoDetailRoot.HideMenu();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Start is 0, so any click before FadeIn reaches Normal is reported as handled and
			// otherwise ignored.
			if (currentState <= 0)
			{
				return true;
			}

			UI.CardDetailPopup cardDetailPopup = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// When the card popup exists and IsMenuComplete is false, Back hides that popup
			// instead of reaching the base handler.
			if (cardDetailPopup != null && !cardDetailPopup.IsMenuComplete && buttonPressed.ButtonID == UI.EButtonID.Common_Back)
			{
				cardDetailPopup.HideMenu();
				return true;
			}

			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch (buttonPressed.ButtonID)
			{
				case EButtonID.Building_Type:
					{
						CardViewModel cardViewModel = null;
						// A landmark button builds a new card model (id 1, with the landmark's
						// card id) and carries a price. Other buttons take the card from the
						// parent BuildingListButtonRoot and leave price at 0.
						var landmark = buttonPressed.GetComponent<BattleMenuLandmark>();
						int price = 0;
						if (landmark != null)
						{
							Machikoro.Model.CardModel model = new Machikoro.Model.CardModel()
							{
								id = 1,
								card_id = landmark.CardData.Id
							};
							cardViewModel = new CardViewModel(model);
							price = landmark.Price;
						}
						else
						{
							var buildingListButtonRoot = buttonPressed.GetComponentInParent<BuildingListButtonRoot>();
							cardViewModel = buildingListButtonRoot.GetCard();
						}

						if (cardDetailPopup != null && cardViewModel != null)
						{
							cardDetailPopup.ShowMenu();
							// A price of 0, as from a building button, picks the overload without
							// a price; a landmark priced 8 shows 8.
							if (price > 0)
							{
								cardDetailPopup.SetCard(cardViewModel, false, landmark.Price);
							}
							else
							{
								cardDetailPopup.SetCard(cardViewModel, false);
							}

						}
						// The click is reported as handled even when no popup or card was
						// available.
						return true;
					}
				case EButtonID.BattleMenuQuestDetail:
					{
						AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
						// The reward view model is set up with this quest before its scene is
						// created, passing this view's SceneId.
						var model = GetViewModel<BattleMenuRewardInfoViewModel>((int)UiSceneId.BattleMenuRewardInfo);
						model.Setup(viewModel.QuestId);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.BattleMenuRewardInfo, this.SceneId);
						return true;
					}
                // 報酬から旗の詳細
                case EButtonID.Mission_ItemIcon:
                    {
                        // Only Flag and Item rewards open a detail window. Other item types, or a
                        // button without MissionListReward, do nothing, but the click still counts
                        // as handled.
                        var item = buttonPressed.GetComponent<MissionListReward>();
                        if(item != null)
                        {
                            if(item.ItemType == ItemType.Flag)
                            {
								AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
								int titleId = item.TitleId;
                                var model = GetViewModel<PlayerTitleDetailWindowViewModel>((int)UiSceneId.PlayerTitleDetailWindow);
                                model.Setup(titleId);
                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PlayerTitleDetailWindow, SceneId);
                            }
                            else if(item.ItemType == ItemType.Item)
                            {
								AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
								var model = GetViewModel<UiSceneItemDetaileWindowViewModel>((int)UiSceneId.ItemDetaileWindow);
                                model.Setup(item.ItemId, item.ItemNum);
                                EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ItemDetaileWindow, SceneId);
                            }
                        }
                        return true;
                    }
				default:
					return false;
			}
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

        private void UpdateQuestBalloon()
        {
            var tutorialManager = EngineSingleton<TutorialManager>.Instance;

            // Returning here leaves staminaBalloonTextList and the balloon as they were last set.
            if (!tutorialManager.IsHomeMenuUnlocked)
            {
                // ホームメニュー解放前
                return;
            }

            if (this.battleMenu == null || this.battleMenu.QuestInfoDetailRoot == null)
            {
                return;
            }

            staminaBalloonTextList.Clear();
            if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
            {
                // A reduction of 0 permyriad or less picks the _Zero text. For example, 0 gives
                // EventStaminaReduceEffect_Zero and 5000 gives EventStaminaReduceEffect.
                bool isZero = MachikoroClient.ViewModel.ScheduleBuffEffect.StaminaReducePermyriad <= 0;
                string textId = isZero ? "EventStaminaReduceEffect_Zero" : "EventStaminaReduceEffect";
                staminaBalloonTextList.Add(ResourceManager.BattleTextTable.GetText(textId));
            }

            // With no active stamina effect the list is empty, and it is still passed to the root.
            this.battleMenu.QuestInfoDetailRoot.SetQuestBalloon(staminaBalloonTextList);
        }
	}
}
