/*
 * Runs a text input window for a report, with a shown copy of the entered text, a send button, and
 * open and close animations. ResetText loads the starting text, UpdateText switches to the input
 * display while editing, and EndEditText shows the finished text. The send button is only enabled
 * when the trimmed text is not empty. Reading the InputText property trims the field each time.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

public class ViolationReportWindow : EngineBehaviour
{
	// 入力フォーム
	public InputField InputField;
	// 入力中テキストリスト
	public UI.PopUpTextList TextList;
	// 入力終了時テキスト
	public Text Text;
	// 入力確認用ダミーテキスト
	public GameObject DummyText;
	// 送信ボタン
	public UI.ButtonBase ReportButton;

	// アニメーション
	public Animator Animator;
	static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
	static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

	// 選択中テキスト
	public string InputText
	{
		get
		{
			// 余分な文字を削除
			var inputText = InputField.text;
			// Reading has a side effect: both InputTextChecker limits cut the field, the second at
			// MaxViolenceReportTextLength, and the cut text is written back.
			inputText = InputTextChecker.ToLimitText(inputText);
			inputText = InputTextChecker.ToLimitNumText(inputText, MachikoroClient.GameConfig.MaxViolenceReportTextLength);
			InputField.text = inputText;
			return inputText;
		}
		private set
		{
			InputField.text = value;
		}
	}

	public void ResetText(string text)
	{
		// 入力モード
		if(DummyText != null)
		{
			DummyText.SetActive(true);
		}

		// 終了テキスト
		if(Text != null)
		{
			Text.gameObject.SetActive(true);
		}

		// 入力変更
		if(InputField != null)
		{
			// The field accepts ten times the report length, so overlong input is only trimmed
			// when InputText is read.
			InputField.characterLimit = MachikoroClient.GameConfig.MaxViolenceReportTextLength * 10;
			InputField.text = text;
		}

		// 入力中テキストリストを現在のテキストでリセット
		if(this.TextList != null)
		{
			this.TextList.UpdateList();
		}

		// 送信ボタンを押せるかチェック
		if(ReportButton != null)
		{
			ReportButton.interactable = true;
			ReportButton.interactable = false;
			ReportButton.interactable = InputText.Length > 0;
		}
	}

	public void UpdateText()
	{
		// 入力モード
		if(DummyText != null && !DummyText.activeSelf)
		{
			DummyText.SetActive(true);
		}

		// 終了テキスト
		if(Text != null && Text.gameObject.activeSelf)
		{
			Text.gameObject.SetActive(false);
		}
	}

	public void EndEditText()
	{
		// 入力終了
		if(DummyText != null)
		{
			DummyText.SetActive(false);
		}

		if(InputField != null && this.Text != null)
		{
			Text.gameObject.SetActive(true);
			// Reading InputText here also trims the field before it is shown.
			this.Text.text = InputText;
		}

		// 入力中テキストリストを現在のテキストでリセット
		if(this.TextList != null)
		{
			this.TextList.UpdateList();
		}

		// 送信ボタンを押せるかチェック
		if(ReportButton != null)
		{
			ReportButton.interactable = InputText.Length > 0;
		}
	}

	// =================================================

	public void ShowMenu() {
		gameObject.SetActive(true);
		AudioManager.PlaySystemSound(1, 1f, false); 
	}
	public void HideMenu() {
		gameObject.SetActive(false);
	}

	// =================================================

	public void StartOpenAnimation()
	{
		if(Animator == null)
		{
			return;
		}

		Animator.Play(AnimationNameHash_In);
	}

	public void StartCloseAnimation()
	{
		if(Animator == null)
		{
			return;
		}

		Animator.Play(AnimationNameHash_Out);
	}
	
	public bool IsPlayingAnimation()
	{
		if(gameObject.activeSelf == false)
		{
			return false;
		}

		if(Animator == null)
		{
			return false;
		}

		// True while the current state on layer 0 has not reached its end; normalizedTime starts
		// at 0 and reaches 1 when a state finishes.
		if(Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
		{
			return true;
		}

		return false;
	}

	public bool IsPlayingOpenAnimation()
	{
		if(gameObject.activeSelf == false)
		{
			return false;
		}

		if(Animator == null)
		{
			return false;
		}

		// Checks that the current state on layer 0 is Base Layer.In, whether or not it has
		// finished.
		return Animator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_In;
	}
	
	// =================================================

	void Update() {
	}
}
