/*
 * Another player's profile as the server sends it: ids, name, comment, avatar, title, level, last
 * activity time, current and best ranking, helper card, and the friendship, cheer, team and battle
 * summary data.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 他のプレイヤーのプロフィール
	/// </summary>
	[Serializable]
	public class PlayerDataModel
	{
		public ulong id;
		public string s_id;
		public string name;
		public string comment;
		public int avatar_id;
		public int title_id;
		public int level;
		public string last_activity_at;
		public RankingInfo ranking;
		public RankingInfo ranking_best;
		public CardModel helper_card;
		public FriendshipModel friendship;
		public CheerModel cheer;
		public PlayerTeamModel team;
		public string team_member;
		public BattleAchievementModel battle_summary;
	}
}
