/*
 * Drives the matching wait panel. Show activates it for a room size, clears every seat and hides
 * the seats past that size; callers then fill seats by index, update the entry count text, and
 * show or set the countdown counter.
 */
using UnityEngine;
using UnityEngine.UI;
using UiScene;

namespace UI
{
	public class BattleMenuQuestMatching : EngineBehaviour
	{
		public const int MaxPlayers = 4;

		public Text PlayerNumText=null;
		public TipsMenu Tips = null;

		/// <summary>
		/// Seats are addressed by zero-based player index, and Show skips null entries.
		/// </summary>
		public BattleMenuMatchingPlayerInfo[] playerList = new BattleMenuMatchingPlayerInfo[MaxPlayers];

		public GameObject MatchingCounterRoot = null;			//!< カウンター.
		public ImageFontValueRoot MatchingCounter = null;		//!< カウンター.

		public GameObject InfomationRoot = null;				//!< 会話ウインドウ全体ルート.


		public int PlayerNum { get; private set; }

		public void SetRoomPlayerInfo( int playerIndex, int playerId, string name, int avatarId, bool isReady, bool isEntry )
		{
			var player = playerList[playerIndex];
			// The seat whose one-based number reaches the room size is the last player's, which
			// joins with its own sound; with PlayerNum 4 that is index 3.
			bool isLastPlayer = (PlayerNum <= (playerIndex + 1));
			player.SetPlayerInfo(playerId, name, isReady, avatarId, isEntry == false, isLastPlayer );
		}

		public void SetRoomPlayerNum( int entryPlayerNum, int numPlayers )
		{
            PlayerNumText.text = ResourceManager.CommonTextTable.GetFormatText("QuestPlayerNum", entryPlayerNum, numPlayers);
		}

		public void Show(int tipsId, int numPlayers)
		{
			this.gameObject.SetActive(true);
			this.PlayerNum = numPlayers;
			for (int i = 0;i<playerList.Length;++i)
			{
				if(playerList[i]!=null)
				{
					// Each seat is cleared to id -1, an empty name and not ready; with numPlayers
					// 2, only seats 0 and 1 stay visible.
					playerList[i].SetPlayerInfo( -1, string.Empty, false, 0, true ,false);
					playerList[i].SetReadyCondition(false);
					playerList[i].SetVisible(numPlayers > i);
				}
			}

			// This local constant shadows the PlayerNum property, so the count text starts at 1 of
			// numPlayers.
			const int PlayerNum = 1;
			SetRoomPlayerNum( PlayerNum, numPlayers );

			if( this.Tips != null )
			{
				this.Tips.SetTips( tipsId );
			}
		}
		//非表示
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		//表示しているかどうか
		public bool IsVisible()
		{
            return this.gameObject.activeSelf;
		}

		public void SetVisibleCounter( bool visible )
		{
			// The counter and the information window are shown and hidden together, and each is
			// toggled only when its state differs.
			if( MatchingCounterRoot != null && MatchingCounterRoot.activeSelf != visible )
			{
				MatchingCounterRoot.SetActive( visible );
			}

			if (InfomationRoot != null && InfomationRoot.activeSelf != visible)
			{
				InfomationRoot.SetActive(visible);
			}
		}

		public void SetCounterValue( int count )
		{
			if( MatchingCounter != null )
			{
				MatchingCounter.SetValue( count );
			}
		}


		void Awake()
		{
		}
	}
}
