/*
 * Client-side store of everything the server returns. Each API response fills part of it, mapped
 * by field name, so field names must keep matching their JSON keys. Most reference fields start
 * null. ref_decks, battle_player_profiles and help_card_player_profile start as fixed-length
 * arrays of null slots. Fields marked JsonIgnore hold client-only state and are never mapped from
 * responses.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Machikoro.Model
{
	/// <summary>
	/// サーバーから受け取るモデル全体 (各 API の応答はこの一部を持つ)
	/// </summary>
	[Serializable]
	public class MachikoroModel
	{
		public PlayerStatus player;
		public CardModel[] player_cards;
		public MiscItemModel[] player_items;
		public AfterLoginStatus after_login_status;
		public DecksModel deck_header;
		public DeckModel[] decks;
		/// <summary>
		/// Starts as three null slots, so code reading it must check each slot for null.
		/// </summary>
		public DeckModel[] ref_decks = new DeckModel[3];
		public PlayerDataModel[] friends_friends;
		public PlayerDataModel[] friends_requested;
		public PlayerDataModel[] friends_requesting;
		public PlayerDataModel[] friends_mute;
		public PlayerDataModel[] friends_search;
		public PlayerDataModel ref_player_profile;
		/// <summary>
		/// Sized to Machikoro.Battle.Constant.MaxPlayers up front with null entries, one slot per
		/// possible player.
		/// </summary>
		public PlayerDataModel[] battle_player_profiles = new PlayerDataModel[Machikoro.Battle.Constant.MaxPlayers];
		public PlayerDataModel[] help_card_player_profile = new PlayerDataModel[Machikoro.Battle.Constant.MaxPlayers];
		public PlayerDataModel[] town_people_profiles;
		public BattleReplayInfo[] replays;
		public BattleReplayModel ref_replay;
		public BattleRecall recall_com_battle;
		public BattleRecall recall_multi_battle;
		public Battle current_com_battle;
		public Battle current_multi_battle;
		public BattleResult last_battle_result;
		public TeamInfo my_team;
		public TeamInfo ref_team;
		public TeamFlagsModel team_flags;
		public BannerModel[] banners;
		public Ranking current_ranking;
		public Ranking last_ranking;
		public RankingLeagueMotion league_motion;
		public PlayerFlagsModel having_flags;
		public PresentModel[] present_list;
		public WipMailModel[] mail_list;
		public QuestStatusModel[] quest_list;
		public CardBookModel[] card_book_list;
		public GachaProductModel[] gacha_list;
		public GachaResultModel gacha_result;
		public LoginBonusModel[] login_bonuses;
		public ScheduleBuffEffectModel[] buff_effects;
		public ReviewPointModel[] review_points;
		public Checker checker;
		public TeamBbs team_bbs;
		public TeamBbsListItem[] team_bbs_list;
		public MissionStatsModel mission_stats;
		public MissionStatusModel[] mission_list;
		public DynamicConfig dynamic_config;
		public AndroidInfo[] android_list;
		public QualityInfo[] quality_info;
		/// <summary>
		/// Maps each ShopType to its list of shop products.
		/// </summary>
		public Dictionary<ShopType, ShopProductModel[]> shop_item_map;
		/// <summary>
		/// A client-only list, created empty so results can be appended without a null check.
		/// </summary>
		[JsonIgnore] public List<MissionResult> mission_results = new List<MissionResult>();
		[JsonIgnore] public GameProgress tutorial_status;
		/// <summary>
		/// Client-side flags, kept out of JSON, that record whether the helper count and the
		/// information have already been shown.
		/// </summary>
		[JsonIgnore] public bool HasShownHelperCount;
		[JsonIgnore] public bool HasShownInformation;
		/// <summary>
		/// A client-only player id, kept out of JSON mapping.
		/// </summary>
		[JsonIgnore] public ulong req_player_id_open_profile;
	}
}
