/*
 * Fills and toggles a menu panel showing a title, a town name and a player's name, avatar, level
 * and title badge. Each setter writes only to the UI references that are assigned, so any of them
 * may be left unset.
 */
namespace UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using Machikoro;

	public class InOtherTownMenuRoot : EngineBehaviour
	{
		public Image AvatarIcon;
		public Text NameText;
		public Text LevelText;
		public Text TitleText;
		public Text TownNameText;
		public PlayerTitleIconBase PlayerTitle;

		public void SetTitle(string title)
		{
			if(TitleText != null)
			{
				TitleText.text = title;
			}
		}

		public void SetTownName(string name)
		{
			if(TownNameText != null)
			{
				TownNameText.text = name;
			}
		}

		public void SetPlayerInfo(string name, int avatarId, int level, int titleId)
		{
			if(NameText != null)
			{
				NameText.text = name;
			}

			if(AvatarIcon != null)
			{
				AvatarIcon.overrideSprite = ResourceManager.GetAvatarBustImage(avatarId);
			}

			if( LevelText != null)
			{
				LevelText.text = level.ToString();
			}

			if(PlayerTitle != null)
			{
				var playerTitleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(titleId);
				// An unknown titleId shows an empty badge with rarity None.
				if (playerTitleData == null) {
					PlayerTitle.SetInfo (string.Empty, PlayerTitleRarityType.None);
				} else {			
					PlayerTitle.SetInfo (playerTitleData.Name, playerTitleData.RarityType);
				}
			}
		}

		public void ShowMenu()
		{
			// Showing and hiding only toggle this GameObject.
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}
	}
}
