/*
 * Lets the player edit a comment in an InputField, with In and Out animations like the other
 * panels. ShowMenu opens the panel with the given text and plays a sound. GetInputMessage reads
 * the text back after passing it through two InputTextChecker filters.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Machikoro;

    public class EditCommentMenu : EngineBehaviour
    {
        public InputField InputField;

        public Animator Animator;
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        public string GetInputMessage()
        {
            // 入力を取得
            var userMessage = InputField.text;

            // テキストフィルター
            userMessage = InputTextChecker.ToLimitText(userMessage);
            // The second filter takes MaxPlayerComment, which is tighter than the field's own
            // limit set in ShowMenu.
            userMessage = InputTextChecker.ToLimitNumText(userMessage, MachikoroClient.GameConfig.MaxPlayerComment);

            // Writes the filtered text back, so the field shows the same text the caller receives.
            InputField.text = userMessage;

            return userMessage;
        }

        public void ShowMenu( string defaultComment)
        {
            gameObject.SetActive(true);

            // The field accepts up to ten times MaxPlayerComment (200 characters when the setting
            // is 20), so typing can run past the setting here; GetInputMessage applies the tighter
            // value.
            InputField.characterLimit = MachikoroClient.GameConfig.MaxPlayerComment * 10;

            InputField.text = defaultComment; // デフォルトはユーザメッセージ

            AudioManager.PlaySystemSound(1, 1f);
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        public void StartOpenAnimation()
        {
            if( Animator == null )
            {
                return;
            }

            Animator.Play( AnimationNameHash_In );
        }

        public void StartCloseAnimation()
        {
            if( Animator == null )
            {
                return;
            }

            Animator.Play( AnimationNameHash_Out );
        }

        public bool IsPlayingAnimation()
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
    }
}
