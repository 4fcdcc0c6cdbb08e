/*
 * Plays the miracle effect with in and out animations and sounds. ShowMenu activates the root and
 * plays the in state. HideMenu plays the out state and starts a coroutine that deactivates the
 * root once the out state has ended. isShowing keeps repeated calls from replaying either half.
 */
namespace UI
{
	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// 奇跡エフェクト.
	/// </summary>
	public class MiracleEffect : EngineBehaviour
	{
		/// <summary>アニメーション.</summary>
		public Animator MiracleAnimation;

		/// <summary>非表示にする際に使用するやつ.</summary>
		public GameObject RootObj;

		/// <summary>表示中.</summary>
		private bool isShowing = false;

		public bool IsShowing
		{
			get { return this.isShowing; }
		}

		/// <summary>表示.</summary>
		public void ShowMenu()
		{
			if (this.isShowing) { return; }

			// Stops a pending hide so it can't deactivate the root after the effect is shown
			// again; the string form matches how HideMenu starts it.
			this.StopCoroutine("HideRoutine");

			this.RootObj.SetActive(true);
			this.isShowing = true;

			this.MiracleAnimation.Play("BattleDiceMiracleIn");

			AudioManager.PlaySystemSound(510, 1.0f, false);
			AudioManager.PlayRandomlyVoice("Oneshotvoice_Neko_02a", "Oneshotvoice_Neko_02b", "Oneshotvoice_Neko_02c");
		}

		/// <summary>非表示.</summary>
		public void HideMenu()
		{
			if (!this.isShowing) { return; }

			this.isShowing = false;
			string stateName = "BattleDiceMiracleOut";
			this.MiracleAnimation.Play(stateName);

			AudioManager.PlaySystemSound(511, 1.0f, false);

			this.StartCoroutine("HideRoutine", stateName);
		}

		public IEnumerator HideRoutine(string animName)
		{
			// The first wait gives the animator time to enter the out state before polling starts.
			yield return new WaitForSeconds(0.1f);

			AnimatorStateInfo info = this.MiracleAnimation.GetCurrentAnimatorStateInfo(0);
			while (this.MiracleAnimation.GetCurrentAnimatorStateInfo(0).IsName(animName))
			{
				yield return new WaitForSeconds(0.1f);
			}

			this.RootObj.SetActive(false);
		}
	}
}
