/*
 * Runs the screen where the player spends diamonds to enlarge the card box, as a small state
 * machine that Tick advances once per frame while this scene is on top. FadeIn, and any return to
 * the top while no purchase is pending, go through StartConfimLevelUpBox. That call opens the
 * purchase confirmation window, or shows an error when the view model reports that the box can't
 * be extended. The OK button sends a ShopBoxBuy request when the player can afford the price, and
 * otherwise leads to the diamond prompt. Each waiting state polls the UI manager until its pop-up
 * closes and then moves on; End leaves the scene through OnBack.
 */
using Machikoro;
using UI;
using WebApi;

namespace UiScene
{
	public class CardBoxLevelUpMenuView : AppUiSceneView
	{
		private CardBoxLevelUpMenuViewModel viewModel;

		private HomeMenuUi homeMenu;

		private ShopBoxExtensionWindowRoot WindowRoot;

		/// <summary>
		/// Current step of the flow. None means idle, with the confirmation window (if any) waiting
		/// for a button, and Tick does nothing. Every other value makes Tick run its handler each
		/// frame.
		/// </summary>
		private CardBoxLevelUpMenuView.State currentState;

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = this.GetViewModel<CardBoxLevelUpMenuViewModel>();
			this.homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			this.WindowRoot = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().ShopBoxExtensionWindow;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				this.currentState = CardBoxLevelUpMenuView.State.None;
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}
			}
			// StartConfimLevelUpBox sets Admonition when the box can't be extended. Checking the
			// state after that call keeps the help tip from showing on top of the error message.
			this.StartConfimLevelUpBox();
			if (this.currentState != CardBoxLevelUpMenuView.State.Admonition && EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.ExtendBoxTop))
			{
				EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_Shop_EnlargeBox", HelpFlags.ExtendBoxTop);
			}
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			// Reopens the confirmation when this scene returns to the top, for example after the
			// scene created in ExecNeedMoreDiamond is closed. It is skipped in LevelUpBox so that
			// a pending ShopBoxBuy result isn't overwritten.
			if (isTopScene && this.currentState != CardBoxLevelUpMenuView.State.LevelUpBox)
			{
				this.StartConfimLevelUpBox();
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			// States only advance while no other scene is above this one.
			if (!base.IsTopScene)
			{
				return;
			}
			switch (this.currentState)
			{
			case CardBoxLevelUpMenuView.State.None:
				break;
			case CardBoxLevelUpMenuView.State.Admonition:
				this.ExecAdmonition();
				break;
			case CardBoxLevelUpMenuView.State.LevelUpBox:
				this.ExecLevelUp();
				break;
			case CardBoxLevelUpMenuView.State.LevelUpBoxEnd:
				this.ExecLevelUpEnd();
				break;
			case CardBoxLevelUpMenuView.State.Error:
				this.ExecError();
				break;
			case CardBoxLevelUpMenuView.State.NeedMoreDiamond:
				this.ExecNeedMoreDiamond();
				break;
			case CardBoxLevelUpMenuView.State.NeedMoreDiamond_CanNotBuy:
				this.ExecNeedMoreDiamond_CanNotBuy();
				break;
			case CardBoxLevelUpMenuView.State.BoxLimitMsg:
				this.BoxLimitMsg();
				break;
			case CardBoxLevelUpMenuView.State.BoxLimitMsgEndWait:
				this.BoxLimitMsgEndWait();
				break;
			case CardBoxLevelUpMenuView.State.End:
				this.ExecEnd();
				break;
			default:
				return;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				if (this.WindowRoot != null)
				{
					this.WindowRoot.PlayAnimation(ShopBoxExtensionWindowRoot.AnimHashName.Out);
				}
				return false;
			}
			// FadeOut ends when there is no window or when its Out animation is no longer playing.
			// The first frame only starts the animation and returns false.
			return !(this.WindowRoot != null) || !this.WindowRoot.IsPlayAnimSelectAnimType(ShopBoxExtensionWindowRoot.AnimHashName.Out);
		}

		public override void Uninit()
		{
			GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}
			if (this.WindowRoot != null)
			{
				this.WindowRoot.HideMenu();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// While the chat window is open, a back press is consumed here so it doesn't cancel
			// this scene.
			if (base.IsBack())
			{
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				ChatRoot chatRoot = (globalMenuUi == null) ? null : globalMenuUi.Chat;
				if (chatRoot != null && chatRoot.IsShowWindow)
				{
					return true;
				}
			}
			EButtonID buttonID = buttonPressed.ButtonID;
			if (buttonID != EButtonID.Common_Window_Ok)
			{
				if (buttonID == EButtonID.Common_Window_Cancel)
				{
					base.OnBack();
					return true;
				}
				return false;
			}
			else
			{
				// OK buys when affordable and otherwise routes to the diamond prompt. For example,
				// a price of 50 with 30 diamonds goes to StartConfirmDiamond.
				if (this.CanPayDiamond())
				{
					this.StartLevelUp();
				}
				else
				{
					this.StartConfirmDiamond();
				}
				return true;
			}
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private void StartConfimLevelUpBox()
		{
			GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}
			// When no extension is possible, the error message is shown and ExecAdmonition ends
			// the scene once that message is dismissed.
			if (!this.viewModel.CanExtendBox)
			{
				this.currentState = CardBoxLevelUpMenuView.State.Admonition;
				base.StartMessage(ResourceManager.CommonTextTable.GetText("ShopCanNotExtension"), UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.Error);
				return;
			}
			this.OpenPurchaseConfirmationWindow();
		}

		private void OpenPurchaseConfirmationWindow()
		{
			this.WindowRoot.ShowMenu();
			this.PurchaseConfirmationWindowDataReload();
		}

		private void PurchaseConfirmationWindowDataReload()
		{
			// Fills the question with the diamond label, the price and ExtensionSize, and shows
			// the current and next box sizes. ExecLevelUpEnd calls this again after a purchase so
			// the window reflects the new size.
			string formatText = ResourceManager.CommonTextTable.GetFormatText("PriceTypeDiamond", new object[0]);
			string str = this.viewModel.Price.Num.ToString();
			string str2 = this.viewModel.ExtensionSize.ToString();
			string text = ResourceManager.CommonTextTable.GetFormatText("ShopQuestionExtension", new object[]
			{
				formatText,
				str,
				str2
			});
			this.WindowRoot.SetBoxSize(this.viewModel.CurrentBoxSize, this.viewModel.NextBoxSize);
			this.WindowRoot.SetDescriptionText(text);
		}

		private bool CanPayDiamond()
		{
			int num = this.viewModel.Price.Num;
			// Having exactly the price is enough: a price of 50 with 50 diamonds passes.
			return MachikoroClient.ViewModel.PlayerInfo.Diamond >= num;
		}

		private void ExecAdmonition()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}
			this.currentState = CardBoxLevelUpMenuView.State.End;
		}

		private void StartLevelUp()
		{
			ShopBoxBuy shopBoxBuy = new ShopBoxBuy();
			// If ExecWebApi returns false, the state goes straight to Error. Otherwise Tick checks
			// the request in LevelUpBox.
			this.currentState = ((this.ExecWebApi(shopBoxBuy) ? CardBoxLevelUpMenuView.State.LevelUpBox : CardBoxLevelUpMenuView.State.Error));
		}

		private void ExecLevelUp()
		{
			// Only a WebApi that reports success leads to OnLevelUp. A missing or unsucceeded
			// request goes to Error, and Error reopens the confirmation.
			if (WebApiManager.WebApi != null && WebApiManager.WebApi.IsSucceeded)
			{
				this.OnLevelUp();
				return;
			}
			this.StartError();
		}

		private void OnLevelUp()
		{
			// Player status and box data are refreshed before CurrentBoxSize is read, so the
			// message shows the enlarged size.
			EngineSingleton<MachikoroClient>.Instance.RefreshPlayerStatus();
			this.viewModel.UpdateBoxData();
			int currentBoxSize = this.viewModel.CurrentBoxSize;
			base.StartMessage(ResourceManager.CommonTextTable.GetFormatText("ShopExtension", new object[]
			{
				currentBoxSize
			}), UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.None);
			this.currentState = CardBoxLevelUpMenuView.State.LevelUpBoxEnd;
			MachikoroClient.ViewModel.Stats.ExpandBoxCount++;
		}

		private void ExecLevelUpEnd()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}
			// Runs once the success message closes. If another extension is still possible, the
			// state returns to None and the refreshed confirmation window stays open for another
			// purchase. Otherwise the limit message is shown and the scene then ends.
			this.viewModel.UpdateBoxData();
			this.PurchaseConfirmationWindowDataReload();
			if (this.viewModel != null)
			{
				if (this.viewModel.CanExtendBox)
				{
					this.currentState = CardBoxLevelUpMenuView.State.None;
					return;
				}
				this.currentState = CardBoxLevelUpMenuView.State.BoxLimitMsg;
				return;
			}
			this.currentState = CardBoxLevelUpMenuView.State.End;
		}

		private void BoxLimitMsg()
		{
			base.StartMessage(ResourceManager.CommonTextTable.GetFormatText("ShopBoxSizeMax", new object[0]), UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.None);
			// Moving to the wait state at once keeps the message from being started again on the
			// next tick.
			this.currentState = CardBoxLevelUpMenuView.State.BoxLimitMsgEndWait;
		}

		private void BoxLimitMsgEndWait()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}
			this.currentState = CardBoxLevelUpMenuView.State.End;
		}

		private void StartError()
		{
			this.currentState = CardBoxLevelUpMenuView.State.Error;
		}

		private void ExecError()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}
			// After the error pop-up is dismissed, the flow restarts from the confirmation step.
			this.StartConfimLevelUpBox();
		}

		private void StartConfirmDiamond()
		{
			// If diamond purchase is enabled, the player gets a Yes/No question that
			// ExecNeedMoreDiamond answers. Otherwise a one-button notice is shown, and the state
			// returns to None after it closes.
			if (MachikoroClient.IsEnableBuyDiamond())
			{
				base.StartMessage(ResourceManager.CommonTextTable.GetText("ShopRestoreError"), UiSceneView.MessageButtonType.YesNo, UiSceneView.MessageErrorType.Error);
				this.currentState = CardBoxLevelUpMenuView.State.NeedMoreDiamond;
				return;
			}
			base.StartMessage(ResourceManager.CommonTextTable.GetText("ShopRestoreError_DisableAccounting"), UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.Error);
			this.currentState = CardBoxLevelUpMenuView.State.NeedMoreDiamond_CanNotBuy;
		}

		private void ExecNeedMoreDiamond()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}
			// Yes sets up a ShopMenuDiamondViewModel for scene 31 and creates that scene, passing
			// this scene's id. Any other answer leaves through OnBack. In both cases the state is
			// reset to None.
			if (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Error) == EButtonID.Common_Window_Yes)
			{
				ShopMenuDiamondViewModel viewModel = UiSceneView.GetViewModel<ShopMenuDiamondViewModel>(31);
				viewModel.Setup(31);
				EngineSingleton<UiSceneManager>.Instance.CreateScene(31, this.SceneId, false);
			}
			else
			{
				this.OnBack();
			}
			this.currentState = CardBoxLevelUpMenuView.State.None;
		}

		private void ExecNeedMoreDiamond_CanNotBuy()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error))
			{
				return;
			}
			this.currentState = CardBoxLevelUpMenuView.State.None;
		}

		private void ExecEnd()
		{
			this.OnBack();
			// The state is reset so that OnBack isn't called again on later ticks.
			this.currentState = CardBoxLevelUpMenuView.State.None;
		}

		private enum State
		{
			None,
			Admonition,
			LevelUpBox,
			LevelUpBoxEnd,
			Error,
			NeedMoreDiamond,
			NeedMoreDiamond_CanNotBuy,
			BoxLimitMsg,
			BoxLimitMsgEndWait,
			End
		}
	}
}
