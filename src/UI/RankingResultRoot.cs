//---------------------------------------------
// RankingResultRoot
// ランキング結果表示シーンのランキングのまとまり
//---------------------------------------------
using UnityEngine;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
    public class RankingResultRoot : EngineBehaviour
    {
        /// <summary>
        /// Drives the in and out states. IsPlayingAnimation and IsOpningAnimation read its layer 0,
        /// and both return false when it is unassigned.
        /// </summary>
        public Animator Animator;
        /// <summary>
        /// Placement groups, indexed by RankingRootIndex. AnimationStart activates only the entry
        /// for the current group and deactivates the rest, skipping null entries.
        /// </summary>
        public GameObject[] RankingRoot;
        /// <summary>
        /// Title objects indexed by RankingTypeIndex: entry 1 is shown for team rankings and entry
        /// 0 for every other type.
        /// </summary>
        public GameObject[] RankingTitleRoot;
        /// <summary>
        /// Digit sprites indexed by digit value, so NumImage[7] must hold the image for 7.
        /// Placements 2 to 9, and both digits of 11 to 99, read from it.
        /// </summary>
        public Sprite[] NumImage;
        /// <summary>
        /// Single digit slot, used for placements 2 to 9.
        /// </summary>
        public Image RankingNumSpriteOneCulumn;
        /// <summary>
        /// Two digit slot for placements 11 to 99: element 0 takes the ones digit and element 1 the
        /// tens digit.
        /// </summary>
        public Image[] RankingNumSpriteTwoCulumn;
        public Image RankingResultLeague;

        #region New
        /// <summary> アニメーションインデックス </summary>
        public enum AnimationIndex
        {
            /// <summary>
            /// These values index InAnimationName and OutAnimationName, so their order must match
            /// the order of those arrays.
            /// </summary>
            Victory,
            TenPlaceFromSecondPlace,
            HundredFromElevenPlace,
        }

        /// <summary> タイトルインデックス </summary>
        public enum TitleRootIndex
        {
            Congratulations,
            LastWeek,
        }

        /// <summary> ランキングの好意指定用列挙 </summary>
        private enum RankingRootIndex
        {
            /// <summary> 1位 </summary>
            Victory,
            /// <summary> 2位～9位 </summary>
            NinePlaceFromSecondPlace,
            /// <summary> 10位 </summary>
            TenPlace,
            /// <summary> 11位～99位 </summary>
            NinetyNineFromElevenPlace,
            /// <summary> 100位 </summary>
            HundRedPlace,

            /// <summary>
            /// Placed after the five groups, so its value equals the group count.
            /// </summary>
            MAX,
        }

        /// <summary> ランキングの分類 </summary>
        public RankingType RankingType { get; private set; }
        /// <summary> ランキングのリーグ種別 </summary>
        public RankingLeagueType RankingLeague { get; private set; }
        /// <summary> 順位 </summary>
        public int RankingPlacement { get; private set; }
        /// <summary> ランキングの分類インデックス </summary>
        public int RankingTypeIndex
        {
            get { return (RankingType != RankingType.Team) ? 0 : 1; }
        }
        
        /// <summary> 生成されているか </summary>
        public bool IsActive { get; private set; }

        #endregion New

        /// <summary>
        /// ランキング当たりの開始アニメーション名のハッシュ配列
        /// </summary>
        private static readonly int[] InAnimationName = new int[]
        {
            Animator.StringToHash("Base Layer.1stIn"),
            Animator.StringToHash("Base Layer.2nd10thIn"),
            Animator.StringToHash("Base Layer.11th100thIn"),
        };
        /// <summary>
        /// ランキング当たりの終了アニメーション名のハッシュ配列
        /// </summary>
        private static readonly int[] OutAnimationName = new int[]
        {
            Animator.StringToHash("Base Layer.1stOut"),
            Animator.StringToHash("Base Layer.2nd10thOut"),
            Animator.StringToHash("Base Layer.11th100thOut"),
        };

        /// <summary>
        /// Only toggles the GameObject; unlike AnimationStart and AnimationEnd it leaves IsActive
        /// unchanged.
        /// </summary>
        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        /// <summary> 初期化 </summary>
        public void Init(RankingType rankingType, RankingLeagueType league, int placement)
        {
            // Only stores the values and displays nothing. AnimationStart reads all three, so Init
            // must come before it.
            RankingType = rankingType;
            RankingLeague = league;
            RankingPlacement = placement;
        }

        /// <summary>
        /// アニメーションを再生中かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsPlayingAnimation()
        {
            if (Animator != null)
            {
                // normalizedTime counts completed loops of the current state, so this stays true
                // until the state has played through once; 0.4 means 40% into the first pass.
                return (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            }
            return false;
        }
        /// <summary>
        /// 開始アニメーション中かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsOpningAnimation()
        {
            if (Animator != null)
            {
                // Compares full path hashes, which is why the hashes in InAnimationName include
                // the Base Layer prefix. The placement picks which in state counts: placement 5
                // checks 2nd10thIn.
                return (Animator.GetCurrentAnimatorStateInfo(0).fullPathHash == InAnimationName[GetAnimationIndex(RankingPlacement)]);
            }
            return false;
        }

        /// <summary>
        /// 順位からアニメーションインデックスを取得
        /// </summary>
        private int GetAnimationIndex(int placement)
        {
            // Groups placements as 1, 2 to 10, and everything else, so zero or negative placements
            // fall into the last group. Placement 10 shares the 2 to 10 animation, although
            // GetRankingRootIndex gives 10 its own display group.
            if (placement == 1)
            {
                return (int)AnimationIndex.Victory;
            }
            else if (2 <= placement && placement <= 10)
            {
                return (int)AnimationIndex.TenPlaceFromSecondPlace;
            }
            else
            { // 11位～
                return (int)AnimationIndex.HundredFromElevenPlace;
            }
        }

        /// <summary>
        /// ランキングアニメーションの開始処理
        /// </summary>
        public void AnimationStart()
        {
            // Leagues outside 1 to 7 do nothing at all: the object stays as it was and IsActive is
            // not set.
            if (0 < (int)RankingLeague && (int)RankingLeague <= 7)
            {
                IsActive = true;
                gameObject.SetActive(true);

                SetLeagueImage(RankingLeague);

                // タイトルロゴ
                for (int index = 0; index < RankingTitleRoot.SafeLength(); index++)
                {
                    if (RankingTitleRoot[index] != null)
                    {
                        bool isActive = index == RankingTypeIndex;
                        RankingTitleRoot[index].SetActive(isActive);
                    }
                }

                // ランキング順位
                int index_r = GetRankingRootIndex(RankingPlacement);
                // index_r picks the group: placement 42 gives NinetyNineFromElevenPlace, so only
                // RankingRoot[3] stays active.
                for (int index = 0; index < RankingRoot.SafeLength(); index++)
                {
                    if (RankingRoot[index] != null)
                    {
                        bool isActive = index == index_r;
                        RankingRoot[index].SetActive(isActive);
                    }
                }

                // Sets digit sprites only for placements that need them; 1, 10, and 100 or more
                // leave the images untouched.
                SetRankingPlacementNumber(RankingPlacement);

                // Starts the in state directly by hash: placement 1 plays 1stIn and placement 150
                // plays 11th100thIn.
                Animator.Play(InAnimationName[GetAnimationIndex(RankingPlacement)]);
            }
        }
        /// <summary>
        /// ランキングアニメーションの終了処理
        /// </summary>
        public void AnimationEnd()
        {
            // Deactivates at once without playing anything; EndAnimation is the call that plays
            // the out state.
            IsActive = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// アニメーションを終了
        /// </summary>
        public void EndAnimation()
        {
            // Uses the same placement grouping as the in state, so each group plays its matching
            // out state.
            int index = GetAnimationIndex(RankingPlacement);

            Animator.Play(OutAnimationName[index]);
        }

        /// <summary>
        /// リーグのイメージを設定
        /// </summary>
        private void SetLeagueImage(RankingLeagueType league)
        {
            if (RankingResultLeague != null)
            {
                // The sprite is ResourceManager's result image for the league; when
                // RankingResultLeague is unassigned, the league image is skipped.
                RankingResultLeague.sprite = ResourceManager.GetRankingLeagueImageResult(league);
            }
        }

        /// <summary> 順位からランキングの群を取得 </summary>
        private int GetRankingRootIndex(int placement)
        {
            // Five display groups: 1, 2 to 9, 10, 11 to 99, and everything else, which includes
            // 100 and above and any value below 1.
            if (placement == 1)
            {
                return (int)RankingRootIndex.Victory;
            }
            else if (2 <= placement && placement <= 9)
            {
                return (int)RankingRootIndex.NinePlaceFromSecondPlace;
            }
            else if (placement == 10)
            {
                return (int)RankingRootIndex.TenPlace;
            }
            else if (11 <= placement && placement <= 99)
            {
                return (int)RankingRootIndex.NinetyNineFromElevenPlace;
            }
            else
            {	// 100～
                return (int)RankingRootIndex.HundRedPlace;
            }
        }

        /// <summary> 順位の数値設定 </summary>
        private void SetRankingPlacementNumber(int placement)
        {
            // Only two ranges get digits; placement 1, 10, 100 and above, and values below 1
            // return without changing any sprite.
            if (placement == 1)
            {	// Do Nothing.
                return;
            }
            else if (2 <= placement && placement <= 9)
            {
                RankingNumSpriteOneCulumn.sprite = NumImage[placement];
            }
            else if (placement == 10)
            {	// Do Nothing.
                return;
            }
            else if (11 <= placement && placement <= 99)
            {
                // Splits the placement into digits: 37 gives one = 7 and ten = 3, so element 0
                // shows 7 and element 1 shows 3.
                int one = (placement % 10);
                int ten = (placement / 10);
                RankingNumSpriteTwoCulumn[0].sprite = NumImage[one];
                RankingNumSpriteTwoCulumn[1].sprite = NumImage[ten];
            }
            else
            {	// Do Nothing.
                return;
            }
        }
    }
}
