/*
 * Shows or hides a focus marker for a selected slot, enabling the left arrows only when a slot
 * lies before diceIndex and the right arrows only when one follows it below MaxIndex. The skip
 * arrows are optional and are handled only when SkipArrowRoot is set.
 */
using UnityEngine;

namespace UI
{
	public class DeckEditFocus : EngineBehaviour
	{
		public GameObject ArrowLeft;
		public GameObject ArrowRight;
		public GameObject SkipArrowRoot;
		public GameObject SkipArrowLeft;
		public GameObject SkipArrowRight;
		public int MaxIndex;

		public void ShowFocus( int diceIndex )
		{
			this.gameObject.SetActive( true );
			if( SkipArrowRoot != null ){
				SkipArrowRoot.SetActive(true);
				SkipArrowLeft.SetActive(diceIndex > 0);
				// With MaxIndex 5, index 4 is last: 4 < 4 is false, so the right arrows hide;
				// index 0 hides the left ones.
				SkipArrowRight.SetActive(diceIndex < MaxIndex - 1);
			}
			ArrowLeft.SetActive(diceIndex > 0);
			ArrowRight.SetActive(diceIndex < MaxIndex - 1);
		}

		public void HideFocus()
		{
			this.gameObject.SetActive( false );
			if( SkipArrowRoot != null ){
				SkipArrowRoot.SetActive(false);
				SkipArrowLeft.SetActive(false);
				SkipArrowRight.SetActive(false);
			}
		}
	}
}
