/*
 * Hosts an in-app web page inside an animated panel. LoadURL creates the web view and either shows
 * the page directly or, for inquiries, posts user and device details and later renders the
 * server's HTML reply. Update then moves from waiting, to playing, to closing. HideMenu without
 * force plays the exit animation, and Update finishes with HideMenu(true), which deactivates the
 * panel and destroys the web view. ShowMenu only plays the entry animation, so IsShow stays false
 * until LoadURL sets a state.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	public class WebViewMenu : EngineBehaviour
	{
		private enum EState
		{
			None,
			WaitInquiry,
			StartWebView,
			Playing,
			CloseStart,
			Close,
		}

		static readonly private int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		static readonly private int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		public Text Title;

		public Animator Animator;

		private EState currentState;

		/// <summary>
		/// At most one web view exists at a time: CreateWebView destroys any old one first, and
		/// DeleteWebView clears this field.
		/// </summary>
		private UniWebView webView;

		/// <summary>
		/// The pending inquiry POST, polled by Update while the state is WaitInquiry.
		/// </summary>
		private WWW wwwPost;

		protected float WindowTop
		{
			get;
			set;
		}
		protected float WindowBottom
		{
			get;
			set;
		}
		protected float WindowLeft
		{
			get;
			set;
		}
		protected float WindowRight
		{
			get;
			set;
		}

		public bool IsShow
		{
			get
			{
				return !(currentState == EState.None);
			}
		}

		void Update()
		{
			switch (currentState)
			{
			case EState.WaitInquiry:
				// Once the POST completes, its response body is loaded into the web view created
				// by LoadURL.
				if (wwwPost.isDone) {
					CreateWebView(wwwPost);
					this.currentState = EState.StartWebView;
				}
				break;
			case EState.StartWebView:
				//準備完了
				this.currentState = EState.Playing;
				break;
			case EState.Playing:
				//プレイ中
				if (webView == null)
				{
					//ユーザーによって破棄されたら閉じた判定
					this.currentState = EState.CloseStart;
				}
				break;
			// Waiting one frame here lets the exit animation started by HideMenu be playing before
			// normalizedTime is read.
			case EState.CloseStart:
				currentState = EState.Close;
				break;
			case EState.Close:
				if (IsPlayingAnim() == true)
				{
					break;
				}
				HideMenu(true);
				this.currentState = EState.None;
				break;
			}
		}

		void OnDestroy()
		{
			DeleteWebView();
		}

		public void SetTitle(string text)
		{
			if (Title != null)
			{
				Title.text = text;
			}
		}

		public void LoadURL(string url, bool isInquiry)
		{
			CreateWebView(url, isInquiry);

			if (isInquiry) {
				currentState = EState.WaitInquiry;
			} else {
				currentState = EState.StartWebView;
			}
		}
		
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);

			StartOpenAnimation();
		}
		
		public void HideMenu(bool isForce = false)
		{
			// With no state there is no close sequence for Update to run, so the panel hides at
			// once.
			if (isForce || this.currentState == EState.None)
			{
				this.gameObject.SetActive(false);
				DeleteWebView();
				this.currentState = EState.None;
			}
			else
			{
				StartCloseAnimation();
				this.currentState = EState.CloseStart;
			}
		}

		public bool IsClosed()
		{
			return currentState == EState.None;
		}
		
	#region UniWebViewData
		private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
		{
			if (this.webView == webView) return;
		}
		
		/// <summary>
		/// Default margins are 100 top and bottom and 220 left and right; a subclass can override
		/// this to change the web view's area.
		/// </summary>
		protected virtual void UpdateWindowsSize()
		{
			WindowTop = 100f;
			WindowLeft = 220f;
			WindowBottom = 100f;
			WindowRight = 220f;
		}

		private UniWebViewEdgeInsets OnInsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
		{
			return new UniWebViewEdgeInsets((int)WindowTop, (int)WindowLeft, (int)WindowBottom, (int)WindowRight);
		}

		private void CreateWebView(string url, bool isInquiry)
		{
			if (url == null) return;

			if (webView != null) DeleteWebView();	//ひとまず古いのを消す

			webView = new GameObject("WebViewObject").AddComponent<UniWebView>();
			webView.SetShowSpinnerWhenLoading (true);
			webView.SetBackgroundColor (new Color (1, 1, 1, 0));
			webView.SetSpinnerLabelText(ResourceManager.BuiltInTextTable.GetText("WebViewNowloading"));
			webView.url = url;
			webView.autoShowWhenLoadComplete = true;
			webView.OnReceivedMessage += OnReceivedMessage;
			webView.transform.parent = this.gameObject.transform;

			// 高さ、幅をセットし直す
			UpdateWindowsSize();
			webView.InsetsForScreenOreitation += OnInsetsForScreenOreitation;

			// For inquiries the view stays hidden and empty; the form is posted to url, and Update
			// loads the reply.
			if( isInquiry == true) {
				WWWForm form = new WWWForm();
				form.AddField ("user_id", MachikoroClient.ViewModel.s_id);
				form.AddField ("user_name", MachikoroClient.ViewModel.PlayerInfo.Name);
				form.AddField ("app_version", BuildConfig.VersionName + ";" + MachikoroClient.ViewModel.AssetVersion);
				form.AddField ("os_version", MachikoroClient.OSDetail);	// platformはandroidとか厳しすぎ
				form.AddField ("device_model", MachikoroClient.DeviceModel);
				wwwPost = new WWW (url, form);
			} else {
				webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
				webView.Load();
			}
		}

		// www -> HTML Stringに変換してロードを行う
		private void CreateWebView(WWW www)
		{
			// The reply's own URL is passed as the base, so relative links in the HTML resolve
			// against it.
			webView.LoadHTMLString(www.text, www.url);
			webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
		}

		private void DeleteWebView()
		{
			if (webView != null)
			{
				webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
				GameObject.Destroy(webView.gameObject);
				webView = null;
			}
		}

		private void StartOpenAnimation()
		{
			if (Animator == null) return;

				Animator.Play(AnimationNameHash_In);
		}
		
		private void StartCloseAnimation()
		{
			// 閉じるのは開始タイミングでwebViewを消す
			if (webView != null)
			{
				// Hiding the web view here lets the panel's exit animation play without the page
				// still shown.
				webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
			}
			if (Animator == null) return;
			
			Animator.Play(AnimationNameHash_Out);
		}
		#endregion

		private bool IsPlayingAnim()
		{
			if (Animator == null) return false;

			if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				//停止していない
				return true;
			}

			return false;
		}

		private void OnApplicationPause(bool pauseStatus) {
			if (webView != null) {
				if (pauseStatus) {
					webView.Hide (false, UniWebViewTransitionEdge.None, 0.4f);
				} else {
					webView.Show (false, UniWebViewTransitionEdge.None, 0.4f);
				}
			}
		}

		private void OnGUI() {
		}
	}
}
