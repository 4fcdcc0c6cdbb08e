/*
 * Shows a confirmation panel holding one replay button for the replay queued for deletion. Init
 * creates that button once from the prefab, and SetReplay fills it from the client's pending
 * delete data. ShowMenu and HideMenu play the in and out animations. A coroutine deactivates the
 * panel when the out animation finishes, unless ShowMenu stops it first.
 */
namespace UI
{
	using System.Collections;
	using System.Collections.Generic;
	using UI;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// リプレイ削除確認.
	/// </summary>
	public class ReplayDelete : EngineBehaviour
	{
		/// <summary>リプレイボタンのプレハブ.</summary>
		public GameObject ReplayPrefab;

		/// <summary>リプレイボタンのルート.</summary>
		public GameObject ReplayRoot;

		/// <summary>リプレイボタン.</summary>
		private ReplayListButton ReplayInfo;

		public Animator Animation;

		public bool IsShowing { get; private set; }

		private Coroutine hideCoroutine;

		private static readonly int AnimationNameHash_In
			= UnityEngine.Animator.StringToHash ("Base Layer.In");

		private static readonly int AnimationNameHash_Out
			= UnityEngine.Animator.StringToHash ("Base Layer.Out");

		private void Awake()
		{
			this.Init ();
		}

		public void SetReplay()
		{
			// Creates the button here if Awake has not done so yet.
			this.Init();

			UiScene.Replay data =
				new UiScene.Replay (Machikoro.MachikoroClient.ViewModel.NextDeleteData);

			// 1個だけだから必ず先頭にいる
			this.ReplayInfo.SetButtonData (
				0,
				data,
				true,
				true
			);

			// The favorite mark is set in a separate call after the button data.
			this.ReplayInfo.UpdateFavorite (data.isFavorite);
		}

		public void ShowMenu()
		{
			if (this.IsShowing) {
				return;
			}

			this.IsShowing = true;
			if (this.hideCoroutine != null) {
				this.StopCoroutine (this.hideCoroutine);
				this.hideCoroutine = null;
			}
			this.gameObject.SetActive (true);
			this.Animation.Play (AnimationNameHash_In);
		}

		public void HideMenu()
		{
			if (!this.IsShowing) {
				return;
			}

			this.IsShowing = false;
			this.Animation.Play (AnimationNameHash_Out);
			// IsShowing is already false while Out plays, so ShowMenu can run again before the
			// hide finishes; ShowMenu then stops the pending coroutine.
			this.hideCoroutine = this.StartCoroutine (HideCoroutine());
		}

		private void Init()
		{
			if (ReplayInfo == null)
			{
				GameObject rep = EngineBehaviour.InstantiatePrefab(ReplayPrefab, ReplayRoot, false);
				ReplayInfo = rep.GetComponentInChildren<ReplayListButton>(true);
			}
		}

		private IEnumerator HideCoroutine() {
			// Waits one frame so the animator reports the out state, then waits until its
			// normalized time reaches 1 before deactivating.
			yield return null;

			while (this.Animation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
				yield return null;
			}

			this.gameObject.SetActive (false);
		}
	}
}
