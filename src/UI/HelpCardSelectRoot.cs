/*
 * Help window that sets a title and an info text, opens or closes by toggling its GameObject, and
 * plays In or Out window animations by state hash. Hide closes at once, so the caller must start
 * any Out animation first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HelpCardSelectRoot : EngineBehaviour
        {
            // animation identity.
            private readonly static int[] AnimNameHash = new int[]{
                Animator.StringToHash ("Base Layer.In"),
                Animator.StringToHash ("Base Layer.Out"),
            };

            // ウィンドウアニメーションの名前
            public enum WindowAnimName
            {
                In,
                Out,
                /// <summary>
                /// Counts the entries and is not itself a playable value.
                /// </summary>
                MAX,
            }

            public Text TitleText;
            public Text InfoText;

            public Animator WindowAnim;

            public void SetWindowAnim(WindowAnimName NameNum)
            {
                // Only In and Out are valid here; MAX would index past the end of AnimNameHash.
                WindowAnim.Play(AnimNameHash[(int)NameNum]);
            }

            public bool IsPlayingAnim()
            {
                if (WindowAnim == null)
                {
                    return false;
                }
                // True while the current layer-0 state has not reached its end (normalizedTime
                // below 1); false when no Animator is assigned.
                return (WindowAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            }

            public bool IsOpened
            {
                get { return gameObject.activeSelf; }
            }

            public bool IsClosed
            {
                get { return !gameObject.activeSelf; }
            }

            /// <summary>
            /// テキストを設定しウィンドウを開く処理
            /// </summary>
            public void Show( string title, string info )
            {
                gameObject.SetActive(true);

                // Either Text may be unassigned; the other one is still set.
                if (TitleText != null)
                {
                    TitleText.text = title;
                }

                if (InfoText != null)
                {
                    InfoText.text = info;
                }
            }

            /// <summary>
            /// ウィンドウを非表示にする
            /// 注：即位閉じるので、アニメーションを挟む場合は、SetWindowAnim(WindowAnimName.Out) を行っておくこと。
            /// </summary>
            public void Hide()
            {
                gameObject.SetActive(false);
            }
        }
}
