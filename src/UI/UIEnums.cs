/*
 * Declares the integer-backed enumerations the UI namespace uses for button ids, button
 * behaviours, numeric-font colours, money digit places, popup button layouts, matching kinds,
 * popup kinds and room states. They hold no logic and share no state. Each one is a fixed set of
 * named constants. Most values are set explicitly and grouped in blocks, with numbered runs where
 * an index follows a base value, and several types end with a count member. Because every number
 * is explicit, reordering members keeps their values, but changing a number changes what any
 * stored or compared integer means.
 */
namespace UI
{
	/// <summary>
	/// ボタンID
	/// </summary>
	public enum EButtonID
	{
		/// <summary>
		/// -1 lies outside every other member, all of which are positive, so it can mark the
		/// absence of a button. Since an enum defaults to 0, an unassigned EButtonID field reads 0,
		/// not None.
		/// </summary>
		None = -1,
		/// <summary>
		/// Values are spaced in blocks per screen, usually in steps of 10 or 100, which leaves gaps
		/// between related ids. The compiler accepts two members with the same value, so a new id
		/// must take a number that is not already used.
		/// </summary>
		TermsOfService_Detail = 50,
		TermsOfService_Agree = 60,
		TermsOfService_DisAgree = 70,
		UnderMaintenance_Info = 80,
		UnderMaintenance_Site = 81,
		Machi_Town = 100,
		Machi_Deck_Edit = 150,
		Machi_Battle = 200,
		Machi_Shop = 300,
		Machi_Home = 400,
		Machi_Gacha = 500,
		Machi_Friend = 600,
		Machi_TownClockButton = 650,
		Machi_PlayerProfile = 655,
		Common_Window_Yes = 700,
		Common_Window_No = 800,
		Common_Window_Ok = 900,
		Common_Window_Cancel = 1000,
		Common_Window_Combine = 1100,
		Common_Window_Retry = 1200,
		Common_Window_Sell = 1300,
		Common_Window_Close = 1400,
		Common_Window_Accept = 1500,
		/// <summary>
		/// Team1 to Team4 run consecutively from 1550, so the team number is the value minus 1549,
		/// e.g. Common_Window_Team3 = 1552 gives 3.
		/// </summary>
		Common_Window_Team1 = 1550,
		Common_Window_Team2 = 1551,
		Common_Window_Team3 = 1552,
		Common_Window_Team4 = 1553,
		Error_Window_Ok = 1700,
		Error_Window_TimeOutRetry = 1701,
		Error_Window_TimeOutCancel = 1702,
		Error_Window_TimeOutTitle = 1703,
		Title_Start = 2000,
		Title_InputCode = 2500,
		Title_ClearCash = 2600,
		Common_Back = 5000,
		Common_Next = 5100,
		Common_Home = 5200,
		Common_Title = 5300,
		Common_Skip = 5400,
		Building_Type = 6000,
		Building_Favorite = 6100,
		Ranking_Type = 7000,
		Ranking_Tag_Type = 7500,
		Ranking_Tab = 7600,
		Ranking_ViewType_Ranking = 7700,
		Ranking_ViewType_OldRanking = 7750,
		Ranking_Result_OK = 7800,
		CreateTown_Building = 8000,
		CreateTown_Road = 8100,
		CreateTown_Remove = 8200,
		CreateTown_Preview = 8300,
		CreateTown_PreviewEnd = 8400,
		CreateTown_Reset = 8500,
		CreateTown_SelectBG = 8600,
		CreateTown_ShowBuilding = 8700,
		CreateTown_HideBuilding = 8800,
		/// <summary>
		/// The four cursor directions occupy 8850 to 8853, in the order top, left, right, bottom.
		/// </summary>
		CreateTown_CursorTop = 8850,
		CreateTown_CursorLeft = 8851,
		CreateTown_CursorRight = 8852,
		CreateTown_CursorBottom = 8853,
		Town_GatherCoin = 8860,
		Select_TownBG = 8900,
		Battle_Dice_Change = 9000,
		Battle_Dice_Reroll = 9010,
		Battle_Cancel_Reroll = 9020,
		Battle_Result_Home = 9050,
		Battle_Result_Replay = 9055,
		Battle_Pause = 9100,
		Battle_Auto_Play = 9110,
		Battle_Start_Auto_Play = 9115,
		Battle_AI_EarnMoney = 9120,
		Battle_AI_BuyLand = 9130,
		Battle_AI_Conserve = 9140,
		Battle_AI_Hinder = 9150,
		Battle_Leave = 9160,
		Battle_Buy = 9200,
		Battle_Dont_Buy = 9300,
		Battle_Show_Rate = 9400,
		Battle_LandMark = 9500,
		Battle_Enemy_Select1 = 9600,
		Battle_Enemy_Select2 = 9601,
		Battle_Enemy_Select3 = 9602,
		Battle_View_AllDice = 9610,
		Battle_Profile = 9700,
		Battle_Self_Select = 9750,
		Battle_Dice_Gauge = 9800,
		Battle_Filter_List = 9900,
		Battle_Show_List = 9950,
		Battle_Card = 9970,
		Battle_EndTurn = 9975,
		Battle_Character = 9977,
		Battle_SwitchCards = 9980,
		Battle_Confirm = 9985,
		Battle_Cancel = 9986,
		Battle_SelectOrder = 9987,
		Battle_Map_View = 9988,
		Battle_Replay_End = 9990,
		Battle_Replay_Change = 9991,
		Battle_Replay_Toggle = 9992,
		Home_Avatar = 10000,
		Home_Dice = 10010,
		Home_Profile = 10020,
		Home_Option = 10100,
		Home_Mail = 10200,
		Home_Heart = 10300,
		Home_Reward = 10400,
		Home_Info = 10500,
		Home_Team = 10600,
		Home_Mission = 10700,
		Home_Combiner = 10800,
		Home_ShopButtonGold = 10810,
		Home_ShopButtonDiamond = 10820,
		Home_ShopButtonHeart = 10830,
		Home_ShopButtonStamina = 10835,
		Home_SubMenuItem = 10840,
		Home_SubMenuBackButton = 10880,
		Home_EventBanner = 10890,
		HomeTab_Ranking = 10900,
		HomeTab_Team = 10910,
		HomeTab_Card = 10920,
		HomeTab_Menu = 10930,
		HomeTab_Shop = 10940,
		Deck_MapEdit = 11000,
		Deck_EmptySpace = 11100,
		Deck_DeckInfo = 11200,
		Deck_Reset = 11300,
		Deck_Auto = 11310,
		Deck_Auto_Setting = 11315,
		Deck_Copy = 11316,
		Deck_EditFromAll = 11320,
		Deck_AutoDice = 11350,
		Deck_AutoRarity = 11351,
		Deck_AutoCount = 11352,
		Deck_AutoTrend = 11353,
		Deck_AutoLevel = 11354,
		Deck_AutoFavorite = 11355,
		Deck_AutoSelect = 11370,
		Deck_Sort = 11400,
		Deck_ArrowL = 11500,
		Deck_ArrowL_Skip = 11550,
		Deck_ArrowR = 11600,
		Deck_ArrowR_Skip = 11650,
		Deck_Add_Building = 11700,
		Deck_Remove_Building = 11800,
		Deck_Set_Main = 11900,
		Deck_Set_Ghost = 11950,
		Deck_Start_Edit = 11960,
		Deck_Change_Name = 11970,
		Deck_Select = 11975,
		Deck_Team_Card = 11980,
		Sort_Select = 12000,
		CardListTab_Battle = 12500,
		CardListTab_Support = 12510,
		CardListTab_Chara = 12520,
		CardListTab_Facility = 12530,
		CardListTab_Decoration = 12540,
		CardListTab_Material = 12550,
		CardListTab_BattleChara = 12560,
		CardListTab_MatChara = 12570,
		CardListTab_All = 12580,
		BattleMenuTutorial = 13000,
		BattleMenuNormal = 13001,
		BattleMenuEvent = 13002,
		BattleMenuJoin = 13003,
		BattleMenuQuest = 13100,
		BattleMenuGhostBattle = 13200,
		BattleMenuFriendBattle = 13300,
		BattleMenuRoomInvite = 13310,
		BattleMenuFriendRoomJoin = 13320,
		BattleMenuConvergeFriend = 13330,
		BattleMenuRankingBattle = 13400,
		/// <summary>
		/// RankingBattle0 to RankingBattle4 are 13500 to 13504, so the index is the value minus
		/// 13500. The unnumbered BattleMenuRankingBattle sits apart at 13400.
		/// </summary>
		BattleMenuRankingBattle0 = 13500,
		BattleMenuRankingBattle1 = 13501,
		BattleMenuRankingBattle2 = 13502,
		BattleMenuRankingBattle3 = 13503,
		BattleMenuRankingBattle4 = 13504,
		BattleMenu4PlayersBattle = 13600,
		BattleMenu3PlayersBattle = 13601,
		BattleMenu2PlayersBattle = 13602,
		BattleMenuTeamBattle = 13603,
		BattleMenuChallengeLevelChange = 13625,
		BattleMenuConvergeFriendIcon = 13650,
		BattleMenuSearchButton = 13660,
		BattleMenuRandomMatching = 13671,
		BattleMenuPasswordMatching = 13672,
		BattleMenuTeamMatching = 13673,
		BattleMenuPrevQuest = 13700,
		BattleMenuNextQuest = 13710,
		BattleMenuPrevDeck = 13720,
		BattleMenuNextDeck = 13730,
		/// <summary>
		/// Digit keys 0 to 9 map to 13750 to 13759, so subtracting 13750 yields the digit, e.g.
		/// BattleMenuKeyNum7 = 13757 gives 7. Backspace follows at 13760.
		/// </summary>
		BattleMenuKeyNum0 = 13750,
		BattleMenuKeyNum1 = 13751,
		BattleMenuKeyNum2 = 13752,
		BattleMenuKeyNum3 = 13753,
		BattleMenuKeyNum4 = 13754,
		BattleMenuKeyNum5 = 13755,
		BattleMenuKeyNum6 = 13756,
		BattleMenuKeyNum7 = 13757,
		BattleMenuKeyNum8 = 13758,
		BattleMenuKeyNum9 = 13759,
		BattleMenuKeyBackSpace = 13760,
		BattleMenuQuestDetail = 13770,
		BattleMenuHelperSelect = 13771,
		BattleMenuJoinRoom = 13790,
		BattleMenuBattleStart = 13800,
		BattleMenuRoomReady = 13810,
		BattleMenuRoomReadyCancel = 13820,
		BattleMenuHelperSelectDecide = 13850,
		BattleMenuHelperSelectSort = 13851,
		/// <summary>
		/// Quest0 to Quest4 are 13900 to 13904, so the index is the value minus 13900.
		/// </summary>
		BattleMenuQuest0 = 13900,
		BattleMenuQuest1 = 13901,
		BattleMenuQuest2 = 13902,
		BattleMenuQuest3 = 13903,
		BattleMenuQuest4 = 13904,
		BattleMenuQuestModeSelectIcon = 13950,
		/// <summary>
		/// The six item buttons are 13960 to 13965, and their two-digit suffix equals the value
		/// minus 13960.
		/// </summary>
		BattleMenuSelectItemButton00 = 13960,
		BattleMenuSelectItemButton01 = 13961,
		BattleMenuSelectItemButton02 = 13962,
		BattleMenuSelectItemButton03 = 13963,
		BattleMenuSelectItemButton04 = 13964,
		BattleMenuSelectItemButton05 = 13965,
		Shop_GachaListButton = 14000,
		Shop_Normal_Gacha = 14001,
		Shop_Rare_Gacha = 14100,
		Shop_Chara_Gacha = 14150,
		Shop_Diamond = 14200,
		Shop_Heart = 14300,
		Shop_Gold = 14400,
		Shop_Extension = 14500,
		Shop_Single_Gacha = 14600,
		Shop_Ten_Gacha = 14700,
		Shop_Gacha_Button = 14705,
		Shop_Gacha_Detail = 14710,
		Shop_Gacha_BoxGachaDetail = 14720,
		Shop_Gacha_BoxGachaReset = 14721,
		Shop_AddTown = 14800,
		Shop_CoroTicket = 14900,
		Shop_ContentItem = 15000,
		Shop_AgreementMoney = 15100,
		Shop_AgreementShop = 15200,
		Shop_Tab_Decoration = 15300,
		Shop_Tab_Facility = 15310,
		Shop_Tab_Avatar = 15320,
		Shop_Tab_Dice = 15330,
		Shop_Lineup = 15400,
		Shop_ItemInfo = 15500,
		Shop_EventContent = 15550,
		Shop_Stamina = 15650,
		Shop_Passport = 15700,
		Shop_Buy = 15800,
		Shop_PassportDetail = 15900,
		Shop_RecommendCheck = 15950,
		Option_InputCode = 16000,
		Option_Option = 16100,
		Option_ETC = 16200,
		Option_OptionListId = 16300,
		Option_Help = 16400,
		Option_On = 16500,
		Option_Off = 16600,
		Option_Bar = 16700,
		Option_Switch = 16800,
		Combiner_Confirm = 17000,
		Combiner_Reset = 17100,
		Combiner_Sell = 17200,
		Combiner_Combine = 17300,
		Combiner_Evolve = 17400,
		MissionType_Main = 18000,
		MissionType_Daily = 18010,
		MissionType_LimitedTimeOffer = 18020,
		Mission_ListButtonId = 19000,
		Mission_Shortcut = 19100,
		Mission_ItemIcon = 19150,
		AvatarListButtonId = 19500,
		DiceListButtonId = 19510,
		Mail_ListButtonId = 20000,
		Mail_Tab_Present = 20100,
		Mail_Tab_Reception = 20200,
		Mail_Tab_Frend = 20300,
		Mail_Bundle = 20400,
		Mail_WithoutCard = 20401,
		InputNameRename = 21000,
		ChangeComment = 21100,
		ChangePlayerTitle = 21150,
		BalloonChoices = 21200,
		CloseBalloonChoices = 21300,
		ProfileTabProfile = 21400,
		ProfileTabBattleScore = 21410,
		ProfileTabReplay = 21420,
		GoTown = 21500,
		TeamProfile = 21600,
		ManagedTeamMember = 21700,
		TeamInvite = 21710,
		TeamInviteCancel = 21720,
		ReplayPlayStart = 21800,
		ReplayFavorite = 21810,
		ProfileSubButton = 21900,
		Chat_Tab_Face = 22000,
		Chat_Tab_Number = 22100,
		Chat_Select = 22200,
		Chat_Back = 22300,
		Chat_Send = 22400,
		Chat_Open = 22500,
		Team_Create = 23000,
		Team_Home_Setting = 23100,
		/// <summary>
		/// Team_RankingTag has the same value as Team_Create, 23000, so in C# the two names compare
		/// equal. A switch cannot have a case for each of them, and converting 23000 back to a name
		/// yields only one of them.
		/// </summary>
		Team_RankingTag = 23000,
		Team_Search = 23001,
		Team_Invite = 23002,
		Team_RankingBtn = 23010,
		Team_RequestJoin = 23020,
		Team_List_Item = 23050,
		Team_List_Filter = 23051,
		/// <summary>
		/// Team_CreateTeam shares 23100 with Team_Home_Setting, with the same consequences as the
		/// 23000 pair.
		/// </summary>
		Team_CreateTeam = 23100,
		Team_Home_Member = 23101,
		Team_Home_Requesting = 23102,
		Team_Home_Donation = 23103,
		Team_Home_Note = 23104,
		Team_Home_Ranking = 23105,
		Team_Home_Building = 23106,
		Team_Create_Member = 23110,
		Team_Create_Decide = 23120,
		Team_Create_Close = 23130,
		Team_Create_Style = 23140,
		Team_MemberList_Item = 23200,
		Team_MemberList_Sort = 23201,
		Team_MemberList_Member = 23220,
		Team_MemberList_Requested = 23230,
		Team_MemberList_Invited = 23240,
		Team_Profile_Request_Join = 23300,
		Team_Profile_Withdraw_Request = 23301,
		Team_Profile_Permit_Invite = 23302,
		Team_Profile_Reject_Invite = 23303,
		Team_Profile_Leave = 23304,
		Team_Profile_CardDetail = 23305,
		Team_Setting_Name = 23400,
		Team_Setting_Recruit = 23401,
		Team_Setting_Style = 23402,
		Team_Setting_Comment = 23403,
		Team_Setting_Leave = 23404,
		Team_BoardList_Delete = 23500,
		Team_BoardList_Edit = 23510,
		Team_BoardList_View = 23520,
		Team_BoardList_Create = 23530,
		Team_ChatButton = 23600,
		Team_BoardDetail_Send = 23700,
		Team_BoardCreate_Decide = 23800,
		Team_Reload = 23900,
		Team_Donation = 23910,
		Team_Building_Icon = 23920,
		Team_Change_Emblem = 23980,
		Member_ChangeSubLeader = 24000,
		Member_ChangeMember = 24005,
		Member_ChangeLeader = 24010,
		Member_Kick = 24020,
		Book_Top_Building = 25000,
		Book_Top_Decoration = 25010,
		Book_Top_Avatar = 25020,
		Book_List_Item = 25100,
		Book_Change_Level = 25200,
		Book_Avatar_Voice = 25300,
		Book_Avatar_Detaile = 25400,
		Login_Bonus_Close = 26000,
		Login_Bonus_NextCard = 26001,
		Login_Bonus_PassportShop = 26002,
		Passport_Detail = 26100,
		Passport_Shop = 26200,
		/// <summary>
		/// List_Balloon_Bg takes the base 27000 and balloons 1 to 7 follow at 27001 to 27007, so a
		/// balloon's number is its value minus 27000.
		/// </summary>
		List_Balloon_Bg = 27000,
		List_Balloon_1 = 27001,
		List_Balloon_2 = 27002,
		List_Balloon_3 = 27003,
		List_Balloon_4 = 27004,
		List_Balloon_5 = 27005,
		List_Balloon_6 = 27006,
		List_Balloon_7 = 27007,
		New_Chat_Open = 28000,
		New_Chat_Close = 28001,
		New_Chat_Size_Small = 28002,
		New_Chat_Size_Midium = 28003,
		New_Chat_Size_Large = 28004,
		New_Chat_Send = 28005,
		New_Chat_Update = 28006,
		New_Chat_Stamp = 28007,
		New_Chat_Conversation_Item = 28100,
		New_Chat_Channel_Item = 28200,
		New_Chat_Channel_Group = 28300,
		Stamp_Send = 29000,
		Stamp_Tab = 29001,
		Stamp_Item = 29100,
		Stamp_Type = 29200,
		Friend_Friend = 30000,
		Friend_Requesting = 30001,
		Friend_Requested = 30002,
		Friend_Research = 30003,
		Friend_Search = 30004,
		Friend_Recommend = 30005,
		Friend_Setting = 30006,
		Friend_Search_Search = 30007,
		Friend_Search_Id = 30008,
		Friend_Search_Name = 30009,
		Friend_Mute_All_Release = 30010,
		Friend_Assist = 30011,
		Friend_Sort = 30012,
		Friend_List_Item = 30100,
		RewardList_Player = 31000,
		RewardList_Team = 31001,
		/// <summary>
		/// League rewards run from D at 32000 up to SSS at 32006, so within this run a higher value
		/// means a higher league letter.
		/// </summary>
		RewardList_LeagueD = 32000,
		RewardList_LeagueC = 32001,
		RewardList_LeagueB = 32002,
		RewardList_LeagueA = 32003,
		RewardList_LeagueS = 32004,
		RewardList_LeagueSS = 32005,
		RewardList_LeagueSSS = 32006,
		RankingResult_Close = 33000,
		RankingPromotion_Close = 33001,
		ItemBoxItemList = 34000,
		ItemBoxItemUse = 34010,
		PlayerTitleSelectListButton = 35000,
	}

	/// <summary>
	/// ボタン種別
	/// </summary>
	public enum EButtonType
	{
		/// <summary>
		/// Button_Type_Num = 3 equals the number of members before it, so it marks the count of
		/// button types rather than naming a type.
		/// </summary>
		Button_Type_Normal = 0,
		Button_Type_Select_Toggle = 1,
		Button_Type_Select_Keep = 2,
		Button_Type_Num = 3,
	}

	/// <summary>
	/// 数値フォントの色
	/// </summary>
	public enum EFontValueColor
	{
		/// <summary>
		/// Values run from 0 without gaps, so every member from Yellow to OverlayCardDeco is an
		/// index below Num.
		/// </summary>
		Yellow = 0,
		Green = 1,
		Red = 2,
		Gray = 3,
		Orange = 4,
		Black = 5,
		White = 6,
		CardBlue = 7,
		CardGreen = 8,
		CardRed = 9,
		CardPurple = 10,
		CardLandmark = 11,
		CardHouse = 12,
		CardDeco = 13,
		/// <summary>
		/// Player1P to Player4P are 14 to 17, so the player slot is the value minus 13, e.g.
		/// Player3P = 16 gives 3.
		/// </summary>
		Player1P = 14,
		Player2P = 15,
		Player3P = 16,
		Player4P = 17,
		Player2v2_P2 = 18,
		Player2v2_P4 = 19,
		Player3v1_P1 = 20,
		Player3v1_P2 = 21,
		Player3v1_P3 = 22,
		Player3v1_P4 = 23,
		Player1v3_P1 = 24,
		Player1v3_P2 = 25,
		Player1v3_P3 = 26,
		Player1v3_P4 = 27,
		SortBarDefaut = 28,
		SortBarBlue = 29,
		SortBarGreen = 30,
		SortBarPurple = 31,
		SortBarRed = 32,
		SortBarWhite = 33,
		SortBarYellow = 34,
		/// <summary>
		/// Rank colours run from SSS at 35 down to D at 41, so a higher rank has a lower value.
		/// </summary>
		SortBarSSS = 35,
		SortBarSS = 36,
		SortBarS = 37,
		SortBarA = 38,
		SortBarB = 39,
		SortBarC = 40,
		SortBarD = 41,
		/// <summary>
		/// Overlay colours repeat the card colours in the same order, each 35 above its card
		/// counterpart. For example, CardBlue 7 becomes OverlayCardBlue 42, and CardDeco 13 becomes
		/// OverlayCardDeco 48.
		/// </summary>
		OverlayCardBlue = 42,
		OverlayCardGreen = 43,
		OverlayCardRed = 44,
		OverlayCardPurple = 45,
		OverlayCardLandmark = 46,
		OverlayCardHouse = 47,
		OverlayCardDeco = 48,
		/// <summary>
		/// Num = 49 equals the count of colours 0 to 48, so it marks the end of the range rather
		/// than a colour.
		/// </summary>
		Num = 49,
	}

	/// <summary>
	/// 金額の桁
	/// </summary>
	public enum EMoneyDigit
	{
		/// <summary>
		/// Each value equals the number of zeros in its place value, so Digit_10000 = 4, and 10 to
		/// the 4th power gives 10000.
		/// </summary>
		Digit_1 = 0,
		Digit_10 = 1,
		Digit_100 = 2,
		Digit_1000 = 3,
		Digit_10000 = 4,
		Digit_100000 = 5,
		Digit_1000000 = 6,
		Digit_10000000 = 7,
		Digit_100000000 = 8,
		/// <summary>
		/// Digit_Num = 9 counts the places Digit_1 to Digit_100000000, which covers amounts of up
		/// to nine digits.
		/// </summary>
		Digit_Num = 9,
	}

	/// <summary>
	/// ポップアップのボタン配置
	/// </summary>
	public enum EPopUpLayout
	{
		/// <summary>
		/// Each value is its button count minus one, e.g. Button3 = 2.
		/// </summary>
		Button1 = 0,
		Button2 = 1,
		Button3 = 2,
		Button4 = 3,
	}

	/// <summary>
	/// プレイヤーのマッチング種別
	/// </summary>
	public enum PlayerMatchingType
	{
		/// <summary>
		/// Normal is 0, the default of any unassigned field of this type.
		/// </summary>
		Normal = 0,
		COM = 1,
		Host = 2,
	}

	/// <summary>
	/// ポップアップウィンドウ種別
	/// </summary>
	public enum PopUpWindowType
	{
		Normal = 0,
		Tutorial = 1,
		Error = 2,
	}

	/// <summary>
	/// ルームの状態
	/// </summary>
	public enum RoomState
	{
		/// <summary>
		/// None is 0, so a RoomState that was never set reads None.
		/// </summary>
		None = 0,
		Offline = 1,
		WaitingPlayer = 2,
		WaitingEntryPlayer = 3,
		OnlineOwnerReady = 4,
		OnlineReady = 5,
		OnlineNotReady = 6,
		OnlineDisconnected = 7,
	}
}
