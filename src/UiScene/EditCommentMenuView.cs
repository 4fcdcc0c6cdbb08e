/*
 * Lets the player edit their profile comment, with a confirmation step and a server post. OK opens
 * a yes/no popup showing the typed text and moves to Confirm. Tick waits for the popup to close
 * and, on yes, posts the comment read fresh from the input field and moves to ApiEditComment. On
 * the next top-scene tick, a successful post updates a mission, notifies the client view model and
 * leaves; otherwise the state returns to Normal and the screen stays open.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>コメント編集 画面</summary>
	public class EditCommentMenuView : AppUiSceneView
	{
		
		private enum State
		{
			Normal,			// 通常
			Confirm,		// 保存確認
			ApiEditComment,	// API：コメント編集
		}
		
		/// <summary>@Override UiSceneView : ViewModel</summary>
		private EditCommentMenuViewModel viewModel;
		
		/// <summary>ホーム画面メニュー</summary>
		private UI.HomeMenuUi topMenu;
		
		private State state;
		
		public EditCommentMenuView() {}
		
		/// <summary>
		/// Read from the input field on each access, so the posted text is whatever the field holds
		/// when yes is handled, not a copy taken when OK was pressed.
		/// </summary>
		private string inputComment
		{
			get
			{
				return topMenu.EditCommentMenuRoot.GetInputMessage();
			}
		}
		
		
		// 初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<EditCommentMenuViewModel>();
			topMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			
			state = State.Normal;
			
			return true;
		}
		
		// シーンのフェードイン中
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				// The input field is prefilled with the player's current comment.
				topMenu.EditCommentMenuRoot.ShowMenu(viewModel.DefaultComment);
				topMenu.EditCommentMenuRoot.StartOpenAnimation();
				
				UI.GlobalMenuUi global = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				
				if (global != null)
					global.HeaderMenuRoot.HideMenu();
				
				return false;
			}
			
			if (topMenu.EditCommentMenuRoot.IsPlayingAnimation()) return false;
			
			return true;
		}
		
		// ボタン押下
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			// While a normal popup is open, button presses are ignored here and reported as
			// unhandled.
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) return false;
			
			if (base.OnButtonClicked(buttonPressed)) return true;
			
			switch(buttonPressed.ButtonID)
			{
			case UI.EButtonID.Common_Window_Ok:
				Confirm();
				return true;
			case UI.EButtonID.Common_Window_No:
				// メニューを非表示
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f, false);
				OnBack();
				return true;
			default:
				break;
			}
			
			return false;
		}
		
		//  このScene Viewが最上位になったか
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			
		}
		
		// 毎回呼ばれる
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			
			// State steps run only while this is the top scene.
			if (IsTopScene)
			{
				switch(state)
				{
				case State.Normal:
					break;
				case State.Confirm:
					OnConfirm();
					break;
				case State.ApiEditComment:
					OnApiEditComment();
					break;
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
				topMenu.EditCommentMenuRoot.StartCloseAnimation();
				return false;
			}
			
			if (topMenu.EditCommentMenuRoot.IsPlayingAnimation()) return false;
			
			return true;
		}
		
		// 終了化
		public override void Uninit()
		{
			if (topMenu.EditCommentMenuRoot != null)
			{
				topMenu.EditCommentMenuRoot.HideMenu();
			}
		}
		
		// ボタン長押し中
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}
		
		// 確定押下
		private bool Confirm()
		{
			// ダイアログ
			string comment = inputComment;
			string message = ResourceManager.CommonTextTable.GetFormatText("ChangeCommentCofirm", comment);
			StartMessage(message, MessageButtonType.YesNo, MessageErrorType.None);
			
			state = State.Confirm;
			
			return true;
		}
		
		private bool OnConfirm()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal)) return false;
			
			// The state is reset before the answer is read, so any answer other than yes leaves
			// the screen in Normal, and so does a post that fails to start.
			state = State.Normal;
			
			bool yes = (EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(UI.PopUpWindowType.Normal) == UI.EButtonID.Common_Window_Yes);
			
			if (yes)
			{
				ApiEditComment();
			}
			
			return true;
		}
		
		// コメント 編集
		private bool ApiEditComment()
		{
			var webApi = new WebApi.PlayerComment(inputComment);
			
			// The state moves on only if ExecWebApi accepts the request.
			if (ExecWebApi(webApi))
			{
				state = State.ApiEditComment;
				
				return true;
			}
			
			return false;
		}
		
		// コメント編集
		private bool OnApiEditComment()
		{
			// Reads the shared WebApiManager's last result; on success the comment-change mission
			// is updated before the scene finishes.
			if(WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.ChangePlayerCommentCount, -1, 1);
				
				OnFinish();
			}
			
			// The state returns to Normal whether or not the post succeeded, so after a failed
			// post the player can press OK again.
			state = State.Normal;
			
			return true;
		}
		
		private void OnFinish()
		{
			// The client view model is notified of the new comment before the scene leaves.
			MachikoroClient.ViewModel.OnPlayerCommentChanged();
			
			OnBack();
		}
		
		
		
	}
}
