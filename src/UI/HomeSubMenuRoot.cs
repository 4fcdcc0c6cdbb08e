/*
 * Animated panel that hosts a HomeSubMenuList. Open and Close play the In or Out animation, or
 * jump straight to the InLoop or OutLoop pose when forced. Update moves Opening and Closing to
 * their end states once a few frames have passed and the animation's first pass is over. After the
 * switch, ExecActiveStateCheck replays the in animation each frame if the animator sits in OutLoop
 * while the panel counts as open. ResetListData refills the list and fits the panel height to it,
 * capped at the height the panel had in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UI
{
    public class HomeSubMenuRoot : EngineBehaviour
    {
        private enum State
        {
            None,
            Opening,
            Opened,
            Closing,
        }
        /// <summary>
        /// Not set in Awake, so it starts at None (closed), unlike HomeTabMenu.
        /// </summary>
        private State currentState;
        private int waitTime;
        /// <summary>
        /// Panel height read in Awake; UpdateSize never makes the panel taller than this.
        /// </summary>
        private float maxheight;
        public Animator Animator;
        public HomeSubMenuList MenuList;
        public RectTransform Transform;

        private static readonly int AnimationNameHash_InLoop = Animator.StringToHash("Base Layer.InLoop");
        private static readonly int AnimationNameHash_In     = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_OutLoop = Animator.StringToHash("Base Layer.OutLoop");
        private static readonly int AnimationNameHash_Out     = Animator.StringToHash("Base Layer.Out");

        public bool IsOpened { get { return currentState == State.Opened || currentState == State.Opening; } }
        public bool IsClosed { get { return currentState == State.None; } }

        public int GetTotalBadgeCount()
        {
            if (MenuList == null)
            {
                return 0;
            }
            return MenuList.GetTotalBadgeCount();
        }
        
        // Use this for initialization
        void Awake()
        {
            // Captured before any UpdateSize call, so it holds the authored height.
            this.maxheight = this.Transform.rect.height;
        }
        
        // Update is called once per frame
        void Update()
        {
            switch (this.currentState)
            {
                case State.Opening:
                    if (this.waitTime > 0)
                    {
                        --this.waitTime;
                    }
                    else
                    {
                        if (this.IsPlayAnimation())
                        {
                            break;
                        }
                        this.currentState = State.Opened;
                    }
                    break;
                case State.Opened:
                    // 入力待ちはHomeStateで実装.
                    break;
                case State.Closing:
                    if (this.waitTime > 0)
                    {
                        --this.waitTime;
                    }
                    else
                    {
                        if (this.IsPlayAnimation())
                        {
                            break;
                        }
                        this.currentState = State.None;
                    }
                    break;
            }
            // Runs every frame in every state, after the state switch.
            this.ExecActiveStateCheck();
        }

        /// <summary>
        /// リスト更新.
        /// </summary>
        public void ResetListData(List<HomeSubMenuItem> menuList, Sprite[] imageList)
        {
            if (MenuList != null)
            {
                // The list is reset before UpdateSize because the height depends on the new item
                // count, and UpdateMaxScroll is called only after the resize.
                MenuList.Reset(menuList, imageList);
                this.UpdateSize();
                this.MenuList.UpdateMaxScroll();
            }
        }

        public void UpdateList()
        {
            if (MenuList != null)
            {
                MenuList.UpdateBadgeAllButton();
            }
        }

        public void SetEnableInputList(bool isEnable)
        {
            if (MenuList != null)
            {
                MenuList.EnableInput = isEnable;
            }
        }

        public void Open(bool force = false)
        {
            if (this.currentState == State.Opening || this.currentState == State.Opened)
            {
                return;
            }

            // Only Open activates the object; neither Close path deactivates it.
            this.gameObject.SetActive(true);

            if (force)
            {
                this.Animator.Play(AnimationNameHash_InLoop);
                this.currentState = State.Opened;
            }
            else
            {
                // Two frames pass before the animator's progress is read, whereas Close waits
                // five.
                this.waitTime = 2;
                this.Animator.Play(AnimationNameHash_In);
                this.currentState = State.Opening;
            }
        }

        public void Close(bool force = false)
        {
            if(this.currentState == State.Closing || this.currentState == State.None)
            {
                return;
            }

            if (force)
            {
                // A forced close still plays OutLoop, so the panel takes its closed pose at once.
                this.Animator.Play(AnimationNameHash_OutLoop);
                this.currentState = State.None;
            }
            else
            {
                this.waitTime = 5;
                this.Animator.Play(AnimationNameHash_Out);
                this.currentState = State.Closing;
            }
        }


        private bool IsPlayAnimation()
        {
            if (this.Animator == null)
            {
                return false;
            }
            AnimatorStateInfo stateInfo = this.Animator.GetCurrentAnimatorStateInfo(0); // 0はレイヤー
            return stateInfo.normalizedTime < 1.0f;
        }

        private bool IsSamePlayAnimation(int hashId)
        {
            if (this.Animator == null)
            {
                return false;
            }
            AnimatorStateInfo stateInfo = this.Animator.GetCurrentAnimatorStateInfo(0); // 0はレイヤー
            // The hashes are built from Base Layer full paths because fullPathHash includes the
            // layer name.
            return stateInfo.fullPathHash == hashId;
        }

        private void UpdateSize()
        {
            // The panel takes the height the list needs, capped at maxheight. For example, with
            // maxheight 500, a list needing 379.5 gives 379.5 and one needing 620 gives 500. The
            // width is kept.
            var height = this.maxheight;
            if (this.MenuList != null)
            {
                height = this.MenuList.GetMaxHeight();
            }
            if (height > this.maxheight)
            {
                height = this.maxheight;
            }
            var width = this.Transform.rect.width;
            this.Transform.sizeDelta = new Vector2(width, height);
        }

        private void ExecActiveStateCheck()
        {
            if (this.currentState != State.Opened && this.currentState != State.Opening)
            {
                return;
            }

            // 表示状態がおかしいときは復旧する.
            if (this.IsSamePlayAnimation(AnimationNameHash_OutLoop))
            {
                // Opened snaps back to the loop pose. Opening restarts In and its two-frame wait,
                // so Update waits for that animation again.
                if (this.currentState == State.Opened)
                {
                    this.Animator.Play(AnimationNameHash_InLoop);
                }
                if (this.currentState == State.Opening)
                {
                    this.Animator.Play(AnimationNameHash_In);
                    this.waitTime = 2;
                }
            }
        }
    }
}
