/*
 * Controls the mission menu screen: showing and hiding it, its animations, the tab buttons and the
 * per-tab badges, and forwarding refresh calls to the MissionList. ShowMenu activates the object,
 * reloads the list and plays In. StartHide plays Out, but the object stays active until HideMenu.
 * StartOpenInfo and StartCloseInfo play the ToMission and FromMission states, and IsPlayingAnim
 * tells when the current state has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class MissionMenuRoot : EngineBehaviour
    {
        public MissionList missionList;

        public Animator animator;

        public ButtonTagControl MissionTypeControl;

        public HomeButtonBadge[] Badge;

        /// <summary>
        /// Starts as Close, the first enum value.
        /// </summary>
        private State currentState;

        /// <summary>
        /// Forwards to the list's AllowInput flag; has no effect when no list is assigned.
        /// </summary>
        public void SetEnableInput( bool enable )
        {
            if( missionList != null )
            {
                missionList.AllowInput = enable;
            }
        }

        private static readonly int AnimationNameHash_In = Animator.StringToHash( "Base Layer.In" );
        private static readonly int AnimationNameHash_Out = Animator.StringToHash( "Base Layer.Out" );
        private static readonly int AnimationNameHash_ToMission = Animator.StringToHash( "Base Layer.ToMission" );
        private static readonly int AnimationNameHash_FromMission = Animator.StringToHash( "Base Layer.FromMission" );

        public void ShowMenu()
        {
            gameObject.SetActive( true );

            missionList.Reset();

            if( animator != null )
            {
                animator.Play( AnimationNameHash_In );
                // Opened is set only when an animator is assigned, so without one IsOpened stays
                // false after ShowMenu.
                currentState = State.Opened;
            }
        }

        public void HideMenu()
        {
            gameObject.SetActive( false );
            
            currentState = State.Close;
        }

        public bool IsOpened()
        {
            return currentState == State.Opened;
        }

        public void UpdateList()
        {
            missionList.Reset();
        }

        public void UpdateBadge(UiScene.MissionTabType type, int count)
        {
            if ( Badge == null )
            {
                return;
            }

            // Badge is indexed by the tab type's integer value, so it needs one entry for each tab
            // value up to the highest one used.
            Badge[(int)type].SetCount( count );
        }

        public void StartHide()
        {
            if( animator != null )
            {
                animator.Play( AnimationNameHash_Out );
            }
        }

        public void StartOpenInfo()
        {
            if( animator != null )
            {
                animator.Play( AnimationNameHash_ToMission );
            }
        }

        public void StartCloseInfo()
        {
            if( animator != null )
            {
                animator.Play( AnimationNameHash_FromMission );
            }
        }

        public bool IsPlayingAnim()
        {
            if( animator == null )
            {
                return false;
            }

            // An inactive object's animator does not advance, so this returns false there rather
            // than reporting an unfinished state.
            if( !gameObject.activeSelf )
            {
                return false;
            }

            if( animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
            {
                return true;
            }

            return false;
        }

        public void UpdateTime()
        {
            missionList.UpdateTime();
        }

        public void SetCurrentTag(int index)
        {
            if( MissionTypeControl != null )
            {
                MissionTypeControl.SetCurrentTag( index );
            }
        }

        public int GetCurrentTag()
        {
            if( MissionTypeControl != null )
            {
                return MissionTypeControl.GetCurrenTagId();
            }

            // -1 means no tag control is assigned.
            return -1;
        }

        private enum State
        {
            Close,
            Opened
        }
    }
}
