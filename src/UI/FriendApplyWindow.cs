/*
 * Fills a friend request window with a player's avatar and a help line, then shows or hides the
 * window by toggling its GameObject. The two setup methods differ only in the text key they format
 * with the player's name. Both store the player so it can be read back from Player.
 */
namespace UI
{
	using Machikoro;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// フレンド申請ウィンドウ.
	/// </summary>
	public class FriendApplyWindow : EngineBehaviour
	{
		/// <summary>プレイヤー情報.</summary>
		public PlayerProfileViewModel Player { get; private set; }

		/// <summary>プレイヤーアバター.</summary>
		public PlayerStatusAvatar Avatar;
		/// <summary>ヘルプ文.</summary>
		public Text HelpText;

		/// <summary>タッグ申請の制御.</summary>
		/// <param name="player">プレイヤー.</param>
		public void SetupTagFriend(PlayerProfileViewModel player)
		{
			this.Player = player;
			this.Avatar.SetPlayerInfo(player.AvatarId, false);
			// The player's name is the only format argument passed to the text entry.
			this.HelpText.text = ResourceManager.BattleTextTable.GetFormatText("FriendTeam", new object[] { player.Name });
		}

		/// <summary>フレンド申請の制御.</summary>
		/// <param name="player">プレイヤー.</param>
		public void SetupHelpFriend(PlayerProfileViewModel player)
		{
			this.Player = player;
			this.Avatar.SetPlayerInfo(player.AvatarId, false);
			this.HelpText.text = ResourceManager.BattleTextTable.GetFormatText("FriendHelp", new object[] { player.Name });
		}

		/// <summary>ウィンドウを表示する.</summary>
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}

		/// <summary>ウィンドウを非表示にする.</summary>
		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}
	}
}
