/*
 * Drives the display of one option row. Awake collects the row's texts, its bar scripts and the
 * buttons under the yes/no and change groups. SetInfo copies an OptionData into the row, tags
 * every child button with the item id, activates the control group for the switch type and sets
 * its current value. Later clicks come back through SetSelectButton, which updates the yes/no pair
 * or the change buttons by ButtonId.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// オプションリストのルートスクリプト.
	/// </summary>
	public class OptionListButtonRoot : EngineBehaviour
	{
		public GameObject TypeYesNo;
		public GameObject TypeBar;
		public GameObject TypeChangeButton;
		public SelectButtonGroup TypeChangeButtonGroup;

		OptionListButton[] ButtonScriptToYesNo;
		OptionListBar[] BarScript;
		OptionListButton[] ButtonScriptToChange;
		Text[] textList;

		/// <summary>
		/// Bool or ON/OFF
		/// </summary>
		public enum ButtonState
		{
			OFF = 0,
			ON,

		}

		/// <summary>
		/// オプションが持っているデータ
		/// </summary>
		public OptionData.OptionStateType OptionType;
		
          public Machikoro.EOptionItem OptionItemId { get; private set; }
		
		void Awake()
		{
			// GetTextData finds texts by a substring of the object name, so the title and info
			// Text objects must be children whose names contain the tags used below.
			textList = this.gameObject.GetComponentsInChildren<Text>();
			if(TypeYesNo !=null)
			{
				ButtonScriptToYesNo = TypeYesNo.GetComponentsInChildren<OptionListButton>();
			}
			
			BarScript = this.gameObject.GetComponentsInChildren<OptionListBar>();

			if(TypeChangeButton !=null)
			{
				ButtonScriptToChange = TypeChangeButton.GetComponentsInChildren<OptionListButton>();
			}
		}
		
		void Update()
		{

		}

		/// <summary>
          /// オプションデータの内容を表示に反映する
          /// </summary>
          /// <param name="data">Data.</param>
          public void SetInfo(ref OptionData data)
          {
			// If TypeYesNo or TypeChangeButton was not assigned, its button array stays null and
			// the row is left untouched.
			if(BarScript == null || ButtonScriptToChange == null || ButtonScriptToYesNo ==null )
			{
				return;
			}
			this.OptionItemId = data.UniqueId;
			
			this.OptionType = data.SwitchType;
			SetTittle(data.Title,OptionType);
			SetText(data.Help);
			
			// Tagging each button with the item id lets OptionList.SetSelectButton route a click
			// back to this row.
			for(int i = 0 ; i < ButtonScriptToYesNo.Length ; i++)
			{
				ButtonScriptToYesNo[i].SetListId(OptionItemId);
			}
			for(int i = 0 ; i < ButtonScriptToChange.Length ; i++)
			{
				ButtonScriptToChange[i].SetListId(OptionItemId);
			}

			//バー状態が望ましいとき
			if(OptionType == OptionData.OptionStateType.Bar)
			{
				TypeYesNo.SetActive(false);
				TypeBar.SetActive(true);
				TypeChangeButton.SetActive(false);

				// Only the first bar found under this object receives the rate.
				BarScript[0].SetBar(data.Rate);
			}
			//  ON/OFFが望ましいとき
			else if(OptionType == OptionData.OptionStateType.YesNoSwitch)
			{
				TypeYesNo.SetActive(true);
				TypeBar.SetActive(false);
				TypeChangeButton.SetActive(false);
				// IsEnable true selects the ON button (index 1) and false selects the OFF button
				// (index 0), so the first two yes/no buttons in hierarchy order must be OFF then
				// ON.
				SetSelectButtonToOnOff((data.IsEnable == true? OptionListButtonRoot.ButtonState.ON : OptionListButtonRoot.ButtonState.OFF));
			}
			//3段階に変更が望ましいとき
			else if(OptionType == OptionData.OptionStateType.Switch_3)
			{
				TypeYesNo.SetActive(false);
				TypeBar.SetActive(false);
                    TypeChangeButton.SetActive(true);

                    if(ButtonScriptToChange != null)
                    {
                        for (int i = 0; i < ButtonScriptToChange.Length; ++i)
                        {
                            
                            if(ButtonScriptToChange[i].Button != null)
                            {
                                ButtonScriptToChange[i].Button.interactable = true;
                                ButtonScriptToChange[i].Button.interactable = false;
                                // A change button ends up interactable only if its ButtonId
                                // appears in SelectableButtonId; for example, selectable [0, 2]
                                // leaves the button with id 1 disabled.
                                for(int j = 0;j < data.SelectableButtonId.Count;++j)
                                {
                                    if(data.SelectableButtonId[j] == ButtonScriptToChange[i].ButtonId)
                                    {
                                        ButtonScriptToChange[i].Button.interactable = true;
                                    }
                                }
                            }
                                
                            
                        }
                    }
                    
                    // Selects the button whose ButtonId equals the stored quality id, whether or
                    // not that button is interactable.
                    SetSelectButtonToSwitch(data.ButtonId);
			}
			else
			{
				TypeYesNo.SetActive(false);
				TypeBar.SetActive(false);
			}
		}
		
		void SetText(string Text)
		{
			string TagName = string.Empty;
			
			// The tag picks which info Text this row fills, and it must be a substring of that
			// Text object's name.
			switch(this.OptionType)
			{
				case OptionData.OptionStateType.Bar:
					TagName = "InfoText_Bar";
					break;
				case OptionData.OptionStateType.YesNoSwitch:
					TagName = "InfoText_YN";
					break;
				case OptionData.OptionStateType.Switch_3:
					TagName = "InfoText_Switch";
					break;
			}
			
			Text info = GetTextData(TagName);

			if(info != null)
			{
				// A null help string deactivates the info text object.
				if(Text != null)
				{
					info.gameObject.SetActive(true);
					info.text = Text;
				}
				else
				{
					info.gameObject.SetActive(false);
				}
			}
		}
		
		void SetTittle(string title , OptionData.OptionStateType optionType)
		{
			string TagName = string.Empty;

			// The tag follows the row's OptionType field, which SetInfo assigns before calling
			// this.
			switch(this.OptionType)
			{
			case OptionData.OptionStateType.Bar:
				TagName = "TitleText_Bar";
				break;
			case OptionData.OptionStateType.YesNoSwitch:
				TagName = "TitleText_YN";
				break;
			case OptionData.OptionStateType.Switch_3:
				TagName = "TitleText_Switch";
				break;
			}
			
			Text info = GetTextData(TagName);
			if(info != null)
			{
				info.text = title;
			}
		}
		
		float GetOptionItemBarRate(EOptionItem type)
		{
			// Defaults to 0 for items that are not volume bars.
			float retFloat = 0.0f;
			switch(type)
			{
			case EOptionItem.BGM:
				retFloat=MachikoroClient.GameOption.MusicVolume;
				break;
			case EOptionItem.SE:
				retFloat=MachikoroClient.GameOption.SoundVolume;
				break;
			case EOptionItem.Voice:
				retFloat=MachikoroClient.GameOption.VoiceVolume;
				break;
			default:
				break;
			}
			return retFloat;
		}

		/// <summary>
		/// ボタンのセレクト状態を変更
		/// </summary>
		/// <param name="button">Button.</param>
		public void SetSelectButton(OptionListButton button)
		{
			// The clicked button is selected and every other yes/no button is deselected; a button
			// that is not in this row deselects them all.
			if(OptionType == OptionData.OptionStateType.YesNoSwitch)
			{
				for (int i = 0; i < ButtonScriptToYesNo.Length; i ++)
				{
					if(ButtonScriptToYesNo[i] == button)
					{
						ButtonScriptToYesNo[i].SetSelected(true);
					}
					else
					{
						ButtonScriptToYesNo[i].SetSelected(false);
					}
				}
			}
			else if(OptionType == OptionData.OptionStateType.Switch_3)
			{
				// Change buttons are resolved by the clicked button's ButtonId rather than by
				// reference.
				SetSelectButtonToSwitch(button.ButtonId);
			}
		}
		
		/// <summary>
		/// 指定したボタンを有効にする
		/// </summary>
		/// <param name="buttonState">Button state.</param>
		public void SetSelectButtonToOnOff(OptionListButtonRoot.ButtonState buttonState)
		{
			// Casts the state to an array index: OFF is 0 and ON is 1.
			this.SetSelectButton(ButtonScriptToYesNo[(int)buttonState]);
		}
		
		/// <summary>
		/// 指定したボタンを有効にする
		/// </summary>
		/// <param name="id">Id.</param>
		public void SetSelectButtonToSwitch(int id)
		{
			if(TypeChangeButtonGroup == null || ButtonScriptToChange == null)
			{
				return;
			}
			for (int i = 0; i < ButtonScriptToChange.Length; i ++)
			{
				if(ButtonScriptToChange[i].Button != null)
				{
				    // Only buttons whose ButtonId equals id are selected; for example, with ids 0,
				    // 1 and 2 and id 1, only the second is selected.
				    ButtonScriptToChange[i].Button.SetSelected(ButtonScriptToChange[i].ButtonId == id, false, false);
				}
			}
		}

		/// <summary>
		/// どのリストなのかを判定するのに値を参照
		/// </summary>
		/// <returns>The data index.</returns>
		public EOptionItem GetDataIndex()
		{
			return OptionItemId;
		}

		/// <summary>
		/// 指定したバースクリプトを取得
		/// </summary>
		/// <returns>The bar script.</returns>
		/// <param name="index">Index.</param>
		public OptionListBar GetBarScript(int index)
		{
			if(BarScript == null)
			{
				return null;
			}
			// The index is not range-checked; BarScript holds every OptionListBar under this
			// object.
			return BarScript[index];
		}

		/// <summary>
		/// Textを探す
		/// </summary>
		/// <returns>The text data.</returns>
		/// <param name="objectName">Object name.</param>
		Text GetTextData(string objectName)
		{
			if(textList == null)
			{
				return null;
			}
			
			for(int i = 0 ; i < textList.Length ; ++i)
			{
				// The first Text in hierarchy order whose name contains the tag wins.
				if(textList[i].gameObject.name.Contains(objectName) == true)
				{
					return textList[i];
				}
			}
			
			return null;
		}
	}
}
