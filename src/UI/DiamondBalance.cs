/*
 * Shows the bought and free diamond counts in two Text fields and plays the panel's In and Out
 * animations by hashed Base Layer state names. ShowMenu and HideMenu only switch the object on or
 * off. When no Animator is assigned, the animation calls do nothing and IsPlayingAnim reports
 * false.
 */
using Machikoro;

namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class DiamondBalance : EngineBehaviour
    {
	    public Text BuyDiamondCount;
        public Text FreeDiamondCount;

	    public Animator Animator;

        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        public void ShowMenu()
        {
            gameObject.SetActive( true );
        }

        public void HideMenu()
        {
            gameObject.SetActive( false );
        }

        public void StartOpenAnimation()
        {
            if (Animator == null)
            {
                return;
            }

            Animator.Play(AnimationNameHash_In);
        }

        public void StartCloseAnimation()
        {
            if( Animator == null )
            {
                return;
            }

            Animator.Play( AnimationNameHash_Out );
        }

        /// <summary>
        /// normalizedTime counts completed passes of the current base-layer state, so a value below
        /// 1.0 means the state has not yet played through once.
        /// </summary>
        public bool IsPlayingAnim()
        {
            if( Animator == null )
            {
                return false;
            }

            if( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes each count only to a Text that is assigned; a missing one is skipped without
        /// affecting the other.
        /// </summary>
        public void SetDiamondCount( int buyCount, int freeCount )
        {
            if (BuyDiamondCount != null)
            {
                BuyDiamondCount.text = buyCount.ToString();    
            }
            
            if( FreeDiamondCount != null )
            {
                FreeDiamondCount.text = freeCount.ToString();
            }
        }
        
    }
}
