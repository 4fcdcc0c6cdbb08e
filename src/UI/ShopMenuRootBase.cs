/*
 * Shared behaviour for a shop menu page. ShowMenu activates the object and runs the overridable
 * Setup. It shows the Agreement panel only for the diamond shop when web views are enabled, and
 * plays the opening sound when one is set. It then reloads the product list for ShopType and
 * scrolls it to the top. PlayStartAnimation and PlayCloseAnimation drive the Animator and record
 * the open or closed state that IsOpened reports, and HideMenu deactivates the object and marks it
 * closed. ChangeTopRoot switches the objects and animators that belong only on the top page and
 * forwards the switch to the list.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class ShopMenuRootBase : EngineBehaviour
    {
        // アニメーション用ハッシュ用変数
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");

        // Animator
        public Animator animator;
        public UnityEngine.UI.Text Title;
        // ダイヤ、ゴールド、コロパスリスト
        public ShopProductList List;

        // 特商法表示板
        public GameObject Agreement;

        // トップメニューでのみActiveになるGameObject
        public GameObject[] TopMenuActiveList;
        public Animator[] TopMenuActiveAnimator;

        // メニュー用BGを明示的に表示/非表示
        public GameObject BG;

        /// <summary>
        /// The state is set by the animation methods whether or not an animator is assigned, so it
        /// follows calls, not playback.
        /// </summary>
        private enum State
        {
            Close,
            Opened,
        }

        private State currentState = State.Close;

        public void SetActiveBG(bool isActive)
        {
            if (BG != null)
            {
                BG.SetActive(isActive);
            }
        }

        /// <summary>
        /// ショップ表示タイプ
        /// </summary>
        /// <value>The type of the shop.</value>
        public ShopType ShopType { get; set; }

        /// <summary>
        /// 表示時のSE
        /// </summary>
        /// <value>The on show sound.</value>
        public Sound.SeId OnShowSound { get; set; }

        /// <summary>
        /// 特商法文章を表示するか
        /// </summary>
        /// <value><c>true</c> if shows agreement; otherwise, <c>false</c>.</value>
        protected virtual bool ShowsAgreement
        {
            get
            {
                // Subclasses may override this; by default only the diamond shop with web views
                // enabled shows the Agreement panel.
                return BuildConfig.IsWebViewEnabled && this.ShopType == ShopType.Diamond;
            }
        }

        /// <summary>
        /// 開いている状態か
        /// </summary>
        /// <value><c>true</c> if this instance is opened; otherwise, <c>false</c>.</value>
        public bool IsOpened
        {
            get
            {
                return this.currentState == State.Opened;
            }
        }


        /*
			タイトル
		 */
        public string TitleText
        {
            set
            {
                if (Title != null)
                    Title.text = value;
            }
        }

        /*
            アニメーション中か？
        */
        public bool IsPlayingAnimation
        {
            get
            {
                if (animator != null)
                {
                    // Only layer 0 is checked; a normalizedTime below 1 means the current state
                    // has not finished its first pass, for example 0.4 is 40 percent through. With
                    // no animator this reports false.
                    return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
                }
                return false;
            }
        }

        /// <summary>
        /// 着信タイミングでのセットアップ
        /// </summary>
        public virtual void Setup()
        {
            this.OnShowSound = Sound.SeId.SE_01; // 再度セットアップしてもを鳴らすようにする
        }


        public virtual void SetInputEnabled(bool enable)
        {
            if (List != null)
            {
                List.SetInputEnabled(enable);
            }
        }

        public virtual void ShowMenu()
        {
            // アニメーションが完了した時に明示的に表示を切るためここで setActive
            this.gameObject.SetActive(true);

            // セットアップ
            this.Setup();

            // 特商法文言
            if (Agreement != null)
            {
                // Read after Setup, so a subclass's Setup can change ShopType before this
                // decision.
                Agreement.SetActive(this.ShowsAgreement);
            }

            // The sound is checked after Setup, so Setup overrides decide whether anything plays.
            if (this.OnShowSound != Sound.SeId.None)
            {
                AudioManager.PlaySystemSound((int)this.OnShowSound);
            }

            // 商品情報更新
            this.UpdateList();
            // UpdateList restores the list's previous scroll position, so this call must come
            // after it to land at the top.
            this.ResetListScrollPos();
        }

        public virtual void HideMenu()
        {
            this.gameObject.SetActive(false);
            this.currentState = State.Close;
        }

        public virtual void PlayStartAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_In);
            }
            // Set even without an animator, so IsOpened becomes true on any start call.
            this.currentState = State.Opened;
        }

        public virtual void PlayCloseAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Out);
            }
            this.currentState = State.Close;
        }

        public virtual void PlayNormalAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Normal);
            }
        }

        /// <summary>
        /// トップページかどうか変更
        /// </summary>
        /// <param name="isTopMenu">If set to <c>true</c> is top menu.</param>
        public virtual void ChangeTopRoot(bool isTopMenu)
        {
            if (List != null)
            {
                List.ChangeTopRoot(isTopMenu);
            }

            if (TopMenuActiveList != null)
            {
                for (int i = 0, ie = TopMenuActiveList.Length; i < ie; i++)
                {
                    // Only objects whose active state differs are touched; every array element
                    // must be non-null.
                    if (TopMenuActiveList[i].activeSelf != isTopMenu)
                    {
                        TopMenuActiveList[i].SetActive(isTopMenu);
                    }
                }
            }

            if (TopMenuActiveAnimator != null)
            {
                for (int i = 0, ie = TopMenuActiveAnimator.Length; i < ie; i++)
                {
                    if (TopMenuActiveAnimator[i].enabled != isTopMenu)
                    {
                        TopMenuActiveAnimator[i].enabled = isTopMenu;
                    }
                }
            }
        }

        //------------------------------------------------------------
        // リストの更新
        //------------------------------------------------------------
        public virtual void UpdateList()
        {
            if (List != null)
            {
                // The list filters and shows the products returned for this page's ShopType.
                this.List.UpdateList(this.ShopType);
            }
        }

        //------------------------------------------------------------
        // リストのスクロール位置をトップに移動
        //------------------------------------------------------------
        public void ResetListScrollPos()
        {
            if (List != null)
            {
                List.SetScrollRate(0);
            }
        }
    }
}
