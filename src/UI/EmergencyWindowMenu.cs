using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// 緊急メッセージ。Shows a notice for a given time, then closes itself; HideMenu with isForce
	/// closes it at once, skipping the out animation.
	/// </summary>
	public class EmergencyWindowMenu : EngineBehaviour
	{
		public Text MessageText;
		public Animator Animator;

		static readonly int AnimationNameHash_In	= Animator.StringToHash("Base Layer.In");
		static readonly int AnimationNameHash_Out	= Animator.StringToHash("Base Layer.Out");

		/// <summary>
		/// Seconds the notice stays on screen.
		/// </summary>
		float viewTime;

		public void SetText(string text)
		{
			if (MessageText != null)
			{
				MessageText.text = text;
			}
		}

		public void ShowMenu(float viewTime)
		{
			this.viewTime = viewTime;
			gameObject.SetActive(true);
			if (Animator != null)
			{
				Animator.Play(AnimationNameHash_In);
			}
		}

		public void HideMenu(bool isForce)
		{
			viewTime = 0.0f;
			if (!isForce && Animator != null && gameObject.activeSelf)
			{
				Animator.Play(AnimationNameHash_Out);
			}
			gameObject.SetActive(false);
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		void Update()
		{
			if (viewTime <= 0.0f)
			{
				return;
			}
			viewTime -= Time.deltaTime;
			if (viewTime <= 0.0f)
			{
				HideMenu(false);
			}
		}
	}
}
