/*
 * Friend search panel. UpdateDisp switches between ID search and name search, setting the help
 * texts, input type, keyboard, length limit and selected tab. OnInputFieldTextChange enables the
 * search button only for input that fits the current kind, and Start disables it until something
 * is typed. ShowMenu, HideMenu and the animation methods control how the panel appears.
 */
using System;
using System.Linq;
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class FriendSearchMenuRoot : EngineBehaviour
	{
		[SerializeField] InputField inputField;				// 入力文字
		[SerializeField] Text emptyText;					// Empty文
		[SerializeField] ButtonBase searchButton;			// 検索ボタン

		[SerializeField] SelectButtonGroup topButtonGroup;  // ボタングループ
		[SerializeField] ButtonBase topButtonSearchName;	// 名前検索ボタン
		[SerializeField] ButtonBase topButtonSearchId;		// ID検索ボタン

		[SerializeField] Text upperText;					// 上の説明文
		[SerializeField] Text bottomText;					// 下の説明文

		[SerializeField] Animator animator;
		[SerializeField] ManagedUI managedUI;

		// アニメーション
		static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		/// <summary>
		/// Holds the enum's default until UpdateDisp runs, and decides how input is checked.
		/// </summary>
		private FriendSearchView.SearchKind searchKind;			// 検索の種類

		// すべて表示
		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		// すべて非表示
		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		// 開くアニメーション
		public void StartAnimation()
		{
			if (animator != null)
			{
				animator.Play(AnimationNameHash_In);
			}
		}

		// 閉じるアニメーション
		public void CloseAnimation()
		{
			if (animator != null)
			{
				animator.Play(AnimationNameHash_Out);
			}
		}

		// オープン中？
		public bool IsPlayingAnimation()
		{
			if (animator != null)
			{
				return (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
			}

			return false;
		}


		// 入力フィールドで文字が変わった時に呼ばれる
		public void OnInputFieldTextChange(string text)
		{
			// In ID mode a trailing hyphen is removed; Trim strips hyphens from both ends, so
			// "-12-" becomes "12".
			if ((text.Length > 0) &&
				(searchKind == FriendSearchView.SearchKind.Id) &&
				(text.Last() == '-'))
			{
				// ID検索でハイフンを入力した場合はだめにする
				inputField.text = text.Trim('-');
			}

			// IDの時は入力された文字で判定
			if (searchKind == FriendSearchView.SearchKind.Id)
			{
				// ID search needs exactly 9 characters, the same as the limit set in UpdateDisp:
				// "12345678" leaves the button disabled and "123456789" enables it. It reads
				// inputField.text because the trimmed value can differ from text.
				searchButton.interactable = (inputField.text.Length == 9);
			}
			else
			{
				// Name search needs at least one character.
				searchButton.interactable = (text.Length > 0);
			}
		}

		// スタート(文字列がないとき押せないように)
		public void Start()
		{
			// 初期は文字が入力されるまで検索させない
			searchButton.interactable = false;
		}

		// 入力フィールドの文字列を取得
		public string GetInputFieldText()
		{
			return inputField.text;
		}

		// 入力フィールドの文字列をリセットする
		public void ResetInputFieldText()
		{
			inputField.text = String.Empty;
		}

		// 表示内容を更新する
		public void UpdateDisp(FriendSearchView.SearchKind searchKind)
		{
			this.searchKind = searchKind;

			var textTable = ResourceManager.CommonTextTable;

			// A kind other than Id or Name leaves every field as it was.
			switch (searchKind)
			{
				case FriendSearchView.SearchKind.Id:
					upperText.text = textTable.GetText("FriendSearchIdUpperText");
					bottomText.text = String.Empty;
					// ID mode takes integers from a number pad, up to 9 characters; name mode
					// below takes standard text, up to 8.
					inputField.contentType = InputField.ContentType.IntegerNumber;
                    inputField.keyboardType = TouchScreenKeyboardType.NumberPad;
					inputField.characterLimit = 9;
					emptyText.text = textTable.GetText("FriendSearchIdEmptyText");
					// The tab group and the tab button are each updated only when assigned.
					if (topButtonGroup != null)
					{
						topButtonGroup.UpdateSelected(topButtonSearchId);
					}
					if (topButtonSearchId != null)
					{
						topButtonSearchId.SetSelected(true);
					}
					break;

				case FriendSearchView.SearchKind.Name:
					upperText.text = textTable.GetText("FriendSearchNameUpperText");
					bottomText.text = textTable.GetText("FriendSearchNameBottomText");
					inputField.contentType = InputField.ContentType.Standard;
					inputField.keyboardType = TouchScreenKeyboardType.Default;
					inputField.characterLimit = 8;
					emptyText.text = textTable.GetText("FriendSearchNameEmptyText");
					if (topButtonGroup != null)
					{
						topButtonGroup.UpdateSelected(topButtonSearchName);
					}
					if (topButtonSearchName != null)
					{
						topButtonSearchName.SetSelected(true);
					}
					break;
			}
		}

		/// ボタン操作出来るかどうか
		public void SetAllButtonInterracterble(bool flg)
		{
			managedUI.SetButtonsEnable(flg);
		}
	}
}
