/*
 * Shows a chat stamp balloon that plays an in animation and sound when opened, then plays its out
 * animation after three seconds.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class BattleChatBalloon : EngineBehaviour
	{
		// アニメーター
		public Animator Animator;

		// アニメーションの定義名
		static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		public int PositionIndex;
		public GameObject ChatStampPrefab;

		private ChatStampListButtonRoot chatStampButton;
		private float showTime = 3.0f;
		private float showTimer = 0;
		private bool isVisible;
		public bool IsVisible { get { return isVisible; } }

		private void Awake()
		{
			// The stamp is only for display, so its button is disabled.
			GameObject stampButtonObj = EngineBehaviour.InstantiatePrefab(ChatStampPrefab, this.gameObject, false);
			chatStampButton = stampButtonObj.GetComponent<ChatStampListButtonRoot>();
			chatStampButton.SetButtonEnabled(false);

			// Starts hidden until ShowMenu runs.
			this.gameObject.SetActive(false);
		}

		private void Update()
		{
			if (showTimer > 0.0f)
			{
				showTimer -= Engine.GameDeltaTime;
				if (showTimer <= 0.0f)
				{
					HideMenu();
				}
			}
		}

		public void SetStamp(int stampID)
		{
			ChatStampData data = ResourceManager.ChatStampDataBase.GetData(stampID);
			chatStampButton.SetDispData(data);
		}

		public void ShowMenu()
		{
			this.isVisible = true;
			this.gameObject.SetActive(true);

			Animator.Play(AnimationNameHash_In);
			// Calling ShowMenu again restarts the three-second timer.
			showTimer = showTime;
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f);
		}

		/// <summary>
		/// Only plays the out animation; the object itself stays active.
		/// </summary>
		public void HideMenu()
		{
			this.isVisible = false;
			Animator.Play(AnimationNameHash_Out);
		}
	}
}
