/*
 * Shows a box gacha item list window and runs its reset flow as a state machine that Tick
 * advances. Pressing reset with resets left opens a Yes/No confirmation. Choosing Yes sends a
 * reset request and lowers the view model's remaining count; once the request is seen as
 * succeeded, a result message follows and the list is redrawn. With no resets left, a one-button
 * notice is shown instead. Each waiting state polls until the normal popup is gone before moving
 * on.
 */
using UI;
using UnityEngine;

namespace UiScene
{
	public class ShopMenuBoxGachaListView : HeaderMenuViewBase
	{
		/// <summary>
		/// ビューモデル
		/// </summary>
		private ShopMenuBoxGachaListViewModel viewModel;

		/// <summary>
		/// 表示対象UI。
		/// </summary>
		private UI.BoxGachaListRoot WindowRoot;

		public enum BoxGachaWindowState
		{
			Idle,
			GachaResetConfirmation,
			GachaResetEndMsg,
			GachaResetEnd,
			CanNotResetWindowWait,
			Error,
		};

		/// <summary>
		/// Starts as Idle because that is the enum's first value. Only the message helpers,
		/// ResetConfirmation's No path and the reset API helper change it; Tick reads it.
		/// </summary>
		private BoxGachaWindowState State;

		/// <summary>
		/// ボタンが有効か。
		/// </summary>
		private bool IsButtonEnable;

		//UIマネージャー参照
		private GlobalMenuUi globalUI;

		#region Api

		/// <summary> 
		/// ぶっ壊れリセット
		/// </summary>
		private bool StartApiBoxGachaReset()
		{
			int id = this.viewModel.GachaId;

			var boxGachaReset = new WebApi.Dummy();

			if( ExecWebApi( boxGachaReset  ) )
			{
				State = BoxGachaWindowState.GachaResetEndMsg;
				// The count drops when the request is accepted, before the result message;
				// starting from 1, the result message therefore shows 0.
				this.viewModel.GachaCountSubtraction();

				return true;
			}

			// If the request cannot start, the state becomes Error, which Tick passes to
			// ErrorMsgCloseWait.
			State = BoxGachaWindowState.Error;
			return false;
		}

		#endregion
		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = GetViewModel<ShopMenuBoxGachaListViewModel>();

			this.WindowRoot = UIManager.Instance.GetHomeMenuUi().BoxGachaListWindowRoot;
			// The scroll position is reset in Init, before FadeIn fills the list.
			this.WindowRoot.ScrollReset();

			//globalUI参照を取ってくる
			this.globalUI = UIManager.Instance.GetGlobalMenuUi();

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if ( isFirstFrame)
			{
				// The first frame fills and shows the list, starts the In animation and keeps
				// buttons disabled. Later frames return false until that animation ends, then
				// enable buttons.
				this.WindowRoot.SetUp(this.viewModel.DebugBoxGachaList);

				this.WindowRoot.ShowMenu();
				this.WindowRoot.PlayAnim(BoxGachaListRoot.AnimType.In);

				//Header非表示
				this.globalUI.HeaderMenuRoot.HideMenu();

				//ボタン非表示
				IsButtonEnable = false;

				return false;
			}
			else
			{
				if ( this.WindowRoot.IsPlayAnimSelectAnimType( BoxGachaListRoot.AnimType.In ))
				{
					return false;
				}

				//ボタン有効状態
				IsButtonEnable = true;
			}

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if ( isTopScene )
			{
			/// 他の画面からこの画面に戻ってきた時
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			if ( IsTopScene == false )
			{
				return;
			}

			//親クラス呼び出し
			base.Tick(isFirstFrame);

			switch (State)
			{
				case BoxGachaWindowState.GachaResetConfirmation:
					this.ResetConfirmation();
					break;

				case BoxGachaWindowState.GachaResetEndMsg:
					{
						GachaResetMsg();
					}
					break;
				case BoxGachaWindowState.GachaResetEnd:
					{
						GachaResetEnd();
					}
					break;
				case BoxGachaWindowState.CanNotResetWindowWait:
					{
						CanNotResetWindowWait();
					}
					break;

				case BoxGachaWindowState.Idle:
					//待機
					Idle();
					break;
				case BoxGachaWindowState.Error:
					this.ErrorMsgCloseWait();
					break;
			}
		}

		private void GachaResetMsg()
		{
			// Runs on the tick after the request starts and reads the web API manager's shared
			// result; anything other than success goes to Error.
			if (WebApi.WebApiManager.WebApi.IsSucceeded)
			{
				ResetResultMsg();
			}
			else
			{
				State = BoxGachaWindowState.Error;
			}
		}

		private void GachaResetEnd()
		{
			// Waits for the result message to close, then rebuilds the list from the view model
			// and returns to Idle.
			if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}

			this.WindowRoot.SetUp(this.viewModel.DebugBoxGachaList);

			this.WindowRoot.ShowMenu();

			State = BoxGachaWindowState.Idle;
		}

		private void CanNotResetWindowWait()
		{
			if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}

			State = BoxGachaWindowState.Idle;
		}

		private void Idle()
		{
		}

		private void ErrorMsgCloseWait()
		{
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				this.WindowRoot.PlayAnim(BoxGachaListRoot.AnimType.Out);

				return false;
			}
			else
			{
				// Same two-phase pattern as FadeIn: start the Out animation, then return true only
				// once it has stopped playing.
				if ( this.WindowRoot.IsPlayAnimSelectAnimType( BoxGachaListRoot.AnimType.Out) == true)
				{
					return false;
				}
			}

			return true;
		}

		public override void Uninit()
		{
			if( this.WindowRoot != null )
			{
				this.WindowRoot.SetActive(false);
			}
		}

		/// <summary>
		/// ユーザーがボタンを押してはなした場合の処理。
		/// ダブルクリックの除外などをする前にコールされるので、この関数内でBUsy状態などの確認は行わないこと。
		/// </summary>
		/// <returns> 
		/// この処理を行う場合はtrueを返す
		/// </returns>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;                    //表示終了中はスルー
			}

			//ボタンが無効状態ならスルー
			if (IsButtonEnable == false)
			{
				// Clicks that arrive before the In animation finishes are swallowed and reported
				// as handled.
				return true;
			}

			switch (buttonPressed.ButtonID)
			{
				case EButtonID.Shop_Gacha_BoxGachaReset:
					
					// The remaining count chooses between the confirmation and the cannot-reset
					// notice; either way, the click counts as handled.
					if( this.viewModel.GachaResetNum > 0 )
					{
						ConfirmationOfReset();
					}
					else
					{
						ShowCnaNotResetWindow();
					}
					return true;

				case EButtonID.Common_Window_Close:
					{
						OnBack();
					}
					return true;

				default:
					return false;
			}
		}

		public void ConfirmationOfReset()
		{
			string message = ResourceManager.CommonTextTable.GetFormatText("BoxGachaResetConfirmation", this.viewModel.GachaResetNum);
			StartMessage(message, MessageButtonType.YesNo, MessageErrorType.None);

			State = BoxGachaWindowState.GachaResetConfirmation;

		}

		public void ResetResultMsg()
		{
			string message = ResourceManager.CommonTextTable.GetFormatText("BoxGachaResetResult", this.viewModel.GachaResetNum);
			StartMessage(message, MessageButtonType.OneButton, MessageErrorType.None);

			State = BoxGachaWindowState.GachaResetEnd;
		}

		public void ShowCnaNotResetWindow()
		{
			string message = ResourceManager.CommonTextTable.GetFormatText("BoxGachaResetError");
			StartMessage(message, MessageButtonType.OneButton, MessageErrorType.None);

			State = BoxGachaWindowState.CanNotResetWindowWait;
		}


		/// <summary>
		/// ぶっ壊れリセット確認
		/// </summary>
		public void ResetConfirmation()
		{
			// Polled every tick until the Yes/No popup closes. Any button other than Yes returns
			// to Idle without sending a request.
			if (UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
			{
				return;
			}

			bool yesFlg = UIManager.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
			if (yesFlg == false)
			{
				State = BoxGachaWindowState.Idle;
				return;
			}

			//リセットAPI
			StartApiBoxGachaReset();

		}
	}
}
