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
		public CheerModel cheer;
		public RankingInfo ranking;
		public RankingInfo ranking_best;
		public BattleAchievementModel battle_summary;
		public CardModel helper_card;
		public string passport_end_at_;
		public string novice_end_at_;
	}
}
