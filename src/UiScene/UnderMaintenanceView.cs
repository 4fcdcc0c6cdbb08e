/*
 * Shows a maintenance notice as a two-button popup and acts on the chosen button. Init builds the
 * popup from the server message or a built-in fallback, and FadeIn shows it. Tick polls the popup
 * while the scene is on top, then opens the information scene or leaves.
 */
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// ViewModel
	/// </summary>
	public class UnderMaintenanceViewModel : UiSceneViewModel
	{
		public UnderMaintenanceViewModel() : base()
		{

		}

		// Set.
		public void Setup()
		{
		}
	}

	/// <summary>
	/// View
	/// </summary>
	public class UnderMaintenanceView : UiSceneView
	{
		private PopUpInfo	popupWindowInfo;

		private enum State
		{
			None,
			Confirm,
			End,
		}
		private State	windowStatus;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnderMaintenanceView() : base()
		{

		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override bool Init(bool isFirstFrame)
		{
			// CSVデータテーブルの参照を作成
			var t = ResourceManager.BuiltInTextTable;

			// 情報を設定
			string msg = MachikoroClient.ViewModel.MaintenanceMessage;
			// A null or empty server message falls back to the built-in MaintenanceMessage text.
			if (string.IsNullOrEmpty(msg))
			{
				msg = t.GetText("MaintenanceMessage");
			}
			this.popupWindowInfo = new PopUpInfo(UI.EPopUpLayout.Button2, msg);
			// Button 0 leads to the information scene, and button 1 to the official site.
			// ConfrimExec uses their button IDs to choose the action.
			popupWindowInfo.btnInfos[0].text        = t.GetText("InfoButtonText");
			popupWindowInfo.btnInfos[0].color       = UI.EButtonColor.Red;
			popupWindowInfo.btnInfos[0].buttonID    = UI.EButtonID.UnderMaintenance_Info;
			popupWindowInfo.btnInfos[0].soundID     = Sound.SeId.SE_04;

			popupWindowInfo.btnInfos[1].text        = t.GetText("OfficialSiteText");
			popupWindowInfo.btnInfos[1].color       = UI.EButtonColor.Blue;
			popupWindowInfo.btnInfos[1].buttonID    = UI.EButtonID.UnderMaintenance_Site;
			popupWindowInfo.btnInfos[1].soundID     = Sound.SeId.SE_04;
			popupWindowInfo.btnInfos[1].isDisableClose = true;
			// Pressing the site button runs OnOfficialSitePressed, which opens the official site
			// URL.
			popupWindowInfo.btnInfos[1].callback    = this.OnOfficialSitePressed;

			return true;
		}

		/// <summary>
		/// フェードイン
		/// </summary>
		protected override bool FadeIn(bool isFirstFrame)
		{
			// Confirm makes Tick poll the popup on each frame.
			windowStatus = State.Confirm;

			// ポップアップの表示
			EngineSingleton<UIManager>.Instance.ShowPopUpWindow(this.popupWindowInfo, true);

			return true;
		}

		protected override void Tick(bool isFirstFrame)
		{
			if (IsTopScene) {
				switch (windowStatus) {
				case State.Confirm:
					ConfrimExec();
					break;
				case State.End:
					break;
				}
			}
		}

		/// <summary>
		/// フェードアウト
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			return true;
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void Uninit( )
		{
		}
		
		/// <summary>
		/// 確認処理の実行
		/// </summary>
		private void ConfrimExec()
		{
			// Waits until the popup has closed before reading which button closed it.
			if ( UIManager.Instance.IsShowingPopUpWindow ( UI.PopUpWindowType.Normal ) )
			{
				return;
			}

			// Info opens the information scene. The site button or any other result leaves through
			// OnBack. Either way the state moves to End, where Tick does nothing, so the choice is
			// handled once.
			EButtonID buttonID = UIManager.Instance.GetPopUpWindowButtonID ( UI.PopUpWindowType.Normal );
			switch ( buttonID )
			{
			case EButtonID.UnderMaintenance_Info:
				OpenInfoWindow();
				break;
			case EButtonID.UnderMaintenance_Site:
			default:
				OnBack();
				break;
			}
			windowStatus = State.End;
		}
		
		/// <summary>
		/// お知らせウィンドウを開く
		/// </summary>
		private void OpenInfoWindow()
		{
			var informationModel = GetViewModel<InformationViewModel>((int)UiSceneId.Infomation);
			// The information view model is set up before the scene change.
			informationModel.Setup();
			ChangeNextScene((int)UiSceneId.Infomation, false);
		}

		/// <summary>
		/// 公式サイトボタン外部リンク
		/// </summary>
		private void OnOfficialSitePressed()
		{
			MachikoroClient.OpenOfficialSiteUrl();
		}
	}
}
