/*
 * Shows or hides an assist button; when it is shown, isEnable sets the disabled overlay and the
 * button's interactable state.
 */
using Machikoro;
using UnityEngine;

namespace UI
{
	public class FriendGoodButton : EngineBehaviour
	{
		[SerializeField]
		private GameObject disableObject;   // 押せない時表示オブジェクト
		[SerializeField]
		private ButtonBase button;			// ボタン

		// ボタンのアクティブ
		public void SetButtonInfo(bool isActive, bool isEnable = true)
		{
			gameObject.SetActive(isActive);

			if (!isActive)
			{
				return;
			}

			// When disableObject is unassigned, the button's interactable state is left as it was.
			if (disableObject != null)
			{
				disableObject.SetActive(!isEnable);
                button.interactable = !isEnable;
                button.interactable = isEnable;
			}
		}
    }
}
