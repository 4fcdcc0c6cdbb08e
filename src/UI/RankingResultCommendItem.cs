/*
 * Shows one commendation item badge, plays its intro, and closes itself after the clip finishes.
 * ShowMenu activates the object, enables only the child matching the item type, and enters Opened.
 * Update then waits for the clip, calls StartClose to play the outro and enter Closing, and once
 * that clip ends deactivates the object and returns to None, which IsClose reports.
 */
using UnityEngine;

namespace UI
{
  /// <summary>
  /// ランキング表彰ボーナス.
  /// </summary>
  public class RankingResultCommendItem : EngineBehaviour
  {
    public enum ItemType
    {
      First,
      Second,
      Third,
      Forth,
    }

    public GameObject[] ItemList;
    public Animator Animator;

    // 表彰アイテム
    public ItemType CurrentType { get; private set; }
    /// <summary>
    /// True after Awake and after the close sequence finishes, since both go through HideMenu.
    /// </summary>
    public bool IsClose { get { return this.currentState == State.None; } }

    private State currentState;

    private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
    private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
    private enum State
    {
      None,
      StartOpen,
      Opened,
      CloseStart,
      Closing   
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Awake()
    {
      HideMenu();
    }

    /// <summary>
    /// 毎フレーム実行
    /// </summary>
    private void Update()
    {
      switch (currentState)
      {
        // StartOpen and CloseStart each advance one step per frame, to Opened and Closing
        // respectively.
        case State.StartOpen:
          {
            this.currentState = State.Opened;
          }
          break;

        case State.Opened:
          {
            // オープンアニメーション中
            if (IsPlayingAnimation())
              break;

            // The open phase ends as soon as the In clip is done; closing starts with no hold
            // time.
            StartClose();
          }
          break;

        case State.CloseStart:
          {
            this.currentState = State.Closing;
            break;
          }

        case State.Closing:
          {
            if (this.IsPlayingAnimation())
              break;

            this.HideMenu();
            this.currentState = State.None;
          }
          break;
      }
    }

    /// <summary>
    /// 系統表彰ボーナス画面の表示.
    /// </summary>
    public void ShowMenu(ItemType itemType)
    {
      this.gameObject.SetActive(true);

      if( Animator != null )
      {
        Animator.Play(AnimationNameHash_In);
      }

      CurrentType = itemType;
      // 各アイテムの表示のON/OFF切り替え
      if (ItemList != null)
      {
        for (int i = 0; i < ItemList.Length; ++i)
        {
          // Only the entry whose index equals the enum value stays active; for example, Third
          // activates ItemList[2].
          ItemList[i].SetActive((int)itemType == i);
        }
      }

      currentState = State.Opened;
    }

    /// <summary>
    /// 系統表彰ボーナスアニメーション終了.
    /// </summary>
    public void StartClose()
    {
      // An inactive item does not start closing and keeps its current state.
      if (!this.gameObject.activeSelf)
        return;

      if (Animator != null)
      {
        Animator.Play(AnimationNameHash_Out);
      }

      this.currentState = State.Closing;
    }

    /// <summary>
    /// 系統表彰ボーナス画面を非表示にする.
    /// </summary>
    public void HideMenu()
    {
      this.gameObject.SetActive(false);
      this.currentState = State.None;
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
  }
}
