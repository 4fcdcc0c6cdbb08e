/*
 * Declares the integer-backed enums the UiScene namespace uses to name balloon buttons, menu item
 * kinds, deck errors, mission states, profile buttons, room modes and similar choices. They hold
 * no logic or state, and most count up from 0 in declaration order.
 */
namespace UiScene
{
	/// <summary>
	/// 吹き出しボタンID
	/// </summary>
	public enum BalloonButtonId
	{
		/// <summary>
		/// -1 lies below every real button, which run from 0 to 6, so it stays distinct from all of
		/// them.
		/// </summary>
		Invalid = -1,
		Profile = 0,
		GoTown = 1,
		SendChat = 2,
		Assist = 3,
		TeamManager = 4,
		TeamRequest = 5,
		ApplyFriend = 6,
	}

	public enum BattleMenuRewardViewMode
	{
		Ranking = 0,
		Quest = 1,
		Friend = 2,
	}

	public enum CardMenuItemType
	{
		Combine = 0,
		Evolve = 1,
		Sell = 2,
		Arousal = 3,
		PictureBookBuilding = 4,
		PictureBookChara = 5,
	}

	/// <summary>
	/// デッキのエラー種別
	/// </summary>
	public enum DeckErrorType
	{
		/// <summary>
		/// None = 0 is the default of an unset DeckErrorType, so a fresh value reports no error.
		/// </summary>
		None = 0,
		CountZero = 1,
		CountFew = 2,
		SingleMapAndLargeCard = 3,
		DoubleMapAndOneCard = 4,
		SuspendMagicCard = 5,
		/// <summary>
		/// MaxNum = 6 equals the number of members before it, None included, so it bounds the range
		/// rather than naming an error.
		/// </summary>
		MaxNum = 6,
	}

	public enum MissionListState
	{
		None = 0,
		New = 1,
		Clear = 2,
	}

	public enum MissionTabType
	{
		Main = 0,
		Daily = 1,
		HasLimite = 2,
	}

	public enum PasscodeInputMode
	{
		SearchRoom = 0,
		CreateFriendRoom = 1,
	}

	public enum PresentListType
	{
		ShopSetItem = 0,
		MailPresent = 1,
		DropList = 2,
	}

	/// <summary>
	/// プロフィール画面のボタン種別
	/// </summary>
	public enum ProfileButtonType
	{
		/// <summary>
		/// As in BalloonButtonId, -1 sits below the real buttons, which run from 0 to 13.
		/// </summary>
		None = -1,
		CopyId = 0,
		SendChat = 1,
		Assist = 2,
		ApplyFriend = 3,
		ApplyFriendWithdraw = 4,
		GotoTown = 5,
		InviteTeam = 6,
		PermissionTeam = 7,
		RejectTeam = 8,
		CancelInviteTeam = 9,
		MemberManaged = 10,
		Mute = 11,
		ReleaseMute = 12,
		NoticeBreach = 13,
	}

	public enum ProfileType
	{
		HomeProfile = 0,
		BattleProfile = 1,
		OtherProfile = 2,
	}

	public enum QuestPictureType
	{
		None = 0,
		Ranking = 1,
		Friend = 2,
		Tutorial = 3,
		Chapter = 4,
		EventText = 5,
		EventPicture = 6,
		RaidJoin = 7,
		RaidJoinPicture = 8,
	}

	public enum RoomMode
	{
		Offline = 0,
		Friend = 1,
		PartnerMatching = 2,
		RankingBattle = 3,
		DoublesMatcing = 4,
		RaidMatching = 5,
		QrMatching = 6,
	}

	public enum ShopMenuItemType
	{
		Shop = 0,
		KoroTicket = 1,
		ItemBox = 2,
		Passport = 3,
	}

	public enum SocialMenuItemType
	{
		Team = 0,
		Friend = 1,
		Mute = 2,
		FriendSearch = 3,
		InvateLine = 4,
	}

	public enum SubMenuItemType
	{
		Mail = 0,
		Option = 1,
		Info = 2,
		Help = 3,
		LoginBonus = 4,
		AnotherMenu = 5,
		Title = 6,
	}
}
