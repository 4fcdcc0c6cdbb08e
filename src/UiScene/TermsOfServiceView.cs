/*
 * Terms of service screen. The view model records whether the user agreed and whether the screen
 * has closed. On Agree the view marks agreement, goes back and reports to analytics; Detail opens
 * the policy scene above it, and Disagree shows a one-button message. The back key is routed in
 * Tick by state, and Uninit sets IsMenuComplete, which callers can poll to learn the screen is
 * gone.
 */
using UI;

namespace UiScene
{
	public class TermsOfServiceViewModel : UiSceneViewModel
	{
		public TermsOfServiceViewModel()
		{
		}
		public bool IsMenuComplete { get; private set; }
		public bool IsAgreed { get; private set; }
		public string DisAgreeText { get; private set; }

		public void SetMenuComplete()
		{
			IsMenuComplete = true;
		}
		/// <summary>
		/// Clears both flags so the screen can run again; DisAgreeText is not touched.
		/// </summary>
		public void Setup()
		{
			IsMenuComplete = false;
			IsAgreed = false;
		}
		public void Agree()
		{
			IsAgreed = true;
		}
	}

	public class TermsOfServiceView : UiSceneView
    {
		/// <summary>
		/// Records the last action so that IsBack() presses can be routed in Tick; Agree is set but
		/// never checked there.
		/// </summary>
		enum State
		{
			None,
			Agree,
			DisAgre,
			Detail,
		}

        State state = State.None;

        TermsOfServiceRoot termsOfServiceRoot = null;

        TermsOfServiceViewModel TermsViewModel;

        protected override bool Init(bool isFirstFrame)
        {
			state = State.None;
            termsOfServiceRoot = EngineSingleton<UIManager>.Instance.GetTitleMenuUi().TermsServiceRoot;
            TermsViewModel = GetViewModel<TermsOfServiceViewModel>();
            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                termsOfServiceRoot.ShowMenu();
            }
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            // Tick acts only on frames where IsBack() is true.
            if (IsBack())
            {
                switch (state)
                {
                    case State.None:
                        //ーーーー戻るボタンは同意しないと同じなのでそれと同じ処理
                        DisAgree();
                        break;
                    // Back while the disagree message is open closes it. Back again with nothing
                    // open returns to None, and the press after that counts as disagreeing again.
                    case State.DisAgre:
                        if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                        {
                            //ーーーーPopUpWindowが閉じれないバグを防ぐ　PopUpWindowの戻るボタンを封印
                            EngineSingleton<UIManager>.Instance.ClosePopUpWindow(PopUpWindowType.Normal);
                        }
                        else
                        {
                            state = State.None;
                            break;
                        }
                        break;
                    // Back is ignored while a normal popup is showing; once nothing is shown the
                    // state returns to None.
                    case State.Detail:
                        if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
                        {
                            break;
                        }
                        else
                        {
                            state = State.None;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                termsOfServiceRoot.HideMenu();
            }

            return true;
        }

		public override void Uninit()
		{
			if (termsOfServiceRoot != null)
			{
				termsOfServiceRoot.HideMenu();
			}
			if (TermsViewModel != null)
            {
                TermsViewModel.SetMenuComplete();
            }
		}

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
			switch(buttonPressed.ButtonID)
			{
			case EButtonID.TermsOfService_Agree:
	            state = State.Agree;
	            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1);
	            TermsViewModel.Agree();
				// Agreement is stored in the view model before OnBack, so IsAgreed is already true
				// when the scene closes.
				OnBack();
	            AnalysisManager.Agree();
				return true;
			case EButtonID.TermsOfService_Detail:
	            state = State.Detail;
	            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
	            EtcMenuPolicyViewModel policyViewModel = GetViewModel<EtcMenuPolicyViewModel>((int)UiSceneId.EtcMenuPolicy);
				policyViewModel.Setup();
	            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.EtcMenuPolicy, this.SceneId);
				return true;
			case EButtonID.TermsOfService_DisAgree:
	            DisAgree();
				return true;
			}
			return false;
        }
		void DisAgree()
		{
            state = State.DisAgre;
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1, false);
            // The scene does not change here: the user stays on the terms screen with the message
            // open and state DisAgre.
            this.StartMessage(ResourceManager.BuiltInTextTable.GetFormatText("TermsOfServiceDisAgree"), UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.None);
		}
    }
}
