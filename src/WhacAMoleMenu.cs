/*
 * Controls a score and time panel on this GameObject with an open, stay and close cycle driven by
 * Animator clips and a state field. Awake caches the object and hides it. Open activates it and
 * plays start, the next Update moves to Stay, and Close plays end. After EndAnimationEnd, the next
 * Update hides the panel and returns to None. SetScore and SetTime write integers into child Text
 * objects found by name, and StartNearEnd and EndNearEnd switch between the nearEnd and stay clips
 * while updating the flag that IsNearEnd reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhacAMoleMenu : EngineBehaviour
{
    enum EState
    {
        None = 0,       //	無し.
        Open = 1,       //	出現中.
        Stay = 2,       //	表示維持中.
        Close = 3,       //	消えるのを待つ
        End = 4,        //  完了
    };

    private GameObject menuRoot = null;
    EState state;

    /// <summary>
    /// Open resets this to false, so a new round never starts in the near-end look.
    /// </summary>
    private bool isNearTime = false;        // 終わりまであと少し

    /// <summary>
    /// Hashes of full state paths, computed once for Animator.Play.
    /// </summary>
    static readonly int AnimationNameHash_nearEnd = Animator.StringToHash("Base Layer.nearEnd");
    static readonly int AnimationNameHash_stay = Animator.StringToHash("Base Layer.stay");
    static readonly int AnimationNameHash_start = Animator.StringToHash("Base Layer.start");
    static readonly int AnimationNameHash_end = Animator.StringToHash("Base Layer.end");

    // 開いていたらtrue
    public bool IsOpened()
    {
        return state != EState.None;
    }

    // スコアを変更する
    public void SetScore(int score)
    {
        if (menuRoot == null)
        {
            return;
        }

        // Matched by substring, so the first active child whose name contains "scoreText" is used.
        Text dataText = GetTextData("scoreText");
        if (dataText == null)
        {
            return;
        }

        // Written with plain ToString, e.g. 1234 appears as "1234".
        string scoreText = score.ToString();

        dataText.text = scoreText;
    }

    // 時間を変更する
    public void SetTime(int time)
    {
        if (menuRoot == null)
        {
            return;
        }

        // Same lookup as SetScore but for "timeText", so e.g. 9 appears as "9".
        Text dataText = GetTextData("timeText");
        if (dataText == null)
        {
            return;
        }

        string timeText = time.ToString();

        dataText.text = timeText;
    }

    // もうすぐ終了
    public void StartNearEnd()
    {
        if (menuRoot == null)
        {
            return;
        }

        // The flag is set even when there is no Animator, so IsNearEnd reflects the calls made
        // rather than the clip that is playing.
        isNearTime = true;

        Animator animator = menuRoot.GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play(AnimationNameHash_nearEnd);
        }
    }

    public void EndNearEnd()
    {
        if (menuRoot == null)
        {
            return;
        }

        isNearTime = false;

        Animator animator = menuRoot.GetComponent<Animator>();
        if (animator != null)
        {
            // Switches back to the stay clip whatever the current state is.
            animator.Play(AnimationNameHash_stay);
        }

    }

    public bool IsNearEnd()
    {
        return isNearTime;
    }

    // 開く
    public void Open()
    {
        if (menuRoot == null)
        {
            return;
        }

        // Activated first so the Animator is running when start is played.
        SetVisible(true);

        isNearTime = false;

        // 開始アニメーション
        state = EState.Open;

        Animator animator = menuRoot.GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play(AnimationNameHash_start);
        }
    }

    // 閉じる
    public void Close()
    {
        if (menuRoot == null)
        {
            return;
        }

        state = EState.Close;

        Animator animator = menuRoot.GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play(AnimationNameHash_end);
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Every public method checks this field, so calls made before Awake do nothing.
        this.menuRoot = this.transform.gameObject;

        // Inactive objects receive no Update, so the state machine only runs between Open and the
        // End hide.
        SetVisible(false);
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case EState.Open:
                ExecOpen();
                break;

            case EState.Stay:
                ExecStay();
                break;

            case EState.Close:
                ExecClose();
                break;
            case EState.End:
                SetVisible(false);
                state = EState.None;
                break;
        }
    }


    // 表示設定
    public void SetVisible(bool visible)
    {
        if (menuRoot == null)
        {
            return;
        }

        menuRoot.SetActive(visible);

    }


    //  表示中.
    private void ExecOpen()
    {
        if (menuRoot == null)
        {
            return;
        }

        // Open lasts a single Update before moving to Stay.
        state = EState.Stay;
    }

    //  表示維持中.
    private void ExecStay()
    {
        if (menuRoot == null)
        {
            return;
        }
    }

    //  消去待ち.
    private void ExecClose()
    {
        if (menuRoot == null)
        {
            return;
        }

    }

    //------------------------------
    // テキスト設定取得
    //------------------------------
    private Text GetTextData(string objName)
    {
        if (menuRoot == null)
        {
            return null;
        }

        // The parameterless overload skips inactive children and includes the root itself.
        Text[] texts = menuRoot.GetComponentsInChildren<Text>();
        if (texts == null)
        {
            return null;
        }

        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i].gameObject.name.Contains(objName) == true)
            {
                return texts[i];
            }
        }

        return null;

    }

    // アニメーション終了
    void EndAnimationEnd()
    {
        // Only sets End. Update hides the panel on the next frame, after which IsOpened returns
        // false.
        state = EState.End;
    }
}
