/*
 * Shows one team card in the centre window with either its creation cost or its accumulated and
 * remaining upgrade points, and animates the window in and out. Awake creates the card view that
 * Setup fills, so Setup needs Awake to have run first. hideCoroutine is the one handle shared by
 * ShowMenu, HideMenu and HideRoutine. It lets a show cancel a pending hide and a new hide replace
 * an older one.
 */
using System.Collections;

namespace UI
{
    /// <summary>
    /// チーム建設中央ウィンドウ
    /// </summary>
    public class TeamBuildingWindow : EngineBehaviour
    {
        public UnityEngine.GameObject BattleCardPrefab;
        public UnityEngine.GameObject BattleCardRoot;

        private BattleCard battleCard;

        public UnityEngine.GameObject CreatePointRoot;
        public UnityEngine.UI.Text CreatePointText;

        public UnityEngine.GameObject CumulativePointRoot;
        public UnityEngine.UI.Text CumulativePointText;

        public UnityEngine.GameObject NextPointRoot;
        public UnityEngine.UI.Text NextPointText;

        public ButtonBase ConfirmButton;
        public UnityEngine.UI.Text ConfirmText;

        public UnityEngine.Animator Animation;

        private static readonly int AnimationNameHash_In = UnityEngine.Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = UnityEngine.Animator.StringToHash("Base Layer.Out");

        public bool IsShowing { get { return gameObject.activeSelf; } }

        private UnityEngine.Coroutine hideCoroutine;

        private void Awake()
        {
            UnityEngine.GameObject battleCardobj;

            battleCardobj = InstantiatePrefab(BattleCardPrefab, BattleCardRoot, false);
            battleCard = battleCardobj.GetComponentInChildren<BattleCard>();
        }


        /// <summary>
        /// チームカード情報の設定 
        /// </summary>
        public void Setup(Machikoro.TeamCardViewModel teamBuilding, bool canUpgrade)
        {
            // Level above zero means the card already exists. A NextTeamPoint of -1 marks the
            // maximum level, where the next-point row is hidden and the confirm button is
            // disabled.
            bool alreadyCreated = (teamBuilding.Level > 0);
            bool maxLevel = (teamBuilding.NextTeamPoint == -1);

            CreatePointRoot.SetActive(!alreadyCreated);
            CumulativePointRoot.SetActive(alreadyCreated);
            NextPointRoot.SetActive(alreadyCreated && !maxLevel);

            ConfirmButton.interactable = ! maxLevel ;
            
            ConfirmButton.gameObject.SetActive(canUpgrade);

            battleCard.SetCard(teamBuilding.ReferenceCard, false);
            battleCard.ShowCard(false);
            battleCard.CardDetail.SetTeamCardVisibleInfo();

            if (alreadyCreated)
            {
                ConfirmText.text = ResourceManager.CommonTextTable.GetFormatText("TeamCardUpgrade");
                CumulativePointText.text = "" + teamBuilding.CurrentTeamPoint;
                // Remaining points to the next level; e.g. NextTeamPoint 500 and CurrentTeamPoint
                // 320 show 180.
                NextPointText.text = "" + (teamBuilding.NextTeamPoint - teamBuilding.CurrentTeamPoint);
            }
            else
            {
                ConfirmText.text = ResourceManager.CommonTextTable.GetFormatText("TeamCardCreate");
                // Before creation, NextTeamPoint is shown directly as the cost to create.
                CreatePointText.text = "" + teamBuilding.NextTeamPoint;
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void ShowMenu()
        {
            // Calling it while already shown does not restart the In animation, unless it is hiding.
            if (IsShowing && hideCoroutine == null)
            {
                return;
            }
            // Reaching here while showing means a hide is pending; stopping it keeps it from
            // deactivating the object after the In animation starts.
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
                hideCoroutine = null;
            }
			
            gameObject.SetActive(true);
            Animation.Play(AnimationNameHash_In);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void HideMenu()
        {
			// すでに非表示なら何もしない
			if( ! IsShowing ) {
				return;
			}

            Animation.Play(AnimationNameHash_Out);
            // Any earlier hide is stopped so only one routine holds the handle.
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }
            hideCoroutine = StartCoroutine(HideRoutine());
        }

        /// <summary>
        /// メニュー非表示コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator HideRoutine()
        {
            yield return null;
            while (Animation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            // Cleared before deactivating so the next ShowMenu sees no pending hide.
            hideCoroutine = null;
            gameObject.SetActive(false);
        }
    }
}
