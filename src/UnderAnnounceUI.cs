/*
 * Shows and hides an announcement panel on this GameObject using Animator clips and a small state
 * field. Awake caches the object and hides it. Open activates it, plays the open clip and moves to
 * Stay on the next Update. Close plays the end clip, and once EndAnimationEnd is called the next
 * Update hides the object and returns to None. A special flag picks the staySpecial clip after the
 * open animation or switches between stay clips while staying, and SetText writes into the first
 * child Text whose name contains "Text".
 */
using UnityEngine;
using UnityEngine.UI;

public class UnderAnnounceUI : EngineBehaviour
{
    enum EState
    {
        None = 0,       //	無し.
        Open = 1,       //	出現中.
        Stay = 2,       //	表示維持中.
        Close = 3,       //	消えるのを待つ
        End = 4,        //  完了
    };

    private GameObject annouceRoot = null;
    /// <summary>
    /// Starts at None, and IsOpened is true from Open until the End state has been processed.
    /// </summary>
    EState state;

    private bool isSpecial;

    /// <summary>
    /// The full-path hashes are computed once and passed to Animator.Play.
    /// </summary>
    static readonly int AnimationNameHash_open = Animator.StringToHash("Base Layer.open");
    static readonly int AnimationNameHash_end = Animator.StringToHash("Base Layer.end");
    static readonly int AnimationNameHash_staySpecial = Animator.StringToHash("Base Layer.staySpecial");
    static readonly int AnimationNameHash_stay = Animator.StringToHash("Base Layer.stay");

    // 開いていたらtrue
    public bool IsOpened()
    {
        return state != EState.None;
    }

    // テキストを変更する
    public void SetText(string text)
    {
        if (annouceRoot == null) {
            return;
        }

        Text dataText = GetTextData("Text");
        if (dataText == null) {
            return;
        }

        dataText.text = text;
    }

    // 開く
    public void Open(bool special = false)
    {
        // Before Awake has run the root is null, so every public method returns without doing
        // anything.
        if (annouceRoot == null) {
            return;
        }

        // The object is activated before Play because an inactive object's Animator does not run.
        SetVisible(true);

        // 開始アニメーション
        state = EState.Open;

        Animator animator = annouceRoot.GetComponent<Animator>();
        if (animator != null ) {
            animator.Play(AnimationNameHash_open);
        }

        // OpenAnimationEnd reads this flag to decide whether to switch to staySpecial.
        isSpecial = special;
    }

    // 閉じる
    public void Close()
    {
        if (annouceRoot == null)
        {
            return;
        }

        state = EState.Close;

        Animator animator = annouceRoot.GetComponent<Animator>();
        if (animator != null ) {
            animator.Play(AnimationNameHash_end);
        }
    }

    /// 特別
    public void SetSpecial(bool special)
    {
        if(annouceRoot == null)
        {
            return;
        }

        // Outside Stay only the flag is recorded, e.g. SetSpecial(true) during Open takes effect
        // when OpenAnimationEnd runs. An unchanged flag restarts nothing.
        if(state == EState.Stay && isSpecial != special)
        {
            Animator animator = annouceRoot.GetComponent<Animator>();
            if(animator != null)
            {
                if(special)
                {
                    animator.Play(AnimationNameHash_staySpecial);
                }
                else
                {
                    animator.Play(AnimationNameHash_stay);
                }
            }
        }
        isSpecial = special;
    }


	// Use this for initialization
    void Awake ()
    {
        this.annouceRoot = this.transform.gameObject;

        // Hiding the object also stops Unity from calling Update until Open activates it again.
        SetVisible(false);
    }

	// Update is called once per frame
    void Update ()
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
            // Hides and resets to None in the same frame, after which Update stops running while
            // the object is inactive.
            SetVisible(false);
            state = EState.None;
            break;
        }
	}


    // 表示設定
    public void SetVisible(bool visible)
    {
        if(annouceRoot == null)
        {
            return;
        }

        annouceRoot.SetActive(visible);

    }


    //  表示中.
    private void ExecOpen()
    {
        if (annouceRoot == null)
        {
            return;
        }

        // Open lasts exactly one Update, and animation progress is not checked.
        state = EState.Stay;
    }

    //  表示維持中.
    private void ExecStay()
    {
        if (annouceRoot == null)
        {
            return;
        }
    }

    //  消去待ち.
    private void ExecClose()
    {
        if (annouceRoot == null)
        {
            return;
        }

    }

    // アニメーション終了
    void OpenAnimationEnd()
    {
        if(isSpecial == true)
        {
            Animator animator = annouceRoot.GetComponent<Animator>();
            if(animator != null)
            {
                animator.Play(AnimationNameHash_staySpecial);
            }
        }
    }

    // アニメーション終了
    void EndAnimationEnd()
    {
        // Only sets End, and the hide happens in the next Update.
        state = EState.End;
    }

    //------------------------------
    // テキスト設定取得
    //------------------------------
    private Text GetTextData(string objName)
    {
        if(annouceRoot == null)
        {
            return null;
        }

        // The parameterless GetComponentsInChildren skips inactive objects and includes the root
        // itself. The first match in hierarchy order wins, so "Text" matches any name that
        // contains it, such as "InfoText".
        Text[] texts = annouceRoot.GetComponentsInChildren<Text>();
        if(texts == null)
        {
            return null;
        }

        for (int  i = 0; i < texts.Length; i++)
        {
            if( texts[i].gameObject.name.Contains(objName) == true)
            {
                return texts[i];
            }
        }

        return null;

    }
}
