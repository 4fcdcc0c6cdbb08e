/*
 * Shows the passport status window in the home menu UI and routes its buttons. Init caches the
 * view model and the window root. FadeIn fills the content text and plays the open animation on
 * its first frame, and OnTopSceneChanged reloads the passport limit and refreshes the text each
 * time this scene returns to the top. The detail and shop buttons set up the target scene's view
 * model before creating that scene with this one as its parent. FadeOut holds the scene until the
 * close animation ends, and Uninit then hides the window.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Machikoro;
using Machikoro.Model;
using UI;


namespace UiScene
{
	public class ShopMenuPassportStatusView : HeaderMenuViewBase
	{
		private ShopMenuPassportStatusViewModel viewModel;
		private UI.PassportStatusWindowRoot windowRoot;
		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = GetViewModel<ShopMenuPassportStatusViewModel>();
			var globalUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			this.windowRoot = globalUi.PassportStatusRoot;
			// The window root is cached before the base Init runs so SetContentText and the fade
			// methods can use it; the result is whatever the base Init returns.
			return base.Init(isFirstFrame);
		}
		protected override bool FadeIn (bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				SetContentText();
				this.windowRoot.ShowMenu();
				this.windowRoot.PlayOpenAnime();
			}
			
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				// The limit is reloaded before the text is rebuilt, so the text reflects any
				// change made while another scene was on top.
				this.viewModel.PassportLimitReload();
				SetContentText();
			}
		}

		private void SetContentText()
		{
			string contentText = string.Empty;
			// An active passport gets the time-limit text formatted with the view model's long
			// limit text; otherwise the recommendation text is formatted with no arguments.
			if (this.viewModel.IsPassportActive == true )
			{
				contentText = ResourceManager.CommonTextTable.GetFormatText("ShopPassportTimeLimit_2", viewModel.GetTimeLimitLongText());
			}
			else
			{
				contentText = ResourceManager.CommonTextTable.GetFormatText("ShopRecommendedPassport" );
			}
			this.windowRoot.SetContentText(contentText);
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Base handling runs first, so a button it claims never reaches this switch; unknown
			// IDs fall through and return false.
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Passport_Detail:
				ShowPassportDetail();
				return true;
			case EButtonID.Passport_Shop:
				ShowPassportShop();
				return true;
			case EButtonID.Common_Window_Close:
				OnBack();
				return true;
			}
			return false;
		}
		public void ShowPassportDetail( )
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01 , 1f );
			// The detail scene's view model is set up before CreateScene is called.
			var viewModel = GetViewModel<PassportDetailViewModel>((int)UiSceneId.ShopMenuPassportDetail);
			viewModel.Setup();
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuPassportDetail, this.SceneId, false );
		}
		public void ShowPassportShop( )
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01 , 1f );
			var viewModel = GetViewModel<ShopMenuPassportViewModel>((int)UiSceneId.ShopMenuPassport);
			// The shop scene's view model receives this scene's ID before the scene is created.
			viewModel.Setup(this.SceneId);
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuPassport, this.SceneId, false );
		}
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				this.windowRoot.PlayCloseAnime();
				// The first frame only starts the close animation and returns false, and later
				// frames return false while it plays, so the scene finishes only after the
				// animation has ended.
				return false;
			}
			if (this.windowRoot.isPlayAnim())
			{
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			base.Uninit();
			// The field is still null if Init never ran, so the hide is guarded.
			if (this.windowRoot != null)
			{
				this.windowRoot.HideMenu();
			}
		}
	}
}
