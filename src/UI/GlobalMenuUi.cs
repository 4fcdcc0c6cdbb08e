using System.Collections;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Menus shared by every scene: the header, player status, chat, talk window and the small
	/// windows and effects that any screen may open. UIManager builds it once and keeps it across
	/// scene loads; each prefab is instantiated here, its root cached, its buttons registered and
	/// the window hidden until a screen asks for it.
	/// </summary>
	public class GlobalMenuUi : EngineBehaviour
	{
		public GameObject HeaderMenuPrefab;
		public GameObject PlayerStatusPrefab;
		public GameObject ChatPrefab;
		public GameObject ChatStampPrefab;
		public GameObject TalkMessageWindowPrefab;
		public GameObject MissionInfoPrefab;
		public GameObject ListBalloonPrefab;
		public GameObject ItemDetaileWindowPrefab;
		public GameObject PlayerProfilePrefab;
		public GameObject PlayerTitleDetailWindowPrefab;
		public GameObject DiamondGetEffectPrefab;
		public GameObject GoldGetEffectPrefab;
		public GameObject TicketGetEffectPrefab;

		HeaderMenuRoot headerMenuRoot;
		PlayerStatusRoot playerStatus;
		ChatRoot chat;
		ChatStampRoot chatStamp;
		TalkMessageWindowRoot talkMessageWindowRoot;
		MissionInfoRoot missionInfoRoot;
		ListBalloon listBalloon;
		ItemDetaileWiondow itemDetaileWindowRoot;
		PlayerProfileMenuRoot playerProfileRoot;
		PlayerTitleDetailWindowMenu playerTitleDetailWindow;
		BattleMedalEffect diamondGetEffect;
		BattleMedalEffect goldGetEffect;
		BattleMedalEffect ticketGetEffect;

		public HeaderMenuRoot HeaderMenuRoot { get { CreateObject(); return headerMenuRoot; } }
		public PlayerStatusRoot PlayerStatus { get { CreateObject(); return playerStatus; } }
		public ChatRoot Chat { get { CreateObject(); return chat; } }
		public ChatStampRoot ChatStamp { get { CreateObject(); return chatStamp; } }
		public TalkMessageWindowRoot TalkMessageWindowRoot { get { CreateObject(); return talkMessageWindowRoot; } }
		public MissionInfoRoot MissionInfoRoot { get { CreateObject(); return missionInfoRoot; } }
		public ListBalloon ListBalloon { get { CreateObject(); return listBalloon; } }
		public ItemDetaileWiondow ItemDetaileWindowRoot { get { CreateObject(); return itemDetaileWindowRoot; } }
		public PlayerProfileMenuRoot PlayerProfileRoot { get { CreateObject(); return playerProfileRoot; } }
		public PlayerTitleDetailWindowMenu PlayerTitleDetailWindow { get { CreateObject(); return playerTitleDetailWindow; } }
		public BattleMedalEffect DiamondGetEffect { get { CreateObject(); return diamondGetEffect; } }
		public BattleMedalEffect GoldGetEffect { get { CreateObject(); return goldGetEffect; } }
		public BattleMedalEffect TicketGetEffect { get { CreateObject(); return ticketGetEffect; } }

		bool created;

		/// <summary>
		/// Screens reach these menus on the frame UIManager builds them, before any Update, so the
		/// windows are built on first use rather than in Initialize.
		/// </summary>
		void CreateObject()
		{
			if (created)
			{
				return;
			}
			created = true;
			// ヘッダー
			headerMenuRoot = Create<HeaderMenuRoot>(HeaderMenuPrefab);
			// プレイヤーステータス
			playerStatus = Create<PlayerStatusRoot>(PlayerStatusPrefab);
			// チャット
			chat = Create<ChatRoot>(ChatPrefab);
			chatStamp = Create<ChatStampRoot>(ChatStampPrefab);
			// 会話ウィンドウ
			talkMessageWindowRoot = Create<TalkMessageWindowRoot>(TalkMessageWindowPrefab);
			missionInfoRoot = Create<MissionInfoRoot>(MissionInfoPrefab);
			listBalloon = Create<ListBalloon>(ListBalloonPrefab);
			itemDetaileWindowRoot = Create<ItemDetaileWiondow>(ItemDetaileWindowPrefab);
			playerProfileRoot = Create<PlayerProfileMenuRoot>(PlayerProfilePrefab);
			playerTitleDetailWindow = Create<PlayerTitleDetailWindowMenu>(PlayerTitleDetailWindowPrefab);
			// 獲得エフェクト
			diamondGetEffect = Create<BattleMedalEffect>(DiamondGetEffectPrefab);
			goldGetEffect = Create<BattleMedalEffect>(GoldGetEffectPrefab);
			ticketGetEffect = Create<BattleMedalEffect>(TicketGetEffectPrefab);
			Hide(false);
		}

		T Create<T>(GameObject prefab) where T : Component
		{
			return CommonMenuUi.CreateRoot<T>(this, prefab);
		}

		/// <summary>
		/// Hides every window. keepsChat leaves the chat as it is, so a scene change that keeps
		/// the menus does not close a conversation the player is reading.
		/// </summary>
		public void Hide(bool keepsChat)
		{
			if (headerMenuRoot != null)
			{
				headerMenuRoot.HideMenu();
			}
			if (playerStatus != null)
			{
				playerStatus.HideMenu();
			}
			if (chat != null && !keepsChat)
			{
				chat.HideChat();
			}
			if (chatStamp != null)
			{
				chatStamp.CloseMenu();
			}
			if (talkMessageWindowRoot != null)
			{
				talkMessageWindowRoot.HideMenu();
			}
			if (missionInfoRoot != null)
			{
				missionInfoRoot.HideMenu();
			}
			if (listBalloon != null)
			{
				listBalloon.CloseMenu();
			}
			if (itemDetaileWindowRoot != null)
			{
				itemDetaileWindowRoot.gameObject.SetActive(false);
			}
			if (playerProfileRoot != null)
			{
				playerProfileRoot.HideMenu();
			}
			if (playerTitleDetailWindow != null)
			{
				playerTitleDetailWindow.gameObject.SetActive(false);
			}
		}
	}
}
