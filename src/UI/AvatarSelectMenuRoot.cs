/*
 * Fixed avatar picker with one AvatarButtonRoot per slot. SetAvatarInfo fills the slots in order.
 * SetSelectAvatar highlights one slot and switches the footer into decide mode, with the decide
 * button and text on and the select prompt off. ResetSelectAvatar returns every slot to Normal and
 * brings the select prompt back. The In and Out animations, together with IsPlayingAnimation, let
 * a caller wait for an open or close to finish.
 */
using UnityEngine;

namespace UI
{
    public class AvatarSelectMenuRoot : EngineBehaviour
    {
        public AvatarButtonRoot[] AvatarRootList;
        public Animator Animator;
        public GameObject DecideButtonRoot;
        public GameObject SelectTextRoot;
        public GameObject DecideTextRoot;
        //実行アニメーションで使う、Animator.Playのハッシュ。
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        /// <summary>
        /// Full-path hashes for the menu's open and close states, computed once for Animator.Play.
        /// </summary>
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");



        /// <summary>
        /// 表示
        /// </summary>
        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HideMenu()
        {
            gameObject.SetActive(false);
        }


        /// <summary>
        /// アニメ開始
        /// </summary>
        public void StartOpenAnimation()
        {
            if (null == Animator)
            {
                return;
            }

            Animator.Play(AnimationNameHash_In);
        }

        /// <summary>
        /// アニメ終了
        /// </summary>
        public void StartCloseAnimation()
        {
            if (null == Animator)
            {
                return;
            }

            Animator.Play(AnimationNameHash_Out);
        }

        /// <summary>
        /// アニメ確認
        /// </summary>
        /// <returns></returns>
        public bool IsPlayingAnimation()
        {
            if (null == Animator)
            {
                return false;
            }

            // !フレーム終わっているかどうかを見る!
            if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                // A normalizedTime below 1 means layer 0's current state has not finished its
                // first pass. A looping state keeps counting past 1, so this turns false after one
                // cycle.
                return true;
            }
            return false;
        }

        /// <summary>
        /// アバター壱覧の情報をセットする
        /// </summary>
        /// <param name="avatarList"></param>
        public void SetAvatarInfo(System.Collections.Generic.List<UiScene.LocalAvatarData> avatarList)
        {
            if(null == avatarList || null == AvatarRootList)
            {
                return;
            }

            for(int i = 0; i < AvatarRootList.Length; i++)
            {
                // Slot i takes avatarList[i], so the list needs at least as many entries as
                // AvatarRootList. Any extra entries are ignored.
                AvatarRootList[i].SetInfo(i, avatarList[i].avatarImageId);
            }

        }

        /// <summary>
        /// アバター選択状態のリセット
        /// </summary>
        public void ResetSelectAvatar()
        {
            if (null == AvatarRootList)
			{
                return;
			}
			for (int i = 0; i < AvatarRootList.Length; i++)
            {                
                // Normal is the neutral look. It is distinct from NOSelect, which the slots that
                // were not picked play during selection.
                AvatarRootList[i].ResetSelect();
            }
            bool isDecideMode = false;
            // Without decide mode, only the select prompt is visible.
            SetSelectMode(isDecideMode);
        }

        /// <summary>
        /// アバター選択状態のセット
        /// 選択したボタン以外をOFFに
        /// </summary>
        /// <param name="selectIndex"></param>
        public void SetSelectAvatar(int selectIndex)
        {
            if (null == AvatarRootList)
			{
                return;
			}
			for (int i = 0; i < AvatarRootList.Length; i++)
            {                
                // The slot at selectIndex plays Select and all others play NOSelect. An index
                // outside the array leaves every slot on NOSelect but still switches to decide
                // mode.
                AvatarRootList[i].SetSelect(selectIndex == i);
            }
            bool isDecideMode = true;
            SetSelectMode(isDecideMode);
        }
        /// <summary>
        /// DecideButtonRoot and DecideTextRoot follow the flag and SelectTextRoot takes the
        /// opposite, so the prompt and the decide controls are never shown together. Unassigned
        /// objects are skipped.
        /// </summary>
        private void SetSelectMode(bool isDecideMode)
        {
            if(null != DecideButtonRoot)
            {
                DecideButtonRoot.SetActive(isDecideMode);
            }
            if(null != DecideTextRoot)
            {
                DecideTextRoot.SetActive(isDecideMode);
            }
            if (null != SelectTextRoot)
            {
                SelectTextRoot.SetActive(!isDecideMode);
            }
        }
    }
}
