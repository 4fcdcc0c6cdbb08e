/*
 * Runs the popup where the player enters or changes a profile name. Show activates the object,
 * seeds the field, attaches an InputTextChecker if there is none, toggles the back-button groups,
 * and fills the title and detail text for either the title scene or a later name change.
 * SetTextLength must run before Show, because both the detail text and OnEndEdit read the stored
 * min and max, which stay 0 until set. Reading InputName cleans and truncates the text and writes
 * it back, so the field shows exactly what the caller receives. Open and close animations are
 * started on demand and polled through IsPlayingAnimation.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 名前入力メニュー.
/// </summary>
public class InputNameMenu : EngineBehaviour
{
	private readonly static int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
    private readonly static int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

	//---------------------
    public Canvas Canvas;
    public InputField InputField;
	public GameObject[] BackButton;			// 閉じるボタンの表示非表示用
	public GameObject CanBackButtonGroup;	// 閉じるボタンを扱えるときのオブジェクトグループ
	public GameObject DisableBackButtonGroup;// 閉じるボタンを扱えないときのオブジェクトグループ
	public Animator Animator;

	// タイトル/詳細
	public Text TitleText;
	public Text DetaileText;
	//---------------------


	/// <summary>
    /// 表示しているか
    /// </summary>
    public bool IsPlaying
    {
        // Reflects the Canvas component's enabled flag, which ShowMenu and HideMenu leave
        // untouched since they only toggle the GameObject.
        get { return Canvas.enabled; }
    }


    /// <summary>
    /// 入力された名前の取得.
    /// </summary>
    /// <value>The name of the input.</value>
	public string InputName {
		get
        {
			// Drops every character in the not-allowed list, trims half- and full-width spaces at
			// both ends, then cuts to MaxNameLength; e.g. " ab " with a limit of 1 becomes "a",
			// and that value is written back to the field too.
			var inputText = InputField.text;
			inputText = InputTextChecker.ToLimitText( inputText );
			inputText = InputTextChecker.ToLimitNumText( inputText, MachikoroClient.GameConfig.MaxNameLength );
			InputField.text = inputText;
            return inputText;
		}
		private set
		{
			InputField.text = value;
		}
	}


    /// <summary>
    /// 表示開始
    /// </summary>
	public void Show (string defaultName, bool canBack, bool isTitleScene)
	{
		ShowMenu();

        // The field accepts ten times the name limit (a limit of 8 lets 80 characters in), leaving
        // the real cut to the InputName getter.
        InputField.characterLimit = MachikoroClient.GameConfig.MaxNameLength * 10;
		InputName = defaultName;

		var inputObject = InputField.gameObject;
		// Checking for an existing checker keeps repeated Show calls from stacking components; the
		// General type only stores the type, so calling it works before the checker's Start has
		// cached its InputField.
		if (inputObject.GetComponent<InputTextChecker>() == null)
		{
			inputObject.AddComponent<InputTextChecker>();
			var checker = inputObject.GetComponent<InputTextChecker>();
			if ( checker != null )
			{
				checker.SetCheckType( InputTextChecker.CheckType.General );
			}
		}

		if (BackButton != null)
		{
			for (int i=0; i<BackButton.Length; i++)
			{
				BackButton[i].SetActive(canBack);
			}
		}
		if ( CanBackButtonGroup != null )
		{
			CanBackButtonGroup.SetActive( canBack );
		}
		if ( DisableBackButtonGroup != null )
		{
			DisableBackButtonGroup.SetActive( !canBack );
		}

		if ( isTitleScene )
		{
			if(TitleText != null && DetaileText != null)
			{
				TitleText.text = ResourceManager.CommonTextTable.GetText("ProfileNameInputTitle");
				DetaileText.text = ResourceManager.CommonTextTable.GetFormatText("ProfileNameInputDetaile", NameTextLengthMin, NameTextLengthMax);
			}
		}
		else
		{
			if(TitleText != null && DetaileText != null)
			{
				TitleText.text = ResourceManager.CommonTextTable.GetText("ProfileNameChangeTitle");
				DetaileText.text = ResourceManager.CommonTextTable.GetFormatText("ProfileNameChangeDetaile", NameTextLengthMin, NameTextLengthMax);
			}
		}

		AudioManager.PlaySystemSound(AudioCommonSe.ProfilePopup);
	}


	/// <summary>
    /// と思ったけど、ゲームオブジェクトの表示、非表示だけを行う処理.
    /// </summary>
	public void HideMenu()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
    /// と思ったけど、ゲームオブジェクトの表示、非表示だけを行う処理.
    /// </summary>
	public void ShowMenu()
	{
		this.gameObject.SetActive(true);
	}


	// Use this for initialization
	void Start () {

	}

	int NameTextLengthMax;
	int NameTextLengthMin;
	public void SetTextLength (int min, int max)
	{
		NameTextLengthMax = max;
		NameTextLengthMin = min;
	}






	#region アニメーション関係

	public void StartOpenAnimation()
	{
		if(Animator == null)
		{
			return;
		}
		Animator.Play( AnimationNameHash_In );
	}

	public void StartCloseAnimation()
	{
		if(Animator == null)
		{
			return;
		}
		Animator.Play( AnimationNameHash_Out );
	}

	public bool IsPlayingAnimation()
	{
		if(Animator == null)
		{
			return false;
		}

		// Only layer 0 is checked; a state counts as playing until its normalized time reaches 1,
		// the end of its first pass.
		if( Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 )
		{
			return true;
		}

		return false;
	}
	#endregion

	#region InputField OnEndEdit
	public void OnEndEdit( string text )
	{
		// Only the argument "name" triggers the shrink below; anything else is ignored.
		switch (text)
		{
		case "name":
			var nameLengthLimit = NameTextLengthMax;
			var nameLengthMin = NameTextLengthMin;
			var nameStr = InputField.text;
			
			var height = InputField.textComponent.preferredHeight;
			int fontSize = InputField.textComponent.fontSize;
			// Removes trailing characters one by one until the rendered height is no more than
			// NameTextLengthMax times fontSize; e.g. max 2 and size 20 allow a height of 40, so
			// text that wraps to 60 loses its last characters until it fits.
			while (nameLengthLimit*fontSize < height)
			{
				nameStr = nameStr.Substring(0, nameStr.Length-1);
				InputField.text = nameStr;
				height = InputField.textComponent.preferredHeight;
			}
			break;
		default:
			break;
		}
	}
	#endregion
}
