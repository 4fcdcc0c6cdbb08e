/*
 * Shows a combo count and its rate, plays the combo animation with a start sound, plays an out
 * sound once near the animation's end, and deactivates itself after the animator leaves that
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
	public class BattleCombo : EngineBehaviour
	{
		public Animator ComboAnimator;

		// コンボ
		public Text ComboText;
		public ImageFontValueRoot SingleDigitCombo;
		public ImageFontValueRoot DoubleDigitCombo;

		// アニメーションの定義名
		static readonly int AnimationNameHash_BattleCombo = Animator.StringToHash("Base Layer.BattleCombo");

		private bool isShowing;
		private bool playedSound;

		public void SetCombo(int comboCount, Fixed comboRate)
		{
			// Counts below 10 use the single-digit display and the rest use the double-digit one;
			// e.g. 12 uses DoubleDigitCombo.
			if (comboCount < 10)
			{
				SingleDigitCombo.SetValue(comboCount);
				SingleDigitCombo.gameObject.SetActive(true);
				DoubleDigitCombo.gameObject.SetActive(false);
			}
			else
			{
				DoubleDigitCombo.SetValue(comboCount);
				SingleDigitCombo.gameObject.SetActive(false);
				DoubleDigitCombo.gameObject.SetActive(true);
			}

			ComboText.text = ResourceManager.BattleTextTable.GetFormatText("ComboRate", comboRate.Percent);
		}

		public void ShowMenu()
		{
			// A call while already showing is ignored, so the animation does not restart.
			if (isShowing)
			{
				return;
			}

			gameObject.SetActive(true);

			playedSound = false;
			isShowing = true;
			ComboAnimator.Play(AnimationNameHash_BattleCombo);
			// Stopping by name before starting keeps only one hide coroutine; StopCoroutine with a
			// string stops coroutines started with that same string.
			StopCoroutine("HideRoutine");
			StartCoroutine("HideRoutine", AnimationNameHash_BattleCombo);

			// SE再生
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
		}

		private void Update()
		{
			if (isShowing && !playedSound)
			{
				float playTimeOut = 0.85f; // フェードは15%くらいから始まるので

				if (ComboAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= playTimeOut)
				{
					PlayOutSound();
				}
			}
		}

		public void PlayOutSound()
		{
			playedSound = true;
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1.0f);
		}

		/// <summary>
		/// Waits 0.1 s first so the animator can enter the combo state, then checks every 0.1 s
		/// until the current state is no longer that one.
		/// </summary>
		public IEnumerator HideRoutine(int animNameHash)
		{
			yield return new WaitForSeconds(0.1f);
			while (ComboAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == animNameHash)
			{
				yield return new WaitForSeconds(0.1f);
			}

			isShowing = false;
			this.gameObject.SetActive(false);
		}
	}
}
