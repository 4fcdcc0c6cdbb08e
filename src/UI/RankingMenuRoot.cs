/*
 * Drives the home ranking screen: it switches between current and previous-period rankings, picks
 * an individual or team list through a two-slot tag bar, shows the player's league and group,
 * refreshes a remaining-time label, and manages a player balloon with a full-screen blocker.
 * ShowMenu sets the view type and tag availability, opens the individual list and enters Wait.
 * CloseMenu and OpenMenu park and restore that state, and HideMenu deactivates the object.
 * ChangeViewType calls ChangeRanking, which calls UpdateRankingGroup, and all three share
 * ViewRankingType and waitTime. RankingTagList finds slots by their list type, so ChangeViewType's
 * remapping decides what each slot opens.
 */
using Machikoro;
using UnityEngine;

namespace UI
{
  public class RankingMenuRoot : EngineBehaviour
  {
    //! ランキング画面のリスト.
    public RankingInfoList rankingList;

    //! ランキングをキューブでタグ切り替えを行うもの.
    public RankingTagList rankingTagList;

    //! リストアイテムのプレイヤー情報を表示するバルーン.
    public PlayerBalloonChoicesRoot balloonChoicesRoot;

    //! バルーンの位置.
    public RectTransform balloonRectTransform;

    //! バルーンが表示されたときに出す、外のボタンを非表示にするためのもの.
    public GameObject closeBalloonButton;

    //! 外のボタンを非表示にするためのもの.
    public RectTransform CloseBalloonButtonRect;

    //! 現在ランキング or 旧ランキングのセグメントタグ
    public ButtonTagControl TagControl;

    //! 現在ランキングの報酬表示
    public GameObject RewardInfoRoot;

    //! 旧ランキングのタイトル
    public GameObject OldRankingTitleRoot;

    //! リーグ・時間表示
    public RankingGroupMenu RankingGroupMenu;

    //! ランキング報酬表示オブジェクト
    public ButtonBase RankingRewardButton;

    //! ランキング画面のステート.
    private EState menuState;

    //! ランキング画面の前回のステートを保存するもの.
    private EState prebMenuState;

    //! 時間表示を更新するウェイト.
    private float waitTime;

    // 現在選択しているバルーン付きアイテム
    private RankingInfoListButton selectButton;

    /// <summary>
    /// Wait is the interactive state entered by ShowMenu, Hide is entered by CloseMenu, and Close
    /// is entered by HideMenu; IsEnd treats Close and End as finished.
    /// </summary>
    private enum EState
    {
      Close,
      Wait,
      Hide,
      End,
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Awake()
    {
      SetVisibleBalloon(false);
    }

    /// <summary>
    /// 毎フレーム実行.
    /// </summary>
    private void Update()
    {
      // 時間表示部分を更新.
      if (ViewRankingType == EViewType.CurrentRanking)
      {
        // UpdateTimeText throttles itself with waitTime, so calling it every frame rebuilds the
        // text only about every 15 seconds.
        UpdateTimeText();
      }

      #region バルーン関連
      // While the menu is hidden by CloseMenu or closed by HideMenu, scrolling leaves the balloon
      // as it is.
      if (menuState != EState.Wait)
      {
        return;
      }

      var balloon = balloonChoicesRoot;
      if (balloon == null)
      {
        return;
      }

      // リストがスクロールしていたらバルーンを消す
      if (balloon.IsVisible()
        && rankingList.IsScrolling)
      {
        // The balloon's position is set only by UpdateBalloonPosition, so it does not follow a
        // scrolling row; it is hidden instead.
        SetVisibleBalloon(false);
      }
      #endregion
    }

    /// <summary>
    /// Changed only by ChangeViewType; its default is CurrentRanking, the first enum member.
    /// </summary>
    public EViewType ViewRankingType { get; private set; }

    /// <summary>
    /// 入力の許可.
    /// </summary>
    public void SetEnableInput(bool enable)
    {
      rankingList.AllowInput = enable;
    }

    /// <summary>
    /// ステートを初期化.
    /// </summary>
    public void Reset()
    {
      // OpenMenu(false) silently restores prebMenuState when the menu is hidden and does nothing
      // otherwise; clearing waitTime makes the next UpdateTimeText call refresh the label at once.
      OpenMenu(false);
      waitTime = 0f;
    }

    /// <summary>
    /// 非表示かどうか.
    /// </summary>
    /// <returns></returns>
    public bool IsHide()
    {
      return (menuState == EState.Hide);
    }

    /// <summary>
    /// 表示状態へ.
    /// </summary>
    public void ShowMenu(bool hasTeam)
    {
      gameObject.SetActive(true);
      waitTime = 0f;

      // The old-ranking segment is enabled or disabled first. ChangeViewType then switches to the
      // current period, remapping the slots only if the old period was showing, and the individual
      // list is opened explicitly whichever slot was selected.
      UpdateRankingViewTypeButtonEnable();
      ChangeViewType(EViewType.CurrentRanking);
      UpdateTagEnable();
      
      ChangeRanking(RankingInfoListType.Individual);
      // prebMenuState is set to Wait as well, so a later CloseMenu/OpenMenu pair returns here.
      menuState = EState.Wait;
      prebMenuState = menuState;
    }

    /// <summary>
    /// ランキング選択ボタンをアクティブ化.
    /// </summary>
    public void UpdateRankingViewTypeButtonEnable()
    {
      var model = MachikoroClient.ViewModel;
      var indivisual = model.RankingIndividualLast;
      var team = model.RankingTeamLast;

      // チームランキングにはチームに参加しないと見れない
      var hasTese = MachikoroClient.ViewModel.IsJoinedTeam;
      // Team data counts only when the player is in a team, the last-period team record is
      // non-null and valid, and MyTeam has played.
      var hasTeamRank = hasTese &&
        team != null
        && team.IsValid
        && team.MyTeam != null
        && team.MyTeam.Ranking.State.HasPlayed();

      // && binds tighter than ||, so this reads as (a valid individual record that has played) or
      // hasTeamRank; either one enables the old-ranking segment.
      if (indivisual != null
        && indivisual.IsValid
        && indivisual.MyPlayer.Ranking.State.HasPlayed()
        || hasTeamRank)
      {
        // The EViewType value doubles as the TagControl tag index: 1 for OldRanking.
        TagControl.SetTagEnable((int)EViewType.OldRanking, true);
      }
      else
      {
        TagControl.SetTagEnable((int)EViewType.OldRanking, false);
      }
    }

    /// <summary>
    /// ランキングのタグがアクティブ化.
    /// </summary>
    public void UpdateTagEnable()
    {
      // The team tag needs a joined team and a MyTeam in the current team data. The old team tag
      // uses the last-period team data instead.
      var hasTese = MachikoroClient.ViewModel.IsJoinedTeam
        && MachikoroClient.ViewModel.RankingTeam != null
        && MachikoroClient.ViewModel.RankingTeam.MyTeam != null;

      // 現在のランキング
      if (ViewRankingType == EViewType.CurrentRanking)
      {
        // In the current period the individual tag is enabled unconditionally, and the team tag
        // follows hasTese.
        rankingTagList.SetTagEnableFromTagType(RankingInfoListType.Individual, true);
        rankingTagList.SetTagEnableFromTagType(RankingInfoListType.Team, hasTese);
      }


      // 旧ランキング
      else
      {
        var model = MachikoroClient.ViewModel;
        var indivisual = model.RankingIndividualLast;
        var team = model.RankingTeamLast;

        // These lookups are by type, so they find tags only after ChangeViewType has remapped the
        // slots to the Last types; an unmatched type is ignored.
        rankingTagList.SetTagEnableFromTagType(RankingInfoListType.IndividualLast, true);
        rankingTagList.SetTagEnableFromTagType(RankingInfoListType.TeamLast,
          model.IsJoinedTeam && team != null && team.MyTeam != null);
      }
    }

    /// <summary>
    /// メニューを開ける.
    /// </summary>
    public void OpenMenu(bool sound = true)
    {
      // Opening works only from Hide; in any other state nothing changes and no sound plays.
      if (menuState != EState.Hide)
      {
        return;
      }

      menuState = prebMenuState;

      if (sound)
      {
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
      }
    }

    /// <summary>
    /// メニューを閉じる.
    /// </summary>
    public void CloseMenu(bool sound = true)
    {
      // Repeated closes are ignored so that the saved state is not overwritten with Hide, which
      // would leave OpenMenu unable to leave Hide.
      if (menuState == EState.Hide)
      {
        return;
      }

      prebMenuState = menuState;

      menuState = EState.Hide;

      if (sound)
      {
        AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f);
      }
    }

    /// <summary>
    /// ランキング画面を非表示にする.
    /// </summary>
    public void HideMenu()
    {
      // Close is stored in both fields, so IsEnd returns true, and a later OpenMenu does nothing
      // because the state is not Hide.
      gameObject.SetActive(false);
      menuState = EState.Close;
      prebMenuState = menuState;
    }

    /// <summary>
    /// リストをランキングのリストに切り替え.
    /// </summary>
    /// <param name="rankingTag"></param>
    public void ChangeRanking(RankingInfoListType rankingTag)
    {
      // The tag is selected first, then the list is rebuilt and the league/group header is
      // refreshed for the same type.
      rankingTagList.SetCurrentTag(rankingTag);

      // リストを更新.
      UpdateRankingList(rankingTag);

      // リーグを更新.
      UpdateRankingGroup(rankingTag);

      // After both assignments, the button is interactable exactly when the view model reports
      // HasRanking.
      if (RankingRewardButton != null)
      {
        RankingRewardButton.interactable = !MachikoroClient.ViewModel.HasRanking;
        RankingRewardButton.interactable = MachikoroClient.ViewModel.HasRanking;
      }
    }

    /// <summary>
    /// 現在のランキングのリストのタグ種類を取得.
    /// </summary>
    /// <returns></returns>
    public RankingInfoListType GetCurrentTag()
    {
      return rankingTagList.GetCurrenTag();
    }

    /// <summary>
    /// バルーンの表示位置の更新.
    /// </summary>
    /// <param name="button"></param>
    public void UpdateBalloonPosition(RankingInfoListButton button)
    {
      // The selection is stored before the null checks, so passing null clears it.
      selectButton = button;

      if (selectButton == null
        || balloonChoicesRoot == null
        || balloonRectTransform == null)
      {
        return;
      }

      // 表示位置の更新.
      var pos = selectButton.transform.position;
      var balloonPos = balloonChoicesRoot.transform.position;
      var height = balloonRectTransform.rect.height;
      // Only y changes: the balloon is placed half its rect height above the row. For example, a
      // row at y 100 with a height of 80 gives y 140; x and z stay as they were.
      var y = pos.y + height * 0.5f;
      balloonChoicesRoot.transform.position = new Vector3(balloonPos.x, y, balloonPos.z);
    }

    /// <summary>
    /// バルーンの表示設定.
    /// </summary>
    /// <param name="visible"></param>
    public void SetVisibleBalloon(bool visible)
    {
      var balloon = balloonChoicesRoot;
      if (balloon == null)
      {
        return;
      }

      // The balloon shows or hides itself; the blocker below is skipped if either of its
      // references is missing.
      if (visible)
      {
        balloon.ShowMenu();
      }
      else
      {
        balloon.HideMenu();
      }

      // バルーン周辺外のオブジェクトのタップを無効にする
      if (closeBalloonButton != null
        && CloseBalloonButtonRect != null)
      {
        if (visible)
        {
          // Each time the balloon opens, the blocker is sized to the full virtual game screen and
          // placed at the origin, so taps outside the balloon land on it rather than on the
          // controls underneath.
          var width = Engine.ScreenManager.VirtualGameWidth;
          var height = Engine.ScreenManager.VirtualGameHeight;
          CloseBalloonButtonRect.sizeDelta = new Vector2(width, height);
          CloseBalloonButtonRect.position = new Vector3(0f, 0f, 0f);
        }

        closeBalloonButton.SetActive(visible);
      }
    }

    /// <summary>
    /// ランキング画面を終了するかどうかの判定.
    /// </summary>
    public bool IsEnd()
    {
      // A missing list counts as finished; otherwise only the Close and End states do.
      if (rankingList == null)
      {
        return true;
      }

      return (menuState == EState.Close)
        || (menuState == EState.End);
    }

    /// <summary>
    /// ランキングリストを更新する.
    /// </summary>
    /// <param name="rankingTag"></param>
    private void UpdateRankingList(RankingInfoListType rankingTag)
    {
      rankingList.Setup(RankingInfoList.ESceneType.Home, rankingTag);
    }

    /// <summary>
    /// 現在のランキング、旧ランキングの表示を切り替え
    /// </summary>
    /// <param name="type"></param>
    public void ChangeViewType( EViewType type )
    {
      // The segment tag and the reward and title roots are updated even when the type is
      // unchanged; the slot remapping below is not.
      if( TagControl != null )
      {
        TagControl.SetCurrentTag((int)type);
      }

      var oldType = ViewRankingType;
      ViewRankingType = type;

      if (RewardInfoRoot != null)
      {
        RewardInfoRoot.SetActive(type == EViewType.CurrentRanking);
      }
      if (OldRankingTitleRoot != null)
      {
        OldRankingTitleRoot.SetActive(type == EViewType.OldRanking);
      }

      // When the type is unchanged, for example ShowMenu on a view that is already current, the
      // slots keep their types and no list is reloaded here.
      if (oldType != type )
      {
        if (ViewRankingType == EViewType.CurrentRanking)
        {
          // Slot 0 holds the individual list and slot 1 the team list in both periods; only the
          // types swap between the live and Last variants.
          rankingTagList.SetTagType(0, RankingInfoListType.Individual);
          rankingTagList.SetTagType(1, RankingInfoListType.Team);
        }
        else
        {
          rankingTagList.SetTagType(0, RankingInfoListType.IndividualLast);
          rankingTagList.SetTagType(1, RankingInfoListType.TeamLast);
        }
        // This call must follow the remapping, because UpdateTagEnable finds tags by their new
        // types.
        UpdateTagEnable();

        if (type == EViewType.CurrentRanking)
        {
          // The same slot stays selected across the switch: if slot 0 was selected, the new
          // period's individual list opens; otherwise its team list opens.
          if( rankingTagList.GetRankingTag(0).IsSelected )
          {
            ChangeRanking(RankingInfoListType.Individual);
          }
          else
          {
            ChangeRanking(RankingInfoListType.Team);
          }
        }
        else
        {
          if (rankingTagList.GetRankingTag(0).IsSelected)
          {
            ChangeRanking(RankingInfoListType.IndividualLast);
          }
          else
          {
            ChangeRanking(RankingInfoListType.TeamLast);
          }
        }
      }
    }

    // リーグ、時間表示更新
    public void UpdateRankingGroup(RankingInfoListType rankingTag)
    {
      if (this.RankingGroupMenu == null)
      {
        return;
      }

      var model = MachikoroClient.ViewModel;
      // These values are shown when the matching ranking data is null: league D and group text
      // "-".
      Machikoro.RankingLeagueType league = RankingLeagueType.D;
      string groupIDText = "0000";
      string groupID = "-";

      switch (rankingTag)
      {
        case RankingInfoListType.Individual:
          if( model.RankingIndividual != null )
          {
            league  = model.RankingIndividual.MyPlayer.Ranking.League;
            // The custom numeric format "0000" pads to at least four digits, so group 7 shows as
            // 0007.
            groupID = model.RankingIndividual.MyPlayer.Ranking.GroupId.ToString(groupIDText);
          }
          break;
        case RankingInfoListType.Team:
          if (model.RankingTeam != null)
          {
            league = model.RankingTeam.MyTeam.Ranking.League;
            groupID = model.RankingTeam.MyTeam.Ranking.GroupId.ToString(groupIDText);
          }
          break;
        case RankingInfoListType.IndividualLast:
          if (model.RankingIndividualLast != null)
          {
            league = model.RankingIndividualLast.MyPlayer.Ranking.League;
            groupID = model.RankingIndividualLast.MyPlayer.Ranking.GroupId.ToString(groupIDText);
          }
          break;
        case RankingInfoListType.TeamLast:
          if (model.RankingTeamLast != null)
          {
            league = model.RankingTeamLast.MyTeam.Ranking.League;
            groupID = model.RankingTeamLast.MyTeam.Ranking.GroupId.ToString(groupIDText);
          }
          break;
      }

      this.RankingGroupMenu.SetGroup(league, groupID);

      if ( ViewRankingType == EViewType.CurrentRanking )
      {
        // Clearing waitTime makes UpdateTimeText refresh immediately for the new tab instead of
        // waiting out the 15-second interval.
        waitTime = 0f;
        UpdateTimeText();
      }
      else
      {
        // The time part is hidden in the old-period view.
        this.RankingGroupMenu.SetActiveTime(false);
      }
    }

    // 時間表示を更新
    public void UpdateTimeText()
    {
      if( this.RankingGroupMenu == null )
      {
        return;
      }

      // waitTime counts down by Engine.GameDeltaTime on each call. Once it reaches zero or below,
      // the label is rebuilt and the counter is reset to 15; at 60 frames per second, about 900
      // calls pass between refreshes.
      if (waitTime > 0f)
      {
        // ウェイト中は表示を更新しない.
        waitTime -= Engine.GameDeltaTime;
      }
      else
      {
        // 15秒ごとに残り時間を更新する.
        waitTime = 15f;

        // 開催時間を取得するための更新時間を取得.
        var model = MachikoroClient.ViewModel;
        var timeSpan = MachikoroClient.GetLastUpdateTimeSpan(model.CurrentRankingEndAt).TotalSeconds;

        // The time is shown only when a ranking exists and the span in seconds is not negative;
        // otherwise the time part is hidden.
        var isEnable = (model.HasRanking && timeSpan >= 0);
        this.RankingGroupMenu.SetActiveTime(isEnable);

        if (isEnable)
        {
          string remainedTime = MachikoroClient.GetRemainedTimeString(model.CurrentRankingEndAt);
          string timeText = ResourceManager.CommonTextTable.GetFormatText("RankingTime", remainedTime);

          this.RankingGroupMenu.UpdateTimeText(timeText);
        }
      }
    }

    /// <summary>
    /// The values double as TagControl tag indices, 0 and 1.
    /// </summary>
    public enum EViewType
    {
      CurrentRanking,   // 現在のランキング
      OldRanking,       // 旧ランキング
    }
  }

  /// <summary>
  /// A tab button that carries the list type it opens; RankingTagList.SetTagType changes that type
  /// at runtime.
  /// </summary>
  public class RankingTag : ButtonBase
  {
    //! 自分のランキングのリストタブのタイプ.
    public RankingInfoListType myTag;

    /// <summary>
    /// 現在のリストタグのタイプを取得.
    /// </summary>
    /// <returns></returns>
    public RankingInfoListType GetMyTag()
    {
      return myTag;
    }

    /// <summary>
    /// タブの種類を変更.
    /// </summary>
    /// <param name="type"></param>
    public void ChangeMyTag(RankingInfoListType type)
    {
      myTag = type;
    }

    /// <summary>
    /// タブが選択され際に実行.
    /// </summary>
    public void Selected()
    {
      // A tab that is already selected is left alone, so SetSelected(true) is not repeated.
      if (IsSelected == true)
      {
        return;
      }

      SetSelected(true);
    }
  }

  /// <summary>
  /// Holds the tab buttons and finds them by their current list type rather than by fixed position,
  /// so lookups follow any remapping made with SetTagType.
  /// </summary>
  public class RankingTagList : EngineBehaviour
  {
    public RankingTag[] TagList;
    private RankingInfoListType currentTag;

    //! 現在のランキングのリストタグ種類を取得.
    public RankingInfoListType GetCurrenTag()
    {
      return currentTag;
    }

    //! 現在のリストタグを設定.
    public void SetCurrentTag(RankingInfoListType tagType)
    {
      // 現在のタグを選択状態にする.
      currentTag = tagType;
      var index = GetTagIndexFromType(tagType);

      // A type with no tab gives index -1, for which GetRankingTag returns null, so nothing is
      // selected; currentTag is still updated.
      var tag = GetRankingTag(index);
      if (tag != null)
      {
        // 末尾に移動して、現在のタグが一覧の一番上に表示されるようにする.
        tag.transform.SetAsLastSibling();
        tag.Selected();
      }
    }

    /// <summary>
    /// 指定のタブのタイプを変更.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="tagType"></param>
    public void SetTagType(int index, RankingInfoListType tagType)
    {
      if (TagList == null)
      {
        return;
      }

      // The index is not range-checked here, so it must lie within TagList and point to a non-null
      // entry.
      TagList[index].ChangeMyTag(tagType);
    }

    /// <summary>
    /// タブのコンポーネントを返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public RankingTag GetRankingTag(int index)
    {
      // Out-of-range indices, including -1 from a failed type lookup, yield null.
      if (TagList == null || index < 0 || index >= TagList.Length)
      {
        return null;
      }

      return TagList[index];
    }

    /// <summary>
    /// エンティティリストの中から、指定のタイプのもののインデックスを取得.
    /// </summary>
    /// <param name="tagType"></param>
    private int GetTagIndexFromType(RankingInfoListType tagType)
    {
      if (TagList == null)
      {
        return -1;
      }

      for (int i = 0; i < TagList.Length; ++i)
      {
        if( TagList[i] == null )
        {
          continue;
        }

        // Returns the first match and skips null entries; -1 means no tab carries the type.
        if( TagList[i].GetMyTag() == tagType )
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// タグのアクティブ化。
    /// </summary>
    /// <param name="tagType"></param>
    /// <param name="isEnable"></param>
    public void SetTagEnableFromTagType(RankingInfoListType tagType, bool isEnable)
    {
      // An unknown type maps to -1, which SetTagEnable treats as a no-op.
      var tagIndex = GetTagIndexFromType(tagType);
      SetTagEnable(tagIndex, isEnable);
    }

    /// <summary>
    /// タグのアクティブ化。
    /// </summary>
    /// <param name="tagIndex"></param>
    /// <param name="isEnable"></param>
    public void SetTagEnable(int tagIndex, bool isEnable)
    {
      var tag = GetRankingTag(tagIndex);
      if (tag != null)
      {
        tag.interactable = isEnable;
      }
    }

    /// <summary>
    /// タグがアクティブかどうかを取得.
    /// </summary>
    /// <param name="tagType"></param>
    public bool GetTagEnableFromTagType(RankingInfoListType tagType)
    {
      var tagIndex = GetTagIndexFromType(tagType);
      var tag = GetRankingTag(tagIndex);
      if (tag != null)
      {
        return tag.interactable;
      }

      return false;
    }

    private void Awake()
    {
    }

    private void Update()
    {
    }
  }
}
