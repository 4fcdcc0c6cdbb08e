/*
 * A team card id together with its exp.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// チームカード
	/// </summary>
	[Serializable]
	public class TeamCardStatusModel
	{
		public int team_card_id;
		public int exp;
	}
}
