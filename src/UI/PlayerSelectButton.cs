/*
 * Fills a selectable button with a battle player's label, avatar icon and name, and keeps that
 * player so it can be read back through PlayerData.
 */
namespace UI
{
	using UnityEngine.UI;
	using UnityEngine;

	/// <summary>
	/// プレイヤー選択ボタン.
	/// </summary>
	public class PlayerSelectButton : EngineBehaviour
	{
		/// <summary>プレイヤーステータス.</summary>
		public PlayerLabel PlayerBG;
		/// <summary>プレイヤーアイコン.</summary>
		public Image    AvatarIcon;
		/// <summary>プレイヤーネーム.</summary>
		public Text     PlayerName;
		/// <summary>ボタン.</summary>
		public ButtonBase Button;

		private Machikoro.Battle.PlayerViewModel playerData;

		public Machikoro.Battle.PlayerViewModel PlayerData
		{
			get { return playerData; }
		}

		public void SetPlayer(Machikoro.Battle.BattleContext context, Machikoro.Battle.PlayerViewModel player)
		{
			// The label is filled from the battle context as well as the player.
			this.playerData = player;
			this.PlayerBG.SetPlayerData(context, player);
			this.AvatarIcon.overrideSprite = ResourceManager.GetAvatarIcon(player.AvatarImageId);
			this.PlayerName.text = this.playerData.Name;
		}
	}
}
