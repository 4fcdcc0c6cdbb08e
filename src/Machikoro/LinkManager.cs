/*
 * Keeps static state for an account link service on Android. Initialize wires the SDK to the
 * current activity, registers an activity listener, and starts LinkSystem either with the
 * credentials stored in MachikoroClient.ViewModel or with none. The On* methods are callbacks that
 * record the auth token, purchase readiness, errors and a restored token. Reset clears the auth
 * token and the purchase and error flags, and it runs on login and on error; it does not clear
 * RestoredLinkAuthToken.
 */
using UnityEngine;
using Machikoro;

namespace Machikoro {
	public static class LinkManager {

		public static bool IsInitialized { get; private set; }
		public static string LinkAuthToken { get; private set; }

		/// <summary>
		/// Reads ViewModel without a null check, so the client view model must exist before this is
		/// read.
		/// </summary>
		public static bool IsLinked
		{
			get { return MachikoroClient.ViewModel.HasLinkLinked; }
		}

		public static bool IsPurchaseInitialized { get; private set; }
		public static bool IsError { get; private set; }
		public static string RestoredLinkAuthToken { get; private set; }

		/// <summary>
		/// The setup runs only while IsInitialized is false. That flag is set only when
		/// LinkSystemObject.Instance() returns an object, so if it returns null, a later call
		/// repeats the whole setup.
		/// </summary>
		public static void Initialize() {
			if (!IsInitialized) {
				AndroidJavaObject linkAuthSDK = AndroidJavaUtil.LinkAuth();
				linkAuthSDK.CallStatic("initialize", AndroidJavaUtil.CurrentActivity());
				AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
				AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				currentActivity.Call("setListener", new AndroidActivityListener());
				LinkSystem.Log("Initialize START");
				// An empty token starts the system with no credentials. If ViewModel is null, this
				// also starts the system with no credentials.
				if (MachikoroClient.ViewModel == null || string.IsNullOrEmpty(MachikoroClient.ViewModel.LinkAccessToken)) {
					LinkSystem.Initialize(null, null, null, null, null);
				} else {
					string accessToken = MachikoroClient.ViewModel.LinkAccessToken;
					string hostName = MachikoroClient.ViewModel.HostLink;
					string publicKey = MachikoroClient.ViewModel.LinkBase64PublikcKey;
					LinkSystem.Initialize(accessToken, hostName, null, publicKey, false);
				}
				LinkSystemObject linkSystem = LinkSystemObject.Instance();
				if (linkSystem != null) {
					// Keeps the link system's game object alive across scene loads.
					Object.DontDestroyOnLoad(linkSystem.gameObject);
					IsInitialized = true;
				}
			}
		}

		public static void OnLogin() {
			Reset ();
		}

		public static void Reset() {
			LinkAuthToken = null;
			IsPurchaseInitialized = false;
			IsError = false;
		}

		public static void OnLinkAuthToken(string token) {
			LinkAuthToken = token;
		}

		public static void OnLinked() {
			// Marks the server-side player record as linked; ViewModel and ServerModel must both
			// be set.
			MachikoroClient.ViewModel.ServerModel.player.has_link_auth_id = true;
		}

		public static void OnPurchaseInitialized() {
			IsPurchaseInitialized = true;
		}

		public static void OnError() {
			// Reset runs first and IsError is set after it, so the error flag survives the reset.
			Reset ();
			IsError = true;
		}

		public static void OnRestored(string token) {
			RestoredLinkAuthToken = token;
		}

	}


}
