/*
 * A friend relation, with its status string and friendship point.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// フレンド関係
	/// </summary>
	[Serializable]
	public class FriendshipModel
	{
		public string status;
		public int point;
	}
}
