/*
 * Runs the dice selection screen as a small state machine that Tick advances while the scene is on
 * top. Tapping a list entry updates the preview and records its index and dice ID, or, if the
 * entry is disabled, shows an error and locks the list. Pressing back after changing the choice
 * raises a yes/no popup (Question). Yes writes the choice to the view model and posts it, and
 * Selected then refreshes player status and leaves. Each popup disables the list, and the list is
 * enabled again when the popup closes without a commit.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>サイコロ選択 画面</summary>
	public class DiceSelectMenuMainView : AppUiSceneView
	{
		//--------------------------------------
		// 定数定義
		//--------------------------------------
		private enum State
		{
			None,		// なし
			Question,	// ダイアログ表示
			Dissaprove,	// 「○○は、無くなっているか、何も選択できません。」ダイアログ表示中
			Selected,	// 決定
			/// <summary>
			/// Closed has no case in Tick, so the machine stops once it gets here.
			/// </summary>
			Closed,		// シーン終了
		}
		
		//--------------------------------------
		// メンバ変数
		//--------------------------------------
		
		/// <summary>ビューモデル</summary>
		private DiceSelectMenuMainViewModel viewModel;
		
		/// <summary>ホーム画面メニュー</summary>
		private UI.CommonMenuUi commonUI;

		/// <summary>状態</summary>
		private State state = State.None;

		/// <summary>選択中のリストインデックス</summary>
		private int selectIndex = -1;
		/// <summary>選択中のID</summary>
		private int selectedDiceId = -1;
		
		public DiceSelectMenuMainView()
		{
		}
		
		// 初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<DiceSelectMenuMainViewModel>();
			commonUI = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			// Starts idle; Tick does nothing in None until a button or back press moves the state
			// on.
			state = State.None;
			
			return true;
		}
		
		// シーンのフェードイン中
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				// Back navigation goes to whichever scene ID was passed into the view model's
				// Setup.
				PrevSceneId = viewModel.PrevSceneId;

				commonUI.DiceSelectMenuRoot.ShowMenu(viewModel.EnableBackButton, viewModel.DiceList);
				commonUI.DiceSelectMenuRoot.StartOpenAnimation();
				
				// A value of -1 means nothing has been picked during this visit, and OnBack then
				// leaves without asking. The equipped dice below is only highlighted, not recorded
				// in these fields.
				selectIndex = -1;
				selectedDiceId = -1;
				
				// Looks up the equipped dice by SelectDiceId and returns null when no list entry
				// has that ID, in which case nothing is preselected.
				LocalDiceData dice = viewModel.GetCurrentDicedDiceData();
				if (dice != null)
				{
					commonUI.DiceSelectMenuRoot.UpdateDiceInfo(viewModel.SelectDiceId,
															   dice.name,
															   dice.info, 
															   dice.stock,
															   dice.infStock);
					commonUI.DiceSelectMenuRoot.SelectDiceButton(viewModel.SelectDiceId);
				}
				
				return false;
			}

			if (commonUI.DiceSelectMenuRoot.IsPlayingOpenAnimation())
			{
				return false;
			}
			
			return true;
		}
		
		//  このScene Viewが最上位になったか
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		// 毎回呼ばれる
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			
			// State handling runs only while this is the top scene, so a pending state waits until
			// the scene is on top again.
			if (IsTopScene)
			{
				switch (state)
				{
					case State.None:				break;
					case State.Question:			ExecQuestion();		break;
					case State.Dissaprove:			ExecDissaprove();	break;
					case State.Selected:			ExecSelected();		break;
					default:
						break;
				}
			}
		}
		
		// シーンのフェードアウト中
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				commonUI.DiceSelectMenuRoot.StartCloseAnimation();
				
				return false;
			}
			
			if (commonUI.DiceSelectMenuRoot.IsPlayingAnimation())
			{
				return false;
			}
			
			commonUI.DiceSelectMenuRoot.HideMenu();
			
			return true;
		}
		
		// 終了化
		public override void Uninit()
		{
			if (commonUI.DiceSelectMenuRoot != null)
			{
				commonUI.DiceSelectMenuRoot.HideMenu();
			}
			
			UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			
			global.HeaderMenuRoot.HideMenu();
		}
		
		// ボタン押下
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) return true;

			// Base handling takes priority; only dice list buttons are handled below.
			if (buttonPressed.ButtonID == UI.EButtonID.DiceListButtonId)
			{
				UI.DiceListButton button = buttonPressed.GetComponent<UI.DiceListButton>();
				if (button != null)
				{
					// Tapping the entry that is already selected skips the update and only plays
					// the sound.
					if (selectIndex != button.GetIndex())
					{
						// A disabled entry shows an error message, locks the list and moves to
						// Dissaprove, which unlocks the list once the message closes; selectIndex
						// stays unchanged.
						if (!button.IsEnable)
						{
							string message = ResourceManager.CommonTextTable.GetFormatText("DiceSelectDissaprove");
							StartMessage(message, MessageButtonType.OneButton, MessageErrorType.Error);
							commonUI.DiceSelectMenuRoot.SetEnableList(false);
							
							this.state = State.Dissaprove;
							
							return true;
						}
						
						selectIndex = button.GetIndex();
						// From here selectedDiceId can differ from the view model's SelectDiceId,
						// and that difference is what OnBack checks before asking for
						// confirmation.
						LocalDiceData item = viewModel.GetDiceData(selectIndex);
						
						selectedDiceId = item.diceId;
						int stockCount = item.have ? selectedDiceId : 0;
				
						commonUI.DiceSelectMenuRoot.UpdateDiceInfo(stockCount, 
																   item.name,
																   item.info,
																   item.stock,
																   item.infStock);
					}
					
					// The sound plays for every enabled tap, including a repeat tap on the current
					// entry.
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
				}
			}
			
			return false;
		}
		
		/// <summary>ボタン長押し中</summary>
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			
			return false;
		}
		
		/// <summary>戻るボタン</summary>
		public override bool OnBack()
		{
			// Nothing has been picked yet, so the scene leaves directly.
			if (!(selectIndex >= 0))
			{
				return base.OnBack();
			}
			
			// 選択済みならキャンセルかどうか聞く
			if (viewModel.SelectDiceId == selectedDiceId)
			{
				// Picking the dice that is already equipped also leaves without a popup.
				return base.OnBack();
			}
			
			// A different dice was picked, so the choice is confirmed before it is committed;
			// returning true consumes the back press.
			StartQuestion();
			
			return true;
		}

		private void OnFinish()
		{
			// Player status is refreshed and the client view model is told the dice changed before
			// the scene leaves, so screens beneath see the new dice.
			EngineSingleton<MachikoroClient>.Instance.RefreshPlayerStatus();
			MachikoroClient.ViewModel.OnPlayerDiceChagned();
			
			base.OnBack();
		}
		
		private void StartQuestion()
		{
			DiceData dice = ResourceManager.DiceDatabase.GetDiceData(selectedDiceId);
			// If the dice database has no entry for the picked ID, no popup is shown and the state
			// stays as it is.
			if (dice == null)
			{
				return;
			}
			
			string message = ResourceManager.CommonTextTable.GetFormatText("DiceSelectDecide",dice.Name);
			
			// 「はい/いいえ」
			UI.PopUpInfo popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button3, message);
			
			EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, false, false);
			
			commonUI.DiceSelectMenuRoot.SetEnableList(false);
			this.state = State.Question;
		}

		private void ExecQuestion()
		{
			// Waits tick by tick until the popup closes, then reads which button closed it.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) return;
			
			bool yes = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes);
			bool no  = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Cancel);
			
			
			if (yes)
			{
				// Only now is the choice written to the view model and posted; the scene closes in
				// ExecSelected once the post's screen is gone.
				viewModel.UpdateDiceInfo(selectedDiceId);
				ExecWebApi(new WebApi.PlayerDice(selectedDiceId));
				
				this.state = State.Selected;
				
			}
			else if(no)
			{
				// 閉じる
				base.OnBack();
				
				// After the base back call, the list is enabled again and the state returns to
				// idle.
				commonUI.DiceSelectMenuRoot.SetEnableList(true);
				
				this.state = State.None;
			}
			else
			{
				// はい/いいえで閉じられた場合
				// ダイアログとサークル部を同時に操作出来るので、はい/いいえが出た時にselectIndexが-1になってる訳ではない
				commonUI.DiceSelectMenuRoot.SetEnableList(true);
				
				this.state = State.None;
			}
		}
		
		/// <summary>サイコロがないのでダイアログ表示中。終了するまで待機する。</summary>
		private void ExecDissaprove()
		{
			// Waits tick by tick until the error message is dismissed.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) return;
			
			// ダイアログ閉じられたてリストを有効にする
			commonUI.DiceSelectMenuRoot.SetEnableList(true);
			
			this.state = State.None;
		}
		
		private void ExecSelected()
		{
			OnFinish();
			
			// Because Closed has no handler, OnFinish runs only once.
			this.state = State.Closed;
		}
	}
}
