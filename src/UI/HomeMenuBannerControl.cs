/*
 * Runs the home menu banner carousel. Setup takes the banner list and loads the images one at a
 * time through a WWW coroutine. Update stays in ImageLoding until every load has ended, then shows
 * the first banner. After that it alternates between Changing, which waits for HomeMenuBannerRoot
 * to finish animating, and Wait, which counts down the view time and reads swipes. Each banner
 * stays for DefaultViewTime, then the next one follows with wrap-around, and a horizontal swipe
 * inside SlideRange moves forward or back at once; banners whose image did not load are skipped.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Machikoro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class HomeMenuBannerControl : EngineBehaviour
    {
        // バナーの表示時間(7s)
        readonly float DefaultViewTime = 7;

        // 表示している画面のステート
        enum State
        {
            None,
            ImageLoding,    // イメージの読み込み中
            Wait,           // アニメーション待ちの状態
            Changing,       // アニメーション中
        }

        enum LoadImageState
        {
            None,
            Loading,
            LoadEnd,
        }

        public HomeMenuBannerRoot Banner;                //バナー

        public RectTransform SlideRange;
        State currentState;
        /// <summary>
        /// Current banner position, shared by automatic cycling and swipes.
        /// </summary>
        int bannerIndex;

        float waitTime;
        List<BannerViewModel> bannerList = null;
        /// <summary>
        /// Parallel to bannerList; an entry stays null when its image failed or timed out.
        /// </summary>
        Texture[] bannerTextureList;

        LoadImageState loadImageState;
        /// <summary>
        /// Index of the banner being loaded; the coroutine reads it, so only ExecLoadingImage
        /// advances it, after a load ends.
        /// </summary>
        int loadIndex;

        // フリックしているか
        bool isInputBegin = false;
        // 移動量
        float currentMovementX = 0;
        // 以前の座標
        Vector2 oldInputPos;

        public bool IsSlide
        {
            get{
                // Reports a slide once the accumulated movement passes 5, below the 10 at which
                // UpdateInput switches banners.
                return (isInputBegin && Mathf.Abs(currentMovementX) > 5 );
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="list"></param>
        public void Setup(List<BannerViewModel> list)
        {
            // Stops a load still running for an earlier list before the list and textures are
            // replaced.
            StopCoroutine("LoadingImageCoroutine");

            bannerList = list;
            bannerTextureList = null;

            // 表示するバナーが無くなったので、表示していたら消しておく
            if (Banner != (HomeMenuBannerRoot)null)
            {
                Banner.SetActiveImage(false);
            }

            if (bannerList == null || bannerList.Count <= 0)
            {
                
                currentState = State.None;
                return;
            }

            // Fresh array sized to the new list, so textures from an earlier list are not reused.
            bannerTextureList = new Texture[Utils.SafeCount(bannerList)];
            StartLoading();
        }

        /// <summary>
        /// バナーが存在しない
        /// </summary>
        public void ResetBanner()
        {
            StopCoroutine("LoadingImageCoroutine");

            // 表示しているものがあったら消しておく

            if (Banner != (HomeMenuBannerRoot)null)
            {
                Banner.SetActiveImage(false);
            }

            currentState = State.None;
        }

        /// <summary>
        /// 画像のロード中かどうか
        /// </summary>
        public bool IsImageLoading
        {
            get { return loadImageState != LoadImageState.None; }
        }

        // Update is called once per frame
        void Update()
        {
            if (Banner != (HomeMenuBannerRoot)null)
            {
                switch (currentState)
                {
                    case State.None:
                        // データ無い
                        break;
                    case State.ImageLoding:
                        // イメージロード待ち
                        if (IsImageLoading)
                        {
                            // Steps the loader; once the last image is done, loadImageState
                            // returns to None and IsImageLoading turns false.
                            ExecLoadingImage();
                        }
                        else
                        {
                            // 読み込みが終わったら一番目のイメージを出す
                            bannerIndex = 0;
                            // isForce true shows the first banner straight in its Normal state,
                            // without the In animation.
                            ChangeBanner(bannerIndex, true);
                        }
                        break;
                    case State.Wait:
                        // 待ち状態
                        if (waitTime > 0)
                        {
                            // Swipes are read only while waiting; during Changing only a release
                            // is noticed.
                            UpdateInput();
                            waitTime -= Engine.GameDeltaTime;
                        }
                        else
                        {
                            UpdateChangeBanner(false);
                        }
                        break;
                    case State.Changing:
                        // バナー演出中
                        if (InputManager.IsInputNone(0, true))
                        {
                            isInputBegin = false;
                        }

                        if (Banner.IsView())
                        {
                            currentState = State.Wait;
                        }
                        break;
                }
            }
        }

        void UpdateChangeBanner( bool isForce = false )
        {
            // With one banner there is nothing to change to, so the timer restarts and that banner
            // stays.
            if ( !isForce && bannerList.Count <= 1)
            {
                waitTime = DefaultViewTime;
                return;
            }

            // With three banners at index 2, the index wraps to 0.
            bannerIndex++;
            if (bannerIndex >= bannerList.Count)
            {
                bannerIndex = 0;
            }

            ChangeBanner(bannerIndex, isForce);
        }

        // 指定したindex バナーに切り替え
        void ChangeBanner(int index, bool isForce = false)
        {
            // イメージ非読み込み（テクスチャのステートですでに取得しているかを確認）
            if (bannerTextureList[index] == null)
            {
                // A missing image is skipped: waitTime 0 sends the next Update into
                // UpdateChangeBanner, which moves on to the following banner.
                waitTime = 0;
                currentState = State.Wait;
                return;
            }

            // 画像を切り替える
            if (Banner != (HomeMenuBannerRoot)null)
            {
                Banner.SetActiveImage(true);
            }

            // イメージモードだったら処理をチェンジ
            if (Banner != (HomeMenuBannerRoot)null)
            {
                Banner.StartBanner(bannerList[index], bannerTextureList[index], isForce);
            }

            // The timer is set now but only counts down after Banner reports View and the state
            // becomes Wait.
            waitTime = DefaultViewTime;
            currentState = State.Changing;
        }

        #region web読み込み



        void StartLoading()
        {
            currentState = State.ImageLoding;
            loadIndex = 0;
            StartLoadImage();
        }

        void ExecLoadingImage()
        {
            switch (loadImageState)
            {
                case LoadImageState.None:
                    { }
                    break;
                case LoadImageState.Loading:
                    { }
                    break;
                case LoadImageState.LoadEnd:
                    // The finished coroutine is stopped by name before the next load starts one
                    // with the same name.
                    StopCoroutine("LoadingImageCoroutine");

                    loadIndex++;
                    // When loadIndex passes the end of the list, no coroutine starts and loading
                    // is over.
                    if (!StartLoadImage())
                    {
                        // ロード終了
                        loadImageState = LoadImageState.None;
                    }
                    break;
            }
        }

        // イメージの読み込みを始める
        bool StartLoadImage()
        {
            // Returns false with no list or past its end; the caller then ends loading.
            if (bannerList == null || bannerList.Count <= loadIndex)
            {
                return false;
            }

            // コルーチンWWW起動
            loadImageState = LoadImageState.Loading;
            // Started by name so that StopCoroutine with the same name can stop it.
            StartCoroutine("LoadingImageCoroutine");
            return true;
        }

        IEnumerator LoadingImageCoroutine()
        {
            string url = bannerList[loadIndex].ImageUrl;
            using (var www = new WWW(url))
            {
                // Timeout is measured in real time since startup, so time scale does not affect
                // it.
                float timeoutTime = Time.realtimeSinceStartup + MachikoroConstPram.BANNER_IMAGE_TIMEOUT;

                yield return new WaitUntil(() =>
                {
                    if (www.isDone)
                    {
                        return true;
                    }

                    // タイムアウト
                    if (Time.realtimeSinceStartup > timeoutTime)
                    {
                        return true;
                    }
                    return false;
                });

                // バナーできればなし、としたいのでエラーでも何もしない
                if (string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        Texture texture = www.texture;

                        bannerTextureList[loadIndex] = texture;
                    }
                    catch
                    { }
                }
            }

            // LoadEnd is set one frame later; ExecLoadingImage sees it in Update and moves on to
            // the next index.
            yield return null;
            loadImageState = LoadImageState.LoadEnd;
        }

        #endregion webに切り替える

        #region フリック処理用


        // インプットのアップデート
        void UpdateInput()
        {
            // No touch at all ends any swipe in progress.
            if (InputManager.IsInputNone(0, true))
            {
                isInputBegin = false;
                return;
            }

            // バナー1個なら処理抜き
            if (bannerList == null || bannerList.Count <= 1)
            {
                return;
            }

            // 座標を設定
            Vector2 inputPos = InputManager.GetPosition(0);

            // 入力範囲じゃない
            if (SlideRange != (RectTransform)null)
            {
                Vector3 inputLocal = Engine.UiCamera.ScreenToWorldPoint(inputPos);

                // The input's world point, offset by SlideRange's position, must lie inside its
                // rect; touches outside are ignored without ending the swipe.
                if (!SlideRange.rect.Contains(inputLocal - SlideRange.position))
                {
                    return;
                }
            }


            // The first frame of a swipe only records the start point.
            if (isInputBegin == false)
            {
                oldInputPos = inputPos;
                isInputBegin = true;
                currentMovementX = 0;
                return;
            }

            // 移動量を算出
            float movementX = (inputPos - oldInputPos).x;
            currentMovementX += movementX;


            oldInputPos = inputPos;

            // The total must reach 10 to switch, but the direction comes from this frame's
            // movement alone; the total then resets, so a long drag can switch again after another
            // 10.
            if (Mathf.Abs(currentMovementX) >= 10)
            {
                bool isRight = (movementX >= 0) ? true : false;

                if (isRight)
                {
                    bannerIndex++;
                    if (bannerIndex >= bannerList.Count)
                    {
                        bannerIndex = 0;
                    }
                }
                else
                {
                    bannerIndex--;
                    if (bannerIndex < 0)
                    {
                        bannerIndex = bannerList.Count - 1;
                    }
                }
                currentMovementX = 0;
                // Not forced, so Banner plays its out and in transition; ChangeBanner also
                // restarts waitTime.
                ChangeBanner(bannerIndex);
            }
        }
        #endregion フリック処理用
    }
}
