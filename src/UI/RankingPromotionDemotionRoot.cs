/*
 * Plays the league-change animation for a ranking result. Init compares the old and new leagues
 * and places their images in the top and bottom slots; StartMainAnimation activates the object and
 * plays the promotion or demotion intro; EndAnimation plays the matching outro. Callers poll
 * IsPlayingAnimation to learn when a clip has finished, and Init must run first because
 * IsPromotion chooses the clip.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
  /// <summary>
  /// リーグランク推移部分.
  /// </summary>
  public class RankingPromotionDemotionRoot : EngineBehaviour
  {
    public enum PlayAnimation
    {
      In,
      Out,
    }

    /// <summary>
    /// Each array is indexed by PlayAnimation: In is 0 and Out is 1.
    /// </summary>
    private static readonly int[] RankingPromotionAnimeName =
    {
      Animator.StringToHash("Base Layer.RankingPromotionIn"),
      Animator.StringToHash("Base Layer.RankingPromotionOut"),
    };

    private static readonly int[] RankingDemotionAnimeName =
    {
      Animator.StringToHash("Base Layer.RankingDemotionIn"),
      Animator.StringToHash("Base Layer.RankingDemotionOut"),
    };

    private static readonly int[] RakingNewLeagueAnimeName =
    {
      Animator.StringToHash("Base Layer.RakingNewLeagueIn"),
      Animator.StringToHash("Base Layer.RankingNewLeagueOut"),
    };

    public Animator Animator;
    public Sprite[] LeagueImage;
    public Image TopLeague;
    public Image BottomLeague;
    public bool IsPromotion = false;

    public Image MiddleLeague;

    public void Init(RankingLeagueType oldLeague, RankingLeagueType nowLeague)
    {
      // Promotion means the new league's enum value is greater; equal leagues take the demotion
      // branch.
      IsPromotion = oldLeague < nowLeague;
      
      // Either way, TopLeague gets the league with the greater or equal enum value and
      // BottomLeague gets the other.
      if (IsPromotion)
      {
        TopLeague.sprite = ResourceManager.GetRankingLeagueImage(nowLeague);
        BottomLeague.sprite = ResourceManager.GetRankingLeagueImage(oldLeague);
      }
      else
      {
        TopLeague.sprite = ResourceManager.GetRankingLeagueImage(oldLeague);
        BottomLeague.sprite = ResourceManager.GetRankingLeagueImage(nowLeague);
      }

      // MiddleLeague refers to whichever image shows nowLeague: the top one on promotion, the
      // bottom one otherwise.
      MiddleLeague = (IsPromotion) ? TopLeague : BottomLeague;
   }

    /// <summary>
    /// 昇格アニメーションの開始.
    /// </summary>
    public void StartMainAnimation()
    {
      this.gameObject.SetActive(true);
      var hash = (IsPromotion) ? RankingPromotionAnimeName[(int)PlayAnimation.In] : RankingDemotionAnimeName[(int)PlayAnimation.In];
      Animator.Play(hash);
    }

    /// <summary>
    /// 昇格アニメーション終了.
    /// </summary>
    public void EndAnimation()
    {
      var hash = (IsPromotion) ? RankingPromotionAnimeName[(int)PlayAnimation.Out] : RankingDemotionAnimeName[(int)PlayAnimation.Out];
      Animator.Play(hash);
    }

    /// <summary>
    /// アニメーション中かどうかの判定.
    /// </summary>
    /// <returns></returns>
    public bool IsPlayingAnimation()
    {
      // BIコンポーネントが取得できてない.
      if (Animator != null)
      {
        // アニメーション終了判定.
        return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
      }

      // Without an Animator nothing can be playing, so this reports finished; with one, layer 0
      // counts as playing while its normalized time is below 1.
      return false;
    }

    public void SetActive(bool isActive)
    {
      this.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Maps D through SSS to 0 through 6, so A gives 3; None and any unlisted value fall back to 1.
    /// </summary>
    private int GetRankingImageIndex(RankingLeagueType rank)
    {
      var result = 1;
      switch (rank)
      {
        case RankingLeagueType.None:
          break;
        case RankingLeagueType.D:
          result = 0;
          break;
        case RankingLeagueType.C:
          result = 1;
          break;
        case RankingLeagueType.B:
          result = 2;
          break;
        case RankingLeagueType.A:
          result = 3;
          break;
        case RankingLeagueType.S:
          result = 4;
          break;
        case RankingLeagueType.SS:
          result = 5;
          break;
        case RankingLeagueType.SSS:
          result = 6;
          break;
        default:
          break;
      }

      return result;
    }
  }
}
