/*
 * Shows one banner image and animates the change between banners. StartBanner either shows data at
 * once (forced), queues it while a banner is visible or leaving, or starts the In animation.
 * Update steps a state machine: InStart, then InWait until the In state ends, then View. A change
 * from View goes through StartOut and OutWait until the Out animation finishes, then the queued
 * data is applied and In plays again. IsView tells the controller when a banner is fully shown.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HomeMenuBannerRoot : EngineBehaviour
    {

        enum State
        {
            None,
            InStart,
            InWait,
            View,
            StartOut,
            OutWait,
        }

        private static readonly int AnimationNameHash_AmimIn = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_AmimOut = Animator.StringToHash("Base Layer.Out");
        private static readonly int AnimationNameHash_AmimNormal = Animator.StringToHash("Base Layer.Normal");

        public RawImage Image;                           //バナー画像格納
        public GameObject TimeLimitRoot;
        public Text TimeLimit;
        public Animator Animator;
        /// <summary>
        /// Starts as None, so the first non-forced StartBanner goes straight to In.
        /// </summary>
        State currentState;

        public BannerViewModel BannerData { get; private set; }

        /// <summary>
        /// Request kept while the current banner animates out; a newer request replaces it, so only
        /// the latest one is shown.
        /// </summary>
        BannerViewModel reqData;
        Texture reqTexture;

        public void SetActiveImage(bool active)
        {
            if (Image != (RawImage)null)
            {
                Image.gameObject.SetActive(active);
            }

            // 画像の非表示時はタイムリミットも消しておく
            if (TimeLimitRoot != (GameObject)null)
            {
                // Turned off when the image is shown and when it is hidden; SetupData decides
                // again afterwards.
                TimeLimitRoot.SetActive(false);
            }
        }

        public void StartBanner(BannerViewModel data, Texture texture, bool isForce)
        {
            if (isForce)
            {
                // まったなし
                SetupData(data, texture);
                PlayAnimation(AnimationNameHash_AmimNormal);
                currentState = State.View;
                return;
            }

            // From View, Out starts and the request is stored; when the banner is already leaving,
            // only the request is replaced; in InStart or InWait the code below restarts In with
            // the new data.
            if (currentState == State.StartOut || currentState == State.OutWait || currentState == State.View)
            {
                // Outアニメーション、データ引き継ぎ待ち状態か、Viewなら演出を消しています、再生を予約します（保存）
                reqData = data;
                reqTexture = texture;
                if (currentState == State.View)
                {
                    PlayAnimation(AnimationNameHash_AmimOut);
                    currentState = State.StartOut;
                }

                return;
            }

            currentState = State.InStart;
            SetupData(data, texture);
            PlayAnimation(AnimationNameHash_AmimIn);
        }

        /// <summary>
        /// バナーを表示しているかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsView()
        {
            return currentState == State.View;
        }

        public void SetupData(BannerViewModel viewModel, Texture texture)
        {
            BannerData = viewModel;

            // 画像を設定
            if (Image != (RawImage)null)
            {
                Image.texture = texture;
            }

            if (TimeLimitRoot != (GameObject)null)
            {
                // 期限切れのチェックは一度無しにします
                bool isTimeLimit = false;
                TimeLimitRoot.SetActive(isTimeLimit);

                if (isTimeLimit)
                {
                }
            }
        }

        // 状態遷移
        void Update()
        {
            switch (currentState)
            {
                case State.None:
                    break;
                case State.InStart:
                    ExecInStart();
                    break;
                case State.InWait:
                    ExecInWait();
                    break;
                case State.View:
                    ExecView();
                    break;
                case State.StartOut:
                    ExecStartOut();
                    break;
                case State.OutWait:
                    ExecOutWait();
                    break;
            }
        }

        // 開始
        void ExecInStart()
        {
            // A one-frame step, so the In animation started by Play is current before InWait
            // checks its hash.
            currentState = State.InWait;
        }

        void ExecInWait()
        {
            // Waits while In is still the current state; with no Animator the check is false and
            // the banner counts as shown at once.
            if (IsSameAnimationName(AnimationNameHash_AmimIn))
            {
                return;
            }

            currentState = State.View;
        }

        void ExecView()
        {
        }

        // 非表示開始
        void ExecStartOut()
        {
            currentState = State.OutWait;
        }

        void ExecOutWait()
        {
            // Waits until Out reaches normalizedTime 1; with no Animator IsPlaying is false and
            // the swap happens at once.
            if (IsPlaying())
            {
                return;
            }

            // 情報を切り替えて再生を行う
            currentState = State.InStart;
            // Applies the data queued by StartBanner, then restarts the In sequence.
            SetupData(reqData, reqTexture);
            PlayAnimation(AnimationNameHash_AmimIn);
        }

        // アニメーションを再生する。
        void PlayAnimation(int hashId)
        {
            if (Animator != (Animator)null)
            {
                Animator.Play(hashId);
            }
        }

        // アニメーション名を比較する
        bool IsSameAnimationName(int hashId)
        {
            if (Animator == (Animator)null)
            {
                return false;
            }

            var info = Animator.GetCurrentAnimatorStateInfo(0);
            return info.fullPathHash == hashId;
        }

        bool IsPlaying()
        {
            if (Animator == (Animator)null)
            {
                return false;
            }

            var info = Animator.GetCurrentAnimatorStateInfo(0);
            return info.normalizedTime < 1.0f;
        }
    }
}
