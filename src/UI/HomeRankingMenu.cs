/*
 * Drives the home screen's ranking tab panel through a small state machine that Update advances
 * once per frame. Open either shows the panel directly or first starts a ranking web request; it
 * does the request when a team view is wanted and no own team is loaded yet. During the request
 * the panel stays active but scaled to zero, and Update calls _Open once the request finishes.
 * Opening and closing play tab animations. Update waits one frame, then waits until the
 * animation's normalized time reaches 1, before settling, and a finished close deactivates the
 * object.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class HomeRankingMenu : EngineBehaviour
    {
        public RankingMenuRoot RankingRoot;
        public Animator TabMenuAnimator;

        /// <summary>
        /// RankingList means a ranking request is pending; IsOpened and IsClosed both report false
        /// while in it.
        /// </summary>
        private enum State
        {
            None,
            RankingList,
            Opening,
            Opened,
            Closing,
        }
        private State currentState;
        /// <summary>
        /// Frames still to skip before the animator's progress is read; set to 1 whenever an in or
        /// out animation starts.
        /// </summary>
        private int waitTime;
        private bool IsInitialized;
        /// <summary>
        /// The request and the two flags below are saved by GetRankingList so Update can call _Open
        /// with the same arguments when the request ends.
        /// </summary>
        private WebApi.RankingApiTask RankingApiTask;
        private bool _hasTeam;
        private bool _force;

        private static readonly int AnimationNameHash_HomeMenuTabNormal = Animator.StringToHash("Base Layer.HomeMenuTabNormal");
        private static readonly int AnimationNameHash_HomeMenuTabIn = Animator.StringToHash("Base Layer.HomeMenuTabIn");
        private static readonly int AnimationNameHash_HomeMenuTabOutl = Animator.StringToHash("Base Layer.HomeMenuTabOutl");

        public bool IsOpened { get { return (currentState == State.Opened || currentState == State.Opening) && this.gameObject.activeSelf; } }
        public bool IsClosed { get { return (currentState == State.None) || !this.gameObject.activeSelf; } }

        void Awake()
        {
            if(this.TabMenuAnimator != null)
            {
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabNormal);
            }
            // Starting as Opened means _Open does nothing past the tutorial help until Close or
            // OnDisable has moved the state off Opened.
            currentState = State.Opened;
            waitTime = 0;
            IsInitialized = false;
        }
        void Update()
        {
            switch (currentState)
            {
                case State.RankingList:
                    // A null task counts as finished, so the panel still opens if no request
                    // object exists.
                    if(RankingApiTask == null || RankingApiTask.IsFinished)
                    {
                        _Open(_hasTeam, _force);
                    }
                    break;
                case State.Opening:
                    if (waitTime > 0)
                    {
                        --waitTime;
                    }
                    else
                    {
                        if (IsPlayAnimation())
                        {
                            break;
                        }
                        currentState = State.Opened;
                    }
                    break;
                case State.Opened:
                    // 入力待ちはHomeStateで実装.
                    break;
                case State.Closing:
                    if (waitTime > 0)
                    {
                        --waitTime;
                    }
                    else
                    {
                        if (IsPlayAnimation())
                        {
                            break;
                        }
                        currentState = State.None;
                        HideMenu();
                    }
                    break;
            }
        }
        
        public void Open(bool hasTeam, bool force = false)
        {
            // Only the team view needs the own-team data; when it is missing the panel waits for
            // the ranking request before opening.
            if (hasTeam && MachikoroClient.ViewModel.RankingTeam.MyTeam == null)
            {
                GetRankingList(hasTeam, force);
            }
            else
            {
                _Open(hasTeam, force);
            }
        }
        
        public void GetRankingList(bool hasTeam, bool force = false)
        {
            RankingApiTask = new WebApi.RankingApiTask();
            UiScene.AppUiSceneView.ExecWebApiTask(RankingApiTask, UiSceneManager.Instance.TopSceneId);
            _hasTeam = hasTeam;
            _force = force;

            // Activated now so Update runs and polls the request, while the zero scale keeps the
            // panel invisible until _Open restores scale one.
            this.gameObject.SetActive(true);
            this.gameObject.transform.localScale = Vector3.zero; // ランキングリストが帰ってくる前に表示しない

            currentState = State.RankingList;
        }

        public void _Open(bool hasTeam, bool force = false)
        {
            // チュートリアルヘルプ.
            if (TutorialManager.Instance.ShowsHelp(Machikoro.HelpFlags.RakingTab))
            {
                TutorialManager.Instance.ShowHelp("SceneTips_Home_Ranking", HelpFlags.RakingTab);
            }

            // The help check runs before this guard, so it runs even when the panel is already
            // open or has no animator.
            if (this.TabMenuAnimator == null || currentState == State.Opened)
            {
                return;
            }

            this.gameObject.SetActive(true);
            this.gameObject.transform.localScale = Vector3.one;

            // RankingRoot is set up once per component lifetime; OnDisable does not clear
            // IsInitialized, so later reopenings keep the existing ranking menu and ignore a
            // different hasTeam.
            if (!IsInitialized)
            {
                this.RankingRoot.ShowMenu(hasTeam);
                this.RankingRoot.OpenMenu();

                IsInitialized = true;
            }

            if (force)
            {
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabNormal);
                currentState = State.Opened;
                waitTime = 0;
            }
            else
            {
                // A repeated open during the in animation leaves it running instead of restarting
                // it.
                if (currentState == State.Opening)
                {
                    return;
                }
                // One skipped frame gives the animator time to enter the new state before
                // IsPlayAnimation reads its normalized time.
                waitTime = 1;
                currentState = State.Opening;
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabIn);
            }
        }

        public void HideMenu()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns false when there is no animator or the panel is already closed, and true
        /// otherwise, including when a close is already under way.
        /// </summary>
        public bool Close(bool force = false)
        {
            if (this.TabMenuAnimator == null || currentState == State.None)
            {
                return false;
            }
            bool result = currentState != State.None;
            // A forced close only resets the state; it plays no animation and does not call
            // HideMenu, so the object stays active.
            if (force)
            {
                currentState = State.None;
                waitTime = 0;
                return result;
            }
            else
            {
                if (currentState == State.Closing)
                {
                    return result;
                }
                waitTime = 1;
                currentState = State.Closing;
                this.TabMenuAnimator.Play(AnimationNameHash_HomeMenuTabOutl);
            }
            return result;
        }

        #region private

        private bool IsPlayAnimation()
        {
            if (this.TabMenuAnimator == null)
            {
                return false;
            }
            AnimatorStateInfo stateInfo = this.TabMenuAnimator.GetCurrentAnimatorStateInfo(0); // 0はレイヤー
            // The integer part of normalizedTime counts completed loops, so this is true only
            // until the current state's first pass ends.
            return stateInfo.normalizedTime < 1.0f;
        }

        void OnDisable()
        {
            // Deactivating the object, including through HideMenu, marks the panel closed so the
            // next _Open gets past its Opened guard.
            currentState = State.None;
        }

        #endregion
    }
}
