/*
 * Switches a battle menu background between a normal and a ranking look by swapping override
 * sprites on two images. It also shows or hides its object and drives an optional animator. The
 * sprite is picked by using the BGType value as an index into both sprite arrays.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleMenuBG : EngineBehaviour
    {
        /// <summary>
        /// The values double as indexes into BGList and ColorOverList: Normal is 0 and Ranking is
        /// 1, so each array needs at least two sprites for SetupBGTypeRanking.
        /// </summary>
        private enum BGType
        {
            Normal,
            Ranking,
        }

        public Animator animator;

        public Image BGRoot;

        public Sprite[] BGList;

        public Image ColorOverRoot;

        public Sprite[] ColorOverList;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ResetBG()
        {
            if (BGRoot != null && BGList != null)
            {
                BGRoot.overrideSprite = BGList[(int)BGType.Normal];
            }

            if (ColorOverRoot != null && ColorOverList != null)
            {
                ColorOverRoot.overrideSprite = ColorOverList[(int)BGType.Normal];
            }
        }

        public void SetupBGTypeRanking()
        {
            if (BGRoot != null && BGList != null)
            {
                BGRoot.overrideSprite = BGList[(int)BGType.Ranking];
            }

            if (ColorOverRoot != null && ColorOverList != null)
            {
                ColorOverRoot.overrideSprite = ColorOverList[(int)BGType.Ranking];
            }
        }

        /// <summary>
        /// Does nothing when no animator is set or the state name is empty; otherwise it jumps
        /// straight to the named state.
        /// </summary>
        public void PlayAnimatoion(string name)
        {
            if (this.animator == null || name == string.Empty)
            {
                return;
            }

            animator.Play(name);
        }

        public bool IsPlaying()
        {
            if (this.animator == null)
            {
                return false;
            }

            // Reports playing while the normalized time on layer 0 is below 1. Looping states
            // count cycles in the integer part, so a loop reads as finished after its first pass.
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        }
    }
}
