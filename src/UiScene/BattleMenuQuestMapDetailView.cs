/*
 * Shows a quest's map detail over the battle menu, driven by a view model that holds only the
 * quest id. FadeIn hides the global header, opens BattleMenuUi.MapDetaileRoot with the quest id,
 * and returns false until the root reports opened; only then does the state become Normal and
 * clicks get handled. FadeOut starts the close and waits for IsClosed, and Uninit hides the root.
 * Clicks open the card detail popup for landmarks or buildings, or open the reward info scene.
 */
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	//////////////////////////////////////////////////////////////////////////////////////
	public class BattleMenuQuestMapDetailViewModel : UiSceneViewModel
	{
		public int QuestId { get; private set; }

		public void Setup(int questId)
		{
			QuestId = questId;
		}
	}

	public class BattleMenuQuestMapDetailView : HeaderMenuViewBase
	{
		private BattleMenuQuestMapDetailViewModel viewModel;
		private BattleMenuUi battleMenu;

		private enum State
		{
			Start = 0,
			Normal,
		}

		private State currentState;

		public BattleMenuQuestMapDetailView()
                        : base()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = this.GetViewModel<BattleMenuQuestMapDetailViewModel>();
			this.battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// This is reset on every call, so clicks stay ignored until a frame sees the root
			// opened.
			currentState = State.Start;
			if (isFirstFrame)
			{
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}

				if (this.battleMenu != null)
				{
					this.battleMenu.MapDetaileRoot.ShowMenu();
					this.battleMenu.MapDetaileRoot.SetQuestId(this.viewModel.QuestId);
				}

				// The first frame always returns false, so opening is checked from the next frame
				// on.
				return false;
			}
			else
			{
				if (!this.battleMenu.MapDetaileRoot.IsOpened())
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
				// Closing is started once on the first frame; later frames only poll IsClosed.
				this.battleMenu.MapDetaileRoot.StartClose();
				return false;
			}

			if (!this.battleMenu.MapDetaileRoot.IsClosed())
			{
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			if (this.battleMenu != null && this.battleMenu.MapDetaileRoot != null)
			{
				this.battleMenu.MapDetaileRoot.HideMenu();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Start is 0, so clicks during fade-in are swallowed.
			if (currentState <= 0)
			{
				return true;
			}

			UI.CardDetailPopup cardDetailPopup = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
			// Back closes a card popup whose IsMenuComplete is false before the base handler sees
			// the click.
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
				case EButtonID.CreateTown_Building:
					{
						var landmark = buttonPressed.GetComponent<BattleMenuLandmark>();
						if (cardDetailPopup != null)
						{
							cardDetailPopup.ShowMenu();
							// The landmark's card is wrapped in a new card model with id 1 and
							// shown with the landmark's price.
							Machikoro.Model.CardModel model = new Machikoro.Model.CardModel()
							{
								id = 1,
								card_id = landmark.CardData.Id
							};
							CardViewModel cardViewModel = new CardViewModel(model);
							cardDetailPopup.SetCard(cardViewModel, false, landmark.Price);
						}
						return true;
					}
				case EButtonID.Building_Type:
					{
						// Here the BuildingListButton is read from the pressed button itself, and
						// no price is passed.
						var button = buttonPressed.GetComponent<BuildingListButton>();
						if (cardDetailPopup != null)
						{
							cardDetailPopup.ShowMenu();
							cardDetailPopup.SetCard(button.GetCard(), false);
						}
						return true;
					}
				case EButtonID.BattleMenuQuestDetail:
					{
						AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
						// Reward info is set up with this quest before its scene is created.
						var model = GetViewModel<BattleMenuRewardInfoViewModel>((int)UiSceneId.BattleMenuRewardInfo);
						model.Setup(viewModel.QuestId);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.BattleMenuRewardInfo, this.SceneId);
						return true;
					}
				default:
					// Other buttons are reported as unhandled.
					return false;
			}
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}
	}

}
