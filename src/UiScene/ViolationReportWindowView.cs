/*
 * Lets the player report another player. The view model holds the reporter and target ids and the
 * target's display name, all set by Setup. The view opens the report window, asks for
 * confirmation, sends the report with the typed message, and shows the outcome. Buttons act only
 * in Normal, which is reached after the open animation. From there Tick moves through Confirm,
 * then Wait, then Infomation or Error, and back to Normal.
 */
using WebApi;
using UI;

namespace UiScene
{
	/// <summary>
	/// ViewModel
	/// </summary>
	public class ViolationReportWindowViewModel : UiSceneViewModel
	{
		public ViolationReportWindowViewModel() : base()
		{
		}

		/// <summary>
		/// 違反通報者プレイヤーID(自分)
		/// </summary>
		public ulong ReleaseReportPlayerId{
            get; private set;
        }
		
		/// <summary>
		/// 違反通報された対象プレイヤーID
		/// </summary>
		public ulong TargetReportPlayerId{
            get; private set;
        }

		/// <summary>
		/// 違反通報された対象プレイヤー表示名
        /// userのIDでは無い、スクリーンネームを表示する
		/// </summary>
		public string TargetPlayerName{
            get; private set;
        }

		public void Setup( ulong releasePlayerId, ulong targetPlayerId, string targetPlayerName )
		{
			ReleaseReportPlayerId	= releasePlayerId;
			TargetReportPlayerId	= targetPlayerId;
			TargetPlayerName		= targetPlayerName;
		}
	}

	/// <summary>
	/// View
	/// </summary>
	public class ViolationReportWindowView : HomeMenuWithBgViewBase
	{
		private ViolationReportWindowViewModel	viewModel;
		private HomeMenuUi						homeTop;

		private enum State
		{
			Start,
			Normal,
			Confirm,
			Wait,
			Infomation,
			Error,
		}
		private State	state;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViolationReportWindowView() : base()
		{

		}

        private string inputName
        {
            get
            {
                return EngineSingleton<UIManager>.Instance.GetETCMenuUi().InputNameRoot.InputName;
	        }
        }

        /// <summary>
		/// 初期化処理
		/// </summary>
		protected override bool Init(bool isFirstFrame)
		{
			viewModel	= GetViewModel<ViolationReportWindowViewModel>();
			homeTop		= UIManager.Instance.GetHomeMenuUi();

			state = State.Start;

			return true;
		}

		/// <summary>
		/// フェードイン
		/// </summary>
		protected override bool FadeIn(bool isFirstFrame)
		{
			state = State.Start;

			// Without the home menu UI there is no window to show, so the scene leaves at once.
			if( homeTop == null )
			{
				OnBack();
				return true;
			}

			// The first frame shows and clears the window and starts its animation. Returning
			// false keeps the fade going until the animation stops, and only then does the state
			// become Normal.
			if(isFirstFrame){
				homeTop.ViolationReportWindow.ShowMenu();
				homeTop.ViolationReportWindow.ResetText( string.Empty );

				homeTop.ViolationReportWindow.StartOpenAnimation();

				return false;
			}

			if(homeTop.ViolationReportWindow.IsPlayingOpenAnimation()){
				return false;
			}
			state = State.Normal;
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);

			if (IsTopScene) {
				switch (state) {
				case State.Normal:
					break;
				case State.Confirm:
					ExecConfirm();
					break;
				case State.Wait:
					ExecWait();
					break;
				case State.Infomation:
					ExecInfomation();
					break;
				case State.Error:
					ExecError();
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// フェードアウト
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			// Keeps the fade-out running until the close animation has finished.
			if(isFirstFrame){
				homeTop.ViolationReportWindow.StartCloseAnimation();
				return false;
			}
			if(homeTop.ViolationReportWindow.IsPlayingAnimation()){
				return false;
			}
			return true;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void Uninit( )
		{
			// Null checks let Uninit run even when FadeIn left early because homeTop was missing.
			if (homeTop != null && homeTop.ViolationReportWindow != null) {
				homeTop.ViolationReportWindow.HideMenu();
			}
		}

		/// <summary>
		/// ボタン押下イベント
		/// </summary>
		public override bool OnButtonClicked( ButtonBase buttonPressed )
		{
			// While a popup is open, clicks return false unhandled. Outside Normal they are
			// consumed, so nothing triggers partway through a report.
			if ( UIManager.Instance.IsShowingPopUpWindow ( PopUpWindowType.Normal ) )
			{
				return false;
			}

			if( state != State.Normal)
			{
				return true;
			}

			if (base.OnButtonClicked(buttonPressed)){
				return true;
			}
			switch( buttonPressed.ButtonID ){
			case EButtonID.Common_Window_Yes:			// はい
				StartConfirm();
				return true;
			case EButtonID.Common_Window_No:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_05);
				OnBack();
				return true;
			}
			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private void StartConfirm()
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
			// The target's display name is formatted into the confirmation text.
			StartMessage( ResourceManager.CommonTextTable.GetFormatText("ProfileNoticeBreachConfirm", viewModel.TargetPlayerName) , UiSceneView.MessageButtonType.YesNo );
			state = State.Confirm;
		}

		private void ExecConfirm()
		{
			if ( UIManager.Instance.IsShowingPopUpWindow ( PopUpWindowType.Normal ) )
			{
				return;
			}

			// Only Yes sends the report. Any other answer returns to Normal and keeps the typed
			// text.
			bool isYes = ( UIManager.Instance.GetPopUpWindowButtonID ( PopUpWindowType.Normal ) == EButtonID.Common_Window_Yes );
			if(isYes){
				StartViolationReport();
			}
			else{
				state = State.Normal;
			}
		}

		private void StartViolationReport()
		{
            ulong targetPlayerId = viewModel.TargetReportPlayerId;
            // The message is the text typed into the report window, and the target id comes from
            // the view model.
            string message = homeTop.ViolationReportWindow.InputText;

            PlayerTargetIdReport param = new PlayerTargetIdReport(targetPlayerId, message);
			// If the request cannot start, the state goes to Error, which returns to Normal once
			// no popup is showing.
			bool exec = ExecWebApi(param);
			if( exec ){
				state = State.Wait;
			}
			else{
				state = State.Error;
			}
		}

		private void ExecWait(){
			WebApiBase webApi = WebApiManager.WebApi;
            // Reads the request on the first Tick in Wait. A missing or unsucceeded request goes
            // to Error, and no message is shown.
            if (webApi != null && webApi.IsSucceeded)
            {
                // On success, the target's name appears in a one-button notice, and ExecInfomation
                // waits for it to close.
                StartMessage(ResourceManager.CommonTextTable.GetFormatText("ProfileNoticeBreachInfomation", viewModel.TargetPlayerName), MessageButtonType.OneButton);
                state = State.Infomation;
            }
            else
            {
                state = State.Error;
			}
		}

		private void ExecInfomation(){
			if( UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal) )
			{
				return;
			}

			state = State.Normal;
		}

		private void ExecError(){
			if( UIManager.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal) )
			{
				return;
			}

			state = State.Normal;
		}
	}
}
