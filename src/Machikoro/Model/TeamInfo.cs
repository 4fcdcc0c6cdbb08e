/*
 * Team details: the team itself, its members and its requesting and accepted members, suggested
 * teams, requesting and accepted teams, and team card states.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 自分・他のチームの詳細
	/// </summary>
	[Serializable]
	public class TeamInfo
	{
		public Team team;
		public PlayerDataModel[] members;
		public PlayerDataModel[] requesting_members;
		public PlayerDataModel[] accepted_members;
		public Team[] suggested_teams;
		public Team[] requesting_teams;
		public Team[] accepted_teams;
		public TeamCardStatusModel[] team_cards;
	}
}
