/*
 * Scroll list that holds exactly one content object, the active profile tab panel, which
 * UpdateList swaps in and ChangeWindowSize resizes.
 */
using UnityEngine;

namespace UI
{
	public class PlayerProfileList : BasicList
	{
		private GameObject ProfileTop;

		public void ChangeWindowSize(float height)
		{
			objectRect.sizeDelta = new Vector2(0, height);
			ResetList(1);
		}

		protected override void Awake()
		{
			base.Awake();
			// One slot, matching the ResetList(1) calls in this class.
			objectList = new GameObject[1];
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Null input leaves the current content in place. Otherwise the panel becomes the only
		/// entry, its RectTransform becomes the list's object rect, and the inherited reposition
		/// flag is raised.
		/// </summary>
		public void UpdateList(GameObject topMenu)
		{
			if (topMenu == null) return;

			ProfileTop = topMenu;
			objectList[0] = ProfileTop;

			SetObjectRect(topMenu.GetComponent<RectTransform>());
			ResetList(1);
			reposition = true;
		}

		public void SetScrollVisible(bool visible)
		{
			if (scrollBarComponent != null)
			{
				scrollBarComponent.gameObject.SetActive(visible);
			}
		}
	}
}
