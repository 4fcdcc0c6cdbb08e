/*
 * A form for creating a team board with a name field and a comment field. ShowMenu activates and
 * clears the form, sets character limits from game config and plays a sound. Update then enables
 * the decide button only while both fields are non-empty, and writes to the button only when that
 * result changes. GetCreateParam copies the field text into the caller's view model. The animation
 * helpers play the In and Out states and report whether layer 0 has not yet reached the end of its
 * clip.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;


namespace UI
{
	public class TeamBoardCreateMenuRoot : EngineBehaviour
	{
		[SerializeField]
		private InputField InputBoardName = null;
        [SerializeField]
        private InputField InputBoardComment = null;

        [SerializeField]
        private ButtonBase buttonDecide = null;

        [SerializeField]
        private Animator animator = null;
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        public bool isButtonEnabled { get; private set; }


        private void Initialize()
        {
            // The flag and the button are reset together so that Update's change check matches the
            // freshly cleared fields.
            isButtonEnabled = false;

            InputBoardName.text = string.Empty;
            InputBoardComment.text = string.Empty;
            SetDecideButtonActive(isButtonEnabled);
            // The limits are reapplied each time the menu is shown, so a change in config takes
            // effect on the next open.
            InputBoardName.characterLimit = MachikoroClient.GameConfig.TeamNameLengthMax;
            InputBoardComment.characterLimit = MachikoroClient.GameConfig.TeamCommentLengthMax;
        }

        private void Update()
        {
            if (InputBoardName != null && InputBoardComment != null)
            {
                // Example: name "A" with an empty comment gives false, and two filled fields give
                // true. A field holding only spaces counts as filled.
                bool decideEnable = !string.IsNullOrEmpty(InputBoardName.text) &&
                                    !string.IsNullOrEmpty(InputBoardComment.text);
                if (decideEnable != isButtonEnabled)
                {
                    isButtonEnabled = decideEnable;
                    SetDecideButtonActive(isButtonEnabled);
                }
            }
        }

        public void ShowMenu()
		{
			gameObject.SetActive(true);

            Initialize();

            // 画面表示のSE
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
		}

		public void HideMenu(bool soundOff = false)
		{
			gameObject.SetActive(false);

			// 画面非表示のSE
			if (!soundOff)
			{
				// Passing soundOff true hides the menu without the close sound.
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
			}
		}

        public void StartAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_In);
            }
        }

        public void CloseAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Out);
            }
        }

        public bool IsPlayingAnimation()
        {
            if (animator != null)
            {
                float time = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                // Example: a normalizedTime of 0.4 returns true and 1.0 returns false.
                return time < 1f;
            }
            return false;
        }

        private void SetDecideButtonActive(bool enable)
        {
            // The opposite value is written first, so the property always receives a changed value
            // before it is set to the requested one.
            buttonDecide.interactable = !enable;
            buttonDecide.interactable = enable;
        }

        public void GetCreateParam( UiScene.TeamBoardCreateMenuViewModel viewModel )
        {
            viewModel.boardName = InputBoardName.text;
            viewModel.boardComment = InputBoardComment.text;
        }

        public void OnEndEdit( string text )
        {
            switch( text )
            {
            case "name": break;
            case "comment": break;
            }
        }
    }
}
