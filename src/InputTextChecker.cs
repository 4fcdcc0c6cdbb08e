/*
 * Filters typing in the InputField it sits on: a validate hook rejects characters from the
 * not-allowed list or missing from the field's font and shows an error popup, while the chosen
 * CheckType sets keyboard, length limit and built-in validation. Start must run before
 * SetCheckType touches inputField for any type but General. Static helpers clean and cut finished
 * strings for callers such as the name menu.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Machikoro;

[RequireComponent(typeof(InputField))]
public class InputTextChecker : MonoBehaviour
{
	public enum CheckType
	{
		None,
		Id,
		TeamName,
		TeamMessage,
		General,
	}

	[SerializeField]
	CheckType checkType = CheckType.None;

	InputField inputField;
	string invalidChars;
	Font font;

	void Start()
    {
		inputField = GetComponent<InputField>();
		inputField.onValidateInput += (string input, int charIndex, char addedChar) => OnCustomValidate(addedChar);
		invalidChars = ResourceManager.CommonTextTable.GetText("InputFieldNotAllowedChars");
		font = inputField.textComponent.font;
		SetCheckType(checkType);
    }

	public void SetCheckType(CheckType checkType)
	{
		this.checkType = checkType;
		switch (checkType)
		{
		case CheckType.None:
			inputField.keyboardType = TouchScreenKeyboardType.Default;
			// A characterLimit of 0 leaves the length unlimited.
			inputField.characterLimit = 0;
			inputField.characterValidation = InputField.CharacterValidation.None;
			break;
		case CheckType.Id:
			inputField.keyboardType = TouchScreenKeyboardType.NumberPad;
			inputField.characterLimit = 9;
			inputField.characterValidation = InputField.CharacterValidation.Integer;
			break;
		case CheckType.TeamName:
			inputField.keyboardType = TouchScreenKeyboardType.Default;
			inputField.characterLimit = 15;
			inputField.characterValidation = InputField.CharacterValidation.None;
			break;
		case CheckType.TeamMessage:
			inputField.keyboardType = TouchScreenKeyboardType.Default;
			inputField.characterLimit = MachikoroClient.GameConfig.TeamCommentLengthMax;
			inputField.characterValidation = InputField.CharacterValidation.None;
			break;
		case CheckType.General:
			//ここで0,1の指定は共通して設定したいなら行わなくてもよい（任意）
			break;
		}
	}

	public void OnInputFieldTextChange(string text)
	{
		if (checkType == CheckType.None || text.Length == 0)
		{
			return;
		}

		var lastChar = text.Last();
		switch (checkType)
		{
		case CheckType.Id:
			if (lastChar == '-')
			{
				// Trim removes the dash from both ends, so "12-" becomes "12" and "-5-" becomes
				// "5".
				inputField.text = text.Trim(lastChar);
			}
			break;
		}
	}


	public static string ToLimitText(string str)
	{
		var invalidChars = ResourceManager.CommonTextTable.GetText("InputFieldNotAllowedChars");
		
		foreach (var c in invalidChars)
		{
			str = str.Replace(c.ToString(), string.Empty);
		}
		// Each listed character is removed everywhere, then ASCII and full-width spaces are
		// trimmed from both ends only.
		return str.Trim(new char[]{' ', '　'});

	}
	public static string ToLimitNumText(string str, int limitNum)
	{
		if(str.Length > limitNum)
		{
			// Cuts by UTF-16 units; "abcdef" with a limit of 4 gives "abcd".
			str = str.Substring(0, limitNum);
		}
		return str;
	}


	char OnCustomValidate(char addedChar)
	{
		// Returning '\0' makes the InputField drop the character. Line breaks skip the font check,
		// and the error popup opens once per rejected character.
		if (invalidChars.IndexOf(addedChar) >= 0)
		{
			addedChar = '\0';
		}
		else if (font != null)
		{
			if (addedChar != '\n' && addedChar != '\r')
			{
				if (!font.HasCharacter(addedChar))
				{
					addedChar = '\0';
				}
			}
		}

		if (addedChar == '\0')
		{
			var errorStr = ResourceManager.LocalErrorTextTable.GetFormatText("InvalidInputCharError");
			var popUpInfo = new PopUpInfo( EPopUpLayout.Button1, errorStr );
			EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError( popUpInfo );
		}

		return addedChar;
	}
}
