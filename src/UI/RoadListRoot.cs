/*
 * Shows and hides the road list with animator states and selects a road button by type. A
 * selection requested before any road button exists is kept in reqRoadId and retried every Update
 * until buttons are found. isShowing keeps ShowList and HideList from replaying their animation
 * when either is called twice in a row.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class RoadListRoot : EngineInitializeBehaviour {
		public RoadList roadList;
		public Animator animator;
		
		private static readonly int	AnimationNameHash_RoadListShow	= Animator.StringToHash( "Base Layer.RoadListShow" );
		private static readonly int	AnimationNameHash_RoadListHide	= Animator.StringToHash( "Base Layer.RoadListHide" );

		private bool				isShowing		= false;
		/// <summary>
		/// Pending selection; Type_None means no request is waiting.
		/// </summary>
		private ERoadType			reqRoadId   	= ERoadType.Type_None;
		public bool IsShowing{
			get {
				return isShowing;
			}
		}
		
        protected override void Update()
        {
            base.Update();
            // SetSelectedRoad returns true once buttons exist, even when none matched, so the
            // request is dropped after one attempt with buttons present.
            if ( reqRoadId != ERoadType.Type_None && SetSelectedRoad(reqRoadId ) )
            {
                reqRoadId = ERoadType.Type_None;
            }
        }
		
        //! 道の選択状態を解除
		public void ResetSelectRoad(bool isOnlyReqId = false )
		{

            // With isOnlyReqId true, only the pending request is dropped; otherwise every found
            // button is deselected along with its group.
            if (!isOnlyReqId)
            {
                var buttons = GetComponentsInChildren<RoadListButton>();
                for (int i = 0; i < buttons.Length; ++i)
                {
                    ButtonBase button = buttons[i].GetComponent<ButtonBase>();
                    button.GetSelectButtonGroup().UpdateSelected(null );
                    button.SetSelected(false, false, false);
                }
            }
            reqRoadId = ERoadType.Type_None;
		}
		
	    //! 道を指定して選択状態にする
        public bool SetSelectedRoad( ERoadType roadID)
        {
            // GetComponentsInChildren without includeInactive returns only active buttons, so
            // buttons under inactive objects are neither counted nor selected.
            var buttons = GetComponentsInChildren<RoadListButton>();
            if (buttons.Length <= 0)
            {
                reqRoadId = roadID;
                return false;
            }
            for (int i = 0; i < buttons.Length; ++i)
            {
                                
                // Rows with a negative index carry no road and are never selected.
                if (buttons[i].RoadIndex < 0)
                {
                    continue;
                }
                
                if ( buttons[i].RoadType != roadID)
                {
                    continue;
                }
                ButtonBase button = buttons[i].GetComponent<ButtonBase>();
                // The group selection is cleared first; then only the first button of the
                // requested type is selected.
                button.GetSelectButtonGroup().UpdateSelected(null );
                button.SetSelected(true, false, false);
                break;
            }
            return true;
        }
		
		public void ShowList ( int mapType ) {
			if ( isShowing ) {
				return;
			}
			
			isShowing = true;
			// The map type and list activation are applied only when an Animator is assigned;
			// without one, only isShowing changes.
			if ( animator != null ) {
				animator.Play( AnimationNameHash_RoadListShow );
                roadList.SetMapType( mapType );
				roadList.gameObject.SetActive( true );
			}
		}
		
		public void HideList () {
			if(!isShowing) {
				return;
			}
			
			isShowing = false;
			if ( animator != null ) {
				// Only the hide state is played; the list object itself is not deactivated here.
				animator.Play( AnimationNameHash_RoadListHide );
			}
		}
	}
}
