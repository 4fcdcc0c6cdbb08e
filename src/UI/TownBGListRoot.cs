/*
 * Opens and closes the town background list panel with animations and marks a given background as
 * selected. ShowList and HideList are guarded by isShowing, so repeated calls do nothing. ShowList
 * plays the show animation, finds the TownBGList on first use, refreshes it, and selects the
 * requested map type.
 */
using UnityEngine;

namespace UI
{
	public class TownBGListRoot : EngineInitializeBehaviour
	{
		static readonly int AnimationNameHash_BGListShow = Animator.StringToHash ("Base Layer.BGListShow");
		static readonly int AnimationNameHash_BGListHide = Animator.StringToHash ("Base Layer.BGListHide");

		TownBGList bgList;
		Animator animator;
		bool isShowing;
		public bool IsShowing { get { return isShowing; } }

		void Start()
		{
			animator = GetComponent<Animator>();
		}

		/// <summary>
		/// 背景を設定
		/// </summary>
		/// <param name="mapType">Map type.</param>
		public bool SetSelectedBG(int mapType)
		{
			// Returns false only when no active TownBGButton exists. Otherwise the group's
			// selection is cleared and the first button with the map type is selected.
			TownBGButton[] mapButtons = GetComponentsInChildren<TownBGButton>();
			if(mapButtons.Length <= 0) {
				return(false);
			}

			for(int i = 0; i < mapButtons.Length; i++) {
				if(mapButtons[i].MapType != mapType) {
					continue;
				}
				ButtonBase bgButton = mapButtons[i].GetComponent<ButtonBase>();
				bgButton.GetSelectButtonGroup().UpdateSelected(null, false);
				bgButton.SetSelected(true, false, false);
				break;
			}

			// bgList is assigned in ShowList, so this needs ShowList to have run first; MapType is
			// set even when no button matched.
			bgList.MapType = mapType;

			return(true);
		}

		public void ShowList(int mapType)
		{
			if (isShowing) {
				return;
			}
			this.isShowing = true;
			if(animator != null) {
				animator.Play(AnimationNameHash_BGListShow);

				if (bgList == null) {
					bgList = GetComponentInChildren <TownBGList> ();
				}
				bgList.SetMapType ();
				bgList.gameObject.SetActive(true);

				SetSelectedBG (mapType);
			}

		}

		public void HideList()
		{
			if (!isShowing) {
				return;
			}
			this.isShowing = false;
			if(animator != null) {
				animator.Play(AnimationNameHash_BGListHide);
			}
		}
	}
}
