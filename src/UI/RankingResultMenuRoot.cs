/*
 * Presents the end-of-period ranking result: title, category, final rank, a message, the reward
 * icons and the previous period's list. Awake builds one reward icon per anchor and hides the OK
 * button. StartRankingResult fills every field from the ranking type, placement and rank data,
 * then plays a sound and the In clip, and Wait reveals the OK button. StartClose plays the Out
 * clip and HideMenu deactivates the object; currentState records progress through None, StartOpen,
 * Opening and Wait.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
  /// <summary>
  /// ランキング結果画面のルート.
  /// </summary>
  public class RankingResultMenuRoot : EngineBehaviour
  {
    //! タイトル
    public Text Title;

    //! 種類タイプ
    public Text RankingTypeName;

    //! リスト.
    public RankingInfoList RankingList;

    //! 最終ランキング.
    public Text RankingRank;

    //! ランキングの情報.
    public Text RankingInfo;

    //! 決定ボタン.
    public ButtonBase OkButton;

    public Animator Animator;

    public GameObject[] ItemIconPos;
    public GameObject ItemIconPrefab;

    /// <summary>
    /// Rebuilt in Awake with one entry per ItemIconPos anchor, so any array set in the inspector is
    /// replaced.
    /// </summary>
    public RankingRewardListItemIcon[] ItemIcons;

    private State currentState;
    private int RankingPlacement = 0;

    /// <summary>
    /// 待ち時間.
    /// </summary>
    private float closedWait;

    private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");

    /// <summary>
    /// ランキング報酬アイコンの初期化.
    /// </summary>
    private void Awake()
    {
      if( OkButton != null )
      {
        OkButton.gameObject.SetActive(false);
      }

      ItemIcons = new RankingRewardListItemIcon[ItemIconPos.Length];
      for (int i = 0; i < ItemIcons.Length; ++i)
      {
        if (ItemIcons[i] == null)
        {
          var icon = InstantiatePrefab(ItemIconPrefab, ItemIconPos[i]);
          icon.transform.localPosition = new Vector3(0f, 0, 0);
          icon.transform.localScale = new Vector3(1f, 1f, 1f);
          // The icon component is searched for in inactive children too, then hidden until
          // StartRankingResult fills it.
          ItemIcons[i] = icon.GetComponentInChildren<RankingRewardListItemIcon>(true);
          ItemIcons[i].HideMenu();
        }
      }

      RegisterButtons(this.gameObject);
    }

    /// <summary>
    /// 毎フレーム実行.
    /// </summary>
    private void Update()
    {
      // A frame in which Escape is released skips the state update.
      if( InputManager.GetKeyUp(KeyCode.Escape) )
      {
        return;
      }

      switch( currentState )
      {
        case State.StartOpen:
          {
            // The StartOpen state set by StartRankingResult becomes Opening on the next frame.
            this.currentState = State.Opening;
            break;
          }

        case State.Opening:
          {
            // オープンアニメーション中
            if (IsPlayingAnimation())
              break;
          }

          break;

        case State.Wait:
          break;
      }
    }

    /// <summary>
    /// ランキング結果画面表示.
    /// </summary>
    public void ShowMenu()
    {
      this.gameObject.SetActive(true);
      // Showing resets the state to None; content and animation start only with
      // StartRankingResult.
      this.currentState = State.None;
    }

    /// <summary>
    /// ランキング結果画面の非表示.
    /// </summary>
    public void HideMenu()
    {
      this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 非表示アニメションを開始.
    /// </summary>
    public void StartClose()
    {
      //アニメーション開始.
      Animator.Play(AnimationNameHash_Out);
    }

    /// <summary>
    /// 待ち時間経過した時点でこのメソッドだコール.
    /// </summary>
    public void StartRankingResult(RankingType type, RankingLeagueType league, int placement, RankingRankData data)
    {
      this.RankingPlacement = placement;

      if (RankingList != null)
      {
        // リストを生成.
        RankingInfoListType listType = RankingInfoListType.Individual;
        // Individual and Team map to their Last list types; any other type keeps the Individual
        // default.
        switch (type)
        {
          case RankingType.Individual:
            listType = RankingInfoListType.IndividualLast;
            break;
          case RankingType.Team:
            listType = RankingInfoListType.TeamLast;
            break;
        }
        RankingList.Setup(RankingInfoList.ESceneType.Result, listType);
      }

      if (Title != null)
      {
        switch (type)
        {
          case RankingType.Individual:
            Title.text = ResourceManager.CommonTextTable.GetText("RankingResultTitle01");
            break;
          case RankingType.Team:
            Title.text = ResourceManager.CommonTextTable.GetText("RankingResultTitle02");
            break;
        }
      }

      if (RankingTypeName != null)
      {
        switch (type)
        {
          case RankingType.Individual:
            RankingTypeName.text = ResourceManager.CommonTextTable.GetText("Global");
            break;
          case RankingType.Team:
            RankingTypeName.text = ResourceManager.CommonTextTable.GetText("TeamTitle");
            break;
        }
      }

      if (RankingRank != null)
      {
        // A placement of 1 or more is shown as a rank; 0 or below uses the out-of-rank text.
        if (placement >= 1)
        {
          RankingRank.text = ResourceManager.CommonTextTable.GetFormatText("RankingResultRank", placement);
        }
        else
        {
          RankingRank.text = ResourceManager.RewardTextTable.GetFormatText("OutOfRank");   //圏外
        }
      }

      // 報酬アイテム表示
      if (data != null)
      {
        // Icons beyond the reward count are hidden, and rewards beyond the icon count are not
        // shown; for example, 2 rewards with 4 icons show icons 0 and 1 only.
        int iconCount = data.rewards.SafeLength();
        for (int i = 0; i < ItemIcons.SafeLength(); ++i)
        {
          if (i < iconCount)
          {
            ItemIcons[i].ShowMenu();
            ItemIcons[i].SetImage(data.rewards[i]);
          }
          else
          {
            ItemIcons[i].HideMenu();
          }
        }
      }

      if (RankingInfo != null)
      {
        RankingInfo.text = GetRankingPlacementText(type, placement);    //おめでとうございます
      }

      if( OkButton != null )
      {
        // The OK button stays hidden during the intro until Wait reveals it.
        OkButton.gameObject.SetActive(false);
      }

      // Placement 1 plays SE_77, and so does 0 or below; every other placement plays SE_02.
      if (placement <= 1)
      {
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_77, 1f);
      }
      else if (placement <= 10)
      {
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1f);
      }
      else
      {
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1f);
      }

      // The state is set before the In clip starts, so Update's StartOpen step runs on the next
      // frame.
      this.currentState = State.StartOpen;
      Animator.Play(AnimationNameHash_In);
    }

    /// <summary>
    /// アニメーション中かどうかの判定.
    /// </summary>
    /// <returns></returns>
    public bool IsPlayingAnimation()
    {
      // BIコンポーネントが取得できてない.
      if (Animator == null)
      {
        return false;
      }

      // アニメーション終了判定.
      if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
      {
        // 再生中.
        return true;
      }
      else
      {
        // 再生中でない.
        return false;
      }
    }

    /// <summary>
    /// ウェイト.
    /// </summary>
    public void Wait()
    {
      if (OkButton != null)
      {
        OkButton.gameObject.SetActive(true);
      }

      this.currentState = State.Wait;
    }

    /// <summary>
    /// ランキング順位のテキストを取得.
    /// </summary>
    /// <param name="placement"></param>
    /// <returns></returns>
    public string GetRankingPlacementText(RankingType type, int placement)
    {
      switch (type)
      {
        case RankingType.Individual:
          // For individual rankings, 1st gets RankingResultInfo01, 2nd and 3rd get
          // RankingResultInfo02 with the placement inserted, and anything else, including out of
          // rank, gets RankingResultInfo03.
          if (placement == 1)
          {
            return ResourceManager.CommonTextTable.GetText("RankingResultInfo01");
          }
          else if (placement >= 2 && placement <= 3)
          {
            return ResourceManager.CommonTextTable.GetFormatText("RankingResultInfo02", placement);
          }
          else
          {
            return ResourceManager.CommonTextTable.GetText("RankingResultInfo03");
          }
        // Team results have no third message: any placement other than 1, such as 7 or 0, uses
        // RankingResultInfo02 with the number inserted.
        case RankingType.Team:
          if (placement == 1)
          {
            return ResourceManager.CommonTextTable.GetText("RankingResultInfo01");
          }
          else
          {
            return ResourceManager.CommonTextTable.GetFormatText("RankingResultInfo02", placement);
          }
        default:
          // Any other ranking type gets an empty message.
          return String.Empty;
      }
    }

    private enum State
    {
      None,
      StartOpen,
      Opening,
      Wait
    }
  }
}
