/*
 * Cheer exchange state between two players: each side's status string, and the sent and received
 * counts.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 応援の送受信
	/// </summary>
	[Serializable]
	public class FriendCheerModel
	{
		public string sender_status;
		public string receiver_status;
		public int sent_count;
		public int received_count;
	}
}
