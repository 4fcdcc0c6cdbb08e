/*
 * One avatar slot in the selection menu. SetInfo records the slot's index and shows the avatar's
 * standing image with its normal expression. The other methods drive an Animator through three
 * states, Normal, Select and NOSelect, which are addressed by full-path hash. IsSelected reads the
 * selection back from the Animator's current state, because the slot keeps no selection flag of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
namespace UI
{
    public class AvatarButtonRoot : EngineBehaviour
    {
        /// <summary>
        /// 自身のセット番号
        /// </summary>
        public int ButtonIndex { get; private set; }
        public Animator Animator;
        /// <summary>
        /// Hashes are built from full paths ("Base Layer.X") and computed once. IsSelected compares
        /// them against fullPathHash, so they must stay full paths rather than short state names.
        /// </summary>
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");
        private static readonly int AnimationNameHash_Select = Animator.StringToHash("Base Layer.Select");
        private static readonly int AnimationNameHash_NOSelect = Animator.StringToHash("Base Layer.NOSelect");
        public Image Image;
        /// <summary>
        /// 情報セット
        /// 初回扱う物
        /// </summary>
        /// <param name="index"></param>
        /// <param name="imageId"></param>
        public void SetInfo(int index, int imageId)
        {
            ButtonIndex = index;
            if(null != Image)
            {
                // The image is found by imageId with the normal face type. Slots without an Image
                // still record their index.
                Image.overrideSprite = ResourceManager.GetAvatarStandImage(imageId, TalkFaceType.normal);
            }
        }

        /// <summary>
        /// 状態系
        /// </summary>
        public void ResetSelect()
        {
            if (null == Animator)
            {
                return;
            }
            Animator.Play(AnimationNameHash_Normal);
        }

        /// <summary>
        /// 選択切り替え
        /// </summary>
        /// <param name="isSelect"></param>
        public void SetSelect(bool isSelect)
        {
            if (null == Animator)
            {
                return;
            }
            if(isSelect)
            {
                Animator.Play(AnimationNameHash_Select);
            }
            else
            {
                Animator.Play(AnimationNameHash_NOSelect);
            }
        }

        public bool IsSelected()
        {
            if(null == Animator)
            {
                return false;
            }
            // Selection is read from layer 0's current state. A missing Animator, or any state
            // other than Select, gives false.
            return Animator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_Select;
        }
    }
}
