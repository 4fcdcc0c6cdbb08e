/*
 * The local player's own status: profile data with raw and display names and comments, level and
 * exp, currencies (with diamonds split into free, iOS and Android), tickets, heart and stamina
 * with their maxima, friend and card caps, ranking, battle summary and helper card.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 自分のプレイヤー情報
	/// </summary>
	[Serializable]
	public class PlayerStatus
	{
		public ulong id;
		public string s_id;
		public string name;
		public string comment;
		public string safe_name;			// 表示用の名前
		public string safe_comment;			// 表示用のコメント
		public int avatar_id;
		public int title_id;
		public int level;
		public int exp;
		public int gold;
		public int diamond_free;
		public int diamond_ios;
		public int diamond_android;
		public int koro_ticket;
		public int heart;
		public int heart_max;
		public int stamina;
		public int stamina_max;
		public int friend_max;
		public int card_max;
		public bool has_link_auth_id;
		public CheerModel cheer;
		public RankingInfo ranking;
		public RankingInfo ranking_best;
		public BattleAchievementModel battle_summary;
		public CardModel helper_card;
		/// <summary>
		/// These time fields are longs with a trailing underscore, unlike the string times used
		/// elsewhere. Their names must still match their JSON keys exactly.
		/// </summary>
		public long passport_end_at_;
		public long novice_end_at_;
		public long last_stamina_heal_at_;
		public long last_heal_at_;
	}
}
