/*
 * Holds the display data for one option-menu row. Setup stores the item id and switch type and
 * resolves the title and help keys through the common text table. It then copies the current value
 * for that item from the game options into IsEnable, Rate or ButtonId. Which of those fields means
 * anything depends on the item; the others keep their defaults.
 */
using System.Collections.Generic;

namespace Machikoro
{
	public class OptionData
	{
		public enum OptionStateType
		{
			Non = 0,
			Bar,				//<バー状態
			YesNoSwitch,	  	//<ON・OFFで切り替えるタイプ
			Switch_3,			//<3段階切り替えるタイプ
		}

		public bool IsEnable { get; private set; }
		public float Rate { get; private set; }
		public EOptionItem UniqueId { get; private set; }
		public string Title { get; private set; }
		public string Help { get; private set; }
		public OptionStateType SwitchType { get; private set; }
		public int ButtonId { get; private set; }

		public List<int> SelectableButtonId = new List<int>();
		
		 public void Setup(EOptionItem id , string title ,string help , OptionStateType switchType)
		{
			UniqueId =id;
			Title = ResourceManager.CommonTextTable.GetText(title);
			// A null help key stays null, and OptionListButtonRoot.SetText hides the info text for
			// a null help string.
			if(help == null)
			{
				Help = null;
			}
			else
			{
				Help = ResourceManager.CommonTextTable.GetText(help);
			}
			SwitchType = switchType;
			
			SetupButtonState();
			SetupBarRate();
			SetupSwitchButtonState();

		}
		
		void SetupButtonState()
		{
			switch(UniqueId)
			{
				// Camera leaves IsEnable unassigned, so a freshly created instance keeps false.
				case EOptionItem.Camera:
					break;
				case EOptionItem.ChatDenial:
					IsEnable = MachikoroClient.GameOption.DeniesChat;
					break;
				case EOptionItem.PushNotification:
					IsEnable = MachikoroClient.GameOption.IsNotificationEnabled;
					break;
				default:
					IsEnable = false;
					break;
			}
		}
		
		void SetupBarRate()
		{
			switch(UniqueId)
			{
				case EOptionItem.BGM:
					Rate = MachikoroClient.GameOption.MusicVolume;
					break;
				case EOptionItem.SE:
					Rate = MachikoroClient.GameOption.SoundVolume;
					break;
				case EOptionItem.Voice:
					Rate = MachikoroClient.GameOption.VoiceVolume;
					break;
				default:
					Rate = 0.0f;
					break;
			}
		}
		
		void SetupSwitchButtonState()
		{
			switch(UniqueId)
			{
				case EOptionItem.Quality:
					ButtonId = MachikoroClient.GameOption.QualityId;
					break;
			}
		}
	}
}
