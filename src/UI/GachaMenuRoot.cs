/*
 * Drives the gacha menu screen: it plays the open, close and type-change animations, and it fills
 * the background, banner, topic panel and draw buttons for one chosen gacha product. The material
 * data for each part is looked up by the product's GachaId. SetupList builds the scrolling gacha
 * list, and SetupGachaMenu is then called for each selected product. SetupGachaMenu removes the
 * previous draw-button prefab, creates the one named by the new material data, and lets its button
 * manager pick a single, multi or parking layout. The created button root and its manager are the
 * only state kept between calls, and they are cleared together. Chat calls are passed on to the
 * global chat panel when one is assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;
using UI;

namespace UI
{
    /// <summary>
    /// ガチャメニュー
    /// </summary>
    public class GachaMenuRoot : EngineBehaviour
    {
        /// <summary>
        /// GachaMenuBG
        /// </summary>
        public GachaMenuBG GachaBG;

        /// <summary>
        /// ガチャリスト
        /// </summary>
        public GachaShopGachaList GachaList;

        /// <summary>
        /// 開閉アニメ
        /// </summary>
        public Animator Animator;

        /// <summary>
        /// お金ガチャボタン全体
        /// </summary>
        public GameObject GachaButtonRoot;

        /// <summary>
        /// バナー
        /// </summary>
        public GachaMenuBanner Banner;

        /// <summary>
        /// カチャトピック
        /// </summary>
        public GachaMenuTopic Topic;

        /// <summary>
        /// 残り枚数
        /// </summary>
        public GachaMenuNumber NumberText;

        /// <summary>
        /// GlobalChat
        /// </summary>
        public HomeGlobalChat GlobalChat;

        //生成されたボタンスクリプト
        private GameObject buttonManagerRoot;
        /// <summary>
        /// Component taken from buttonManagerRoot. It is set only in CreateGachaButton and cleared
        /// by DeleteGachaButton, so SetupGachaButton skips button setup whenever no usable prefab
        /// exists.
        /// </summary>
        private GachaMenuDeicedButtonManager buttonManager;

        #region アニメーション

#pragma warning disable 109
        //アニメハッシュ取得
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");
        private static readonly int AnimationNameHash_TypeChangeOut = Animator.StringToHash("Base Layer.TypeChangeOut");
        private static readonly int AnimationNameHash_TypeChangeIn = Animator.StringToHash("Base Layer.TypeChangeIn");
#pragma warning restore 109

        /// <summary>
        /// 開始アニメ
        /// </summary>
        public void StartAnimation()
        {
            // Every animation call here does nothing when no Animator is assigned.
            if (Animator != null)
            {
                Animator.Play(AnimationNameHash_In);
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        public void CloseAnimation()
        {
            if (Animator != null)
            {
                Animator.Play(AnimationNameHash_Out);
            }
        }

        /// <summary>
        /// 開いた時
        /// </summary>
        public void OpenedAnimation()
        {
            if (Animator != null)
            {
                Animator.Play(AnimationNameHash_Normal);
            }
        }

        /// <summary>
        /// ガチャ切り替わり始め
        /// </summary>
        public void StartChangeAnimationOut()
        {
            if (Animator != null)
            {
                Animator.Play(AnimationNameHash_TypeChangeOut);
            }
        }

        /// <summary>
        /// ガチャ切り替わり終わり
        /// </summary>
        public void StartChangeAnimationIn()
        {
            if (Animator != null)
            {
                Animator.Play(AnimationNameHash_TypeChangeIn);
            }
        }

        /// <summary>
        /// アニメーション中のみtrue
        /// </summary>
        /// <returns></returns>
        public bool IsPlayingAnimation()
        {
            // A hidden menu counts as not animating, so a caller that waits on this method does
            // not wait on a disabled object.
            if (!gameObject.activeSelf)
            {
                return false;
            }
            if (Animator != null)
            {
                // normalizedTime counts passes through the current state of layer 0, so below 1.0
                // means the first pass has not finished, e.g. 0.4 while In is still opening. A
                // looping state past 1.0 reads as finished.
                return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// 生成、表示
        /// </summary>
        public void ShowMenu()
        {
            // Showing only activates the object; the Setup methods fill in the content.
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
        /// ガチャリスト生成
        /// </summary>
        /// <param name="viewModelList"></param>
        /// <param name="resourceManager"></param>
        /// <param name="selectGachaId"></param>
        public void SetupList(List<GachaProductViewModel> viewModelList, GachaResourceManager resourceManager, int selectGachaId)
        {
            if (GachaList != null)
            {
                // The list stores the products, rebuilds its rows and scrolls the product with
                // selectGachaId to the center.
                GachaList.Setup(viewModelList, resourceManager, selectGachaId);
            }
        }

        /// <summary>
        /// ガチャ情報更新
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="resourceManager"></param>
        /// <param name="maxGachaDrawableCount"></param>
        public void SetupGachaMenu(GachaProductViewModel viewModel, GachaResourceManager resourceManager, int maxGachaDrawableCount)
        {
            // Each step looks up the material data on its own and returns early when the lookup or
            // its target reference is null, so one missing part does not stop the others.
            SetupBG(viewModel, resourceManager);
            SetupGachaButton(viewModel, resourceManager, maxGachaDrawableCount);
            SetupBanner(viewModel, resourceManager);
            SetupTopic(viewModel, resourceManager);
            SetupNumberText(viewModel);
            if (GachaList != null)
            {
                // This only stores the id in the list; rows show the new highlight the next time
                // the list redraws them.
                GachaList.UpdateSelectGachaId(viewModel.GachaId);
            }
        }

        /// <summary>
        /// 背景関連セットアップ
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="resourceManager"></param>
        public void SetupBG(GachaProductViewModel viewModel, GachaResourceManager resourceManager)
        {
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            // Material data is keyed by GachaId; a product with no entry leaves the previous
            // background in place.
            var materialData = resourceManager.GetMaterialData(viewModel.GachaId);
            if (materialData == null)
            {
                return;
            }
            if (GachaBG != null)
            {
                GachaBG.SetBgImage(materialData.BGImage);
            }
        }

        /// <summary>
        /// バナー関連セットアップ
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="resourceManager"></param>
        public void SetupBanner(GachaProductViewModel viewModel, GachaResourceManager resourceManager)
        {
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            var materialData = resourceManager.GetMaterialData(viewModel.GachaId);
            if (materialData == null)
            {
                return;
            }

            if (Banner != null)
            {
                Banner.SetImage(materialData.BannerImage);
            }
        }

        /// <summary>
        /// ナンバー関連セットアップ
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetupNumberText(GachaProductViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            if (NumberText != null)
            {
                // The remaining-count text is hidden for every product; viewModel is checked only
                // so that a null call does nothing.
                NumberText.Hide();
            }
        }

        /// <summary>
        /// トピック関連のセットアップ
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="resourceManager"></param>
        public void SetupTopic(GachaProductViewModel viewModel, GachaResourceManager resourceManager)
        {
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            var materialData = resourceManager.GetMaterialData(viewModel.GachaId);
            if (materialData == null)
            {
                return;
            }

            if (Topic != null)
            {
                // The topic panel takes the product for its end time and the material for its
                // image list, and it restarts its image cycle from the first image.
                Topic.SetData(viewModel, materialData);
            }
        }

        /// <summary>
        /// ガチャボタンのセットアップ
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="resourceManager"></param>
        /// <param name="maxGachaDrawableCount"></param>
        public void SetupGachaButton(GachaProductViewModel viewModel, GachaResourceManager resourceManager, int maxGachaDrawableCount)
        {
            if (viewModel == null || resourceManager == null)
            {
                return;
            }

            // Unlike the other steps, this one does not stop on missing material data.
            // CreateGachaButton then returns early and leaves the old prefab, and the old manager
            // receives the new product.
            var materialData = resourceManager.GetMaterialData(viewModel.GachaId);
            //ガチャボタンの生成
            CreateGachaButton(materialData);

            if (buttonManager != null)
            {
                // Parking gachas use their own layout whatever draw modes are enabled.
                if (viewModel.GachaType.IsParkingGacha())
                {
                    buttonManager.SetupParkingGacha(viewModel, resourceManager, maxGachaDrawableCount);
                }
                else
                {
                    //生成されたスクリプトにセットアップさせる
                    var enableDrawCount = 0;
                    // Counts the enabled draw modes: single only or multi only gives 1, both give
                    // 2, and neither gives 0.
                    if (viewModel.IsSingleDrawEnabled)
                    {
                        enableDrawCount++;
                    }
                    if (viewModel.IsMultiDrawEnabled)
                    {
                        enableDrawCount++;
                    }

                    // Tutorial gachas always use the full Setup, even with one mode enabled. Other
                    // types with 0 or 1 enabled modes get the one-button layout, e.g. single-only
                    // gives 1 and goes to SetupSingleButton.
                    if (viewModel.GachaType == GachaType.Tutorial)
                    {
                        buttonManager.Setup(viewModel, resourceManager, maxGachaDrawableCount);
                    }
                    else if (enableDrawCount <= 1)
                    {
                        buttonManager.SetupSingleButton(viewModel, resourceManager, maxGachaDrawableCount);
                    }
                    else
                    {
                        buttonManager.Setup(viewModel, resourceManager, maxGachaDrawableCount);
                    }
                }
            }
        }

        /// <summary>
        /// ガチャボタンの生成
        /// </summary>
        /// <param name="materialData">マテリアル</param>
        public void CreateGachaButton(GachaMenuMaterialData materialData)
        {
            if (materialData == null)
            {
                return;
            }

            //前のボタン削除
            DeleteGachaButton();

            // Deleting first keeps at most one button prefab alive at a time; the new one is
            // created through InstantiatePrefab with GachaButtonRoot.
            buttonManagerRoot = InstantiatePrefab(materialData.GachaButtonPrefab, GachaButtonRoot, true);
            if (buttonManagerRoot == null)
            {
                return;
            }

            // Zeroing the local position puts the buttons at their parent's origin, wherever the
            // prefab was saved.
            buttonManagerRoot.transform.localPosition = new Vector3(0, 0, 0);
            buttonManager = buttonManagerRoot.GetComponent<GachaMenuDeicedButtonManager>();
            // A prefab without the manager component is destroyed at once, which leaves both
            // fields null so SetupGachaButton does nothing.
            if (buttonManager == null)
            {
                DeleteGachaButton();
            }
            RegisterButtons(buttonManagerRoot);
        }

        /// <summary>
        /// ガチャボタン削除
        /// </summary>
        public void DeleteGachaButton()
        {
            if (buttonManagerRoot != null)
            {
                // Both fields are cleared together, so buttonManager never points into a destroyed
                // root.
                buttonManager = null;
                DestroyObject(buttonManagerRoot);
                buttonManagerRoot = null;
            }
        }

        #region チャット
        /// <summary>
        /// チャットリセット
        /// </summary>
        public void ResetChat()
        {
            if (GlobalChat != null)
            {
                // ResetChat and StartEndChat differ only in the flag they pass to HideMenu.
                GlobalChat.HideMenu(true);
            }
        }

        /// <summary>
        /// チャットセットアップ
        /// </summary>
        /// <param name="chat"></param>
        public void StartChat(string chat)
        {
            if (GlobalChat != null)
            {
                GlobalChat.StartViewMessage(chat);
            }
        }

        /// <summary>
        /// チャット表示中
        /// </summary>
        public bool IsViewingChat()
        {
            if (GlobalChat != null)
            {
                // Without a chat panel, chat is never reported as open, so callers that wait on it
                // go on.
                return GlobalChat.IsOpened();
            }

            return false;
        }

        /// <summary>
        /// チャット終了
        /// </summary>
        public void StartEndChat()
        {
            if (GlobalChat != null)
            {
                GlobalChat.HideMenu(false);
            }
        }

        #endregion
    }
}
