/*
 * Root view of the battle menu top screen. It handles show and hide, the ranking battle's enabled
 * or locked state, an in and out animation on TopAnimator, and four info balloons. Each member
 * null-checks its serialized reference, so missing references are skipped.
 */
using System.Collections.Generic;
using UnityEngine;


namespace UI
{
    /// <summary>
    /// 各遊び方ごとのメニューのルート
    /// </summary>
    public class BattleMenuTop : EngineBehaviour
    {
        public ButtonBase RankingButton;	// ランキングバトルの制限ボタン
        public GameObject RankingButtonLockRoot;	// ランキングバトルの制限ボタンがロック中に表示する部分

        /// <summary>
        /// Plays the MissionIn and MissionOut states; IsPlaying reads this animator's layer 0.
        /// </summary>
        public Animator TopAnimator;

        public BattleMenuQuestBalloon QuestBalloon;
        public BattleMenuQuestBalloon RankingBalloon;
        public BattleMenuQuestBalloon EventBalloon;
        public BattleMenuQuestBalloon FreeBattleBalloon;

        /// <summary>
        /// Full "Base Layer.&lt;state&gt;" path hashes passed to Animator.Play.
        /// </summary>
        private static readonly int AnimationNameHash_MissionIn = Animator.StringToHash("Base Layer.MissionIn");
        private static readonly int AnimationNameHash_MissionOut = Animator.StringToHash("Base Layer.MissionOut");

        /// <summary>
        /// このRootGoを表示
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// このRootGoを非表示する
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// ランキングバトル 挑戦回数制限 設定
        /// </summary>
        /// <param name="isEnable"></param>
        public void SetRankingBattleEnable(bool isEnable) {
            // The final value of interactable is isEnable, and the lock overlay is shown exactly
            // when the button is disabled.
            if (RankingButton != null) {
                RankingButton.interactable = !isEnable;
                RankingButton.interactable = isEnable;
            }
            if (RankingButtonLockRoot != null) {
                RankingButtonLockRoot.SetActive(!isEnable);
            }
        }

        /// <summary>
        /// メニューインアニメーション再生
        /// </summary>
        public void PlayAnimation_MissionIn()
        {
            PlayAnimation(AnimationNameHash_MissionIn);
        }

        /// <summary>
        /// メニューアウトアニメーション再生
        /// </summary>
        public void PlayAnimation_MissionOut()
        {
            PlayAnimation(AnimationNameHash_MissionOut);
        }

        public void PlayAnimation(int animationNameHash)
        {
            // A hash of 0 is treated as no animation, so nothing plays.
            if (TopAnimator == null || animationNameHash == 0)
            {
                return;
            }
            TopAnimator.Play(animationNameHash);
        }

        public bool IsPlaying()
        {
            if (TopAnimator == null) {
                return false;
            }
            // Returns false once layer 0's current state reaches normalizedTime 1, meaning one
            // full play-through.
            var current = TopAnimator.GetCurrentAnimatorStateInfo(0);
            return current.normalizedTime < 1.0f;
        }

        /// <summary>
        /// 全てのバルーンを非表示にします
        /// </summary>
        public void ResetBalloon()
        {
            // Each balloon is hidden independently; missing references are skipped.
            if (QuestBalloon != null)
            {
                QuestBalloon.SetActive(false);
            }
            if (RankingBalloon != null)
            {
                RankingBalloon.SetActive(false);
            }
            if (EventBalloon != null)
            {
                EventBalloon.SetActive(false);
            }
            if (FreeBattleBalloon != null)
            {
                FreeBattleBalloon.SetActive(false);
            }
        }

        public void SetQuestBalloon(List<string> textList)
        {
            // Fills the text, then shows the balloon. Other balloons are not hidden, so call
            // ResetBalloon first to show only this one.
            if (QuestBalloon != null)
            {
                QuestBalloon.SetInfo(textList);
                QuestBalloon.SetActive(true);
            }
        }

        public void SetRankingBalloon(List<string> textList)
        {
            if (RankingBalloon != null)
            {
                RankingBalloon.SetInfo(textList);
                RankingBalloon.SetActive(true);
            }
        }

        public void SetEventBalloon(List<string> textList)
        {
            if (EventBalloon != null)
            {
                EventBalloon.SetInfo(textList);
                EventBalloon.SetActive(true);
            }
        }

        public void SetFreeBattleBalloon(List<string> textList)
        {
            if (FreeBattleBalloon != null)
            {
                FreeBattleBalloon.SetInfo(textList);
                FreeBattleBalloon.SetActive(true);
            }
        }
    }
}
