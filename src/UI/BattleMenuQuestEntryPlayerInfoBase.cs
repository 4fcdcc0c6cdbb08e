/*
 * Shows the avatar bust images of a battle room's players, one per image slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using UiScene;

namespace UI
{
	/// <summary>
	/// 入室プレイヤーステータス表示部：ベース：ここでは共通の処理と表示状態の切り替え
	/// </summary>
	public class BattleMenuQuestEntryPlayerInfoBase : EngineBehaviour
	{

		[Tooltip("プレイヤーリスト(※0番目が自分）")]
		public Image[] PlayerImageList;

		//------------------------------------------------------------
		// 関数
		//------------------------------------------------------------
		/// <summary>
		/// 有効化設定
		/// </summary>
		/// <param name="isActive">If set to <c>true</c> is active.</param>
		public void SetActive(bool isActive)
		{
			this.gameObject.SetActive(isActive);
		}

		/// <summary>
		/// プレイヤー情報設定：複数のプレイヤーリストから設定
		/// </summary>
		/// <param name="playerList">Player list.</param>
		public void SetupPlayersInfo(BattleRoomViewModel.Player[] playerList)
		{
			if(PlayerImageList == null)
			{
				return;
			}
			// A null player list returns before anything is hidden, so the previous images stay.
			if (playerList == null)
			{
				return;
			}
			// All slots are hidden first so that a shorter list leaves no stale images. Players
			// beyond the slot count are ignored, and null slots are skipped without shifting later
			// players.
			for (int i = 0; i < PlayerImageList.Length; i ++)
			{
				if (PlayerImageList[i] == null)
				{
					continue;
				}
				PlayerImageList[i].gameObject.SetActive(false);
			}
			for( int i = 0; i < playerList.Length; i ++)
			{
				if (PlayerImageList.Length <= i)
				{
					break;
				}
				if (PlayerImageList[i] == null)
				{
					continue;
				}
				PlayerImageList[i].gameObject.SetActive(true);
				PlayerImageList[i].overrideSprite = ResourceManager.GetAvatarBustImage(playerList[i].AvatarId);
			}
		}
	}
}
