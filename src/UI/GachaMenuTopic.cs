/*
 * Shows the topic panel of the gacha menu: an optional time-limit label and an image that cycles
 * through the material's topic images. SetData stores the material, fills the limit text from the
 * product's end time and calls StartTopic, which shows the first image and picks a state. Update
 * then runs a small state machine. Each image stays for ViewSecond of game time, then Out plays,
 * the next image is swapped in while hidden, and In plays before the timer restarts. A list with
 * one image stays in ViewOnly and never animates.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{

    /// <summary>
    /// 開始直後のイベントまわり表示
    /// </summary>
    public class GachaMenuTopic : EngineBehaviour
    {
        /// <summary>
        /// TopicImageのImage
        /// </summary>
        public Image TopicImage = null;

        /// <summary>
        /// アニメーター
        /// </summary>
        public Animator Animator = null;

        /// <summary>
        /// 時限表示
        /// </summary>
        public GameObject LimitRoot = null;

        /// <summary>
        /// 時限時間
        /// </summary>
        public Text LimitText = null;

        /// <summary>
        /// 表示時間
        /// </summary>
        public float ViewSecond = 1.0f;

        /// <summary>
        /// マテリアルデータ
        /// </summary>
        GachaMenuMaterialData materialData = null;

        /// <summary>
        /// View counts display time, ChangeStart spends one frame, ChangeStartWait waits for Out to
        /// end, and ChangeEndWait waits for In to end; None means there is nothing to cycle.
        /// </summary>
        enum State
        {
            None,
            ViewOnly,
            View,
            ChangeStart,
            ChangeStartWait,
            ChangeEndWait,
        };

        State currentState = State.None;

        /// <summary>
        /// Index into materialData.TopicImageList of the sprite on screen; it wraps to 0 past the
        /// end.
        /// </summary>
        int currentIndex = 0;

        /// <summary>
        /// Seconds of game time the current image has been shown while in View.
        /// </summary>
        float viewCurrentTime = 0.0f;

        //アニメハッシュ取得
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");

        public void SetData(GachaProductViewModel viewModel, GachaMenuMaterialData materialData)
        {
            this.materialData = materialData;

            if (viewModel != null)
            {
                // An EndAt of 0 or less means no end time and no limit label; the material data
                // can also turn the label off.
                bool isViewLimit = viewModel.EndAt > 0;
                if (materialData != null && materialData.IsDisableViewTimeLimit)
                {
                    isViewLimit = false;
                }

                if (LimitRoot != null)
                {
                    LimitRoot.SetActive(isViewLimit);
                }

                if (isViewLimit && LimitText != null)
                {
                    // The client formats the end time, and the result is put into the
                    // ShopGachaContentLimit text template.
                    string limitsStr = MachikoroClient.GetTimeShopLimitString(viewModel.EndAt);
                    LimitText.text = ResourceManager.CommonTextTable.GetFormatText("ShopGachaContentLimit", limitsStr);
                }
            }
            // Called even when viewModel is null, so the image cycle restarts for the new
            // material.
            StartTopic();
        }

        // アニメの処理
        public void StartChangeAnimationOut()
        {
            if (Animator != null) 
            {
                Animator.Play(AnimationNameHash_Out);
            }
        }
        public void StartChangeAnimationIn()
        {
            if (Animator != null)
            {
                Animator.Play(AnimationNameHash_In);
            }
        }

        public void StartAnimationNormal()
        {
            if (Animator != null)
            {
                // アニメ状況リセット
                Animator.Play(AnimationNameHash_Normal);
            }
        }

        public bool IsPlayingAnimation()
        {
            if (Animator != null)
            {
                // True while the current state of layer 0 has not finished its first pass.
                return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            }
            return false;
        }

        public bool IsPlayingAnimationStart()
        {
            if (Animator != null)
            {
                // Compares which state is playing rather than its progress, so it stays true until
                // the animator leaves In.
                return (Animator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_In);
            }
            return false;
        }



        public void StartTopic()
        {
            // Resetting to None first means a missing or empty image list leaves the panel idle
            // instead of going on with the old cycle.
            currentState = State.None;
            if (materialData == null)
            {
                return;
            }
            if (materialData.TopicImageList == null || materialData.TopicImageList.Length <= 0)
            {
                return;
            }
            currentIndex = 0;
            viewCurrentTime = 0.0f;
            // Normal takes the animator out of any Out or In left over from the previous product.
            StartAnimationNormal();
            if (TopicImage != null)
            {
                TopicImage.overrideSprite = materialData.TopicImageList[currentIndex];
            }

            // One image needs no switching, so ViewOnly leaves it still; two or more start the
            // timed cycle.
            if (materialData.TopicImageList.Length <= 1)
            {
                currentState = State.ViewOnly;
            }
            else
            {
                currentState = State.View;
            }

            return;
        }

        void Update()
        {
            ExecState();
        }

        void ExecState()
        {
            // Nothing runs without an image target or material data; the state is kept and resumes
            // once both exist.
            if (TopicImage == null || materialData == null)
            {
                return;
            }
            switch (currentState)
            {
                case State.ViewOnly:
                    break;
                case State.View:
                    if (viewCurrentTime < ViewSecond)
                    {
                        // Uses the engine's game delta time, so the display period follows game
                        // time.
                        viewCurrentTime += Engine.GameDeltaTime;
                        break;
                    }
                    StartChangeAnimationOut();
                    currentState = State.ChangeStart;
                    break;
                case State.ChangeStart:
                    // The one-frame delay lets the animator enter Out before IsPlayingAnimation
                    // polls it, since on the frame of Play it still reports the previous state.
                    currentState = State.ChangeStartWait;
                    break;
                case State.ChangeStartWait:
                    if (IsPlayingAnimation())
                    {
                        break;
                    }

                    currentIndex++;
                    // With three images the index goes 0, 1, 2 and then back to 0.
                    if (currentIndex >= materialData.TopicImageList.Length)
                    {
                        currentIndex = 0;
                    }
                    TopicImage.overrideSprite = materialData.TopicImageList[currentIndex];
                    StartChangeAnimationIn();
                    currentState = State.ChangeEndWait;
                    break;
                case State.ChangeEndWait:
                    // Waits while the animator is still in In, then restarts the timer and returns
                    // to View.
                    if (IsPlayingAnimationStart())
                    {
                        break;
                    }

                    viewCurrentTime = 0.0f;
                    currentState = State.View;
                    break;
            }
        }
    }
}
