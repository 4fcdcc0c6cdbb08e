/*
 * Wraps one received chat message as a read-only view: the constructor copies id, sender id, name,
 * team, avatar, text, stamp, timestamp and expiry from the chat client's message, and nothing
 * changes afterwards. ChatViewModel queues these and channels hold them.
 */
using Machikoro;
using Machikoro.Model;

namespace Machikoro {
	public class ChatMessageViewModel {
		public string MessageId { get; private set; }
		public ulong PlayerId { get; private set; }
		public long SId { get; private set; }
		public string PlayerName { get; private set; }
		public ulong TeamId { get; private set; }
		public int AvatarId { get; private set; }
		public string Body { get; private set; }
		public int StampId { get; private set; }
		public int TimeStamp { get; private set; }
		public int ExpireAt { get; private set; }

		public ChatMessageViewModel(ChatClient.ChatMessage message){
			MessageId = message.id;
			PlayerId = message.playerId;
			SId = message.sId;
			PlayerName = message.playerName;
			TeamId = message.teamId;
			AvatarId = message.avatarId;
			Body = message.body;
			StampId = message.stampId;
			TimeStamp = message.timestamp;
			ExpireAt = message.expireAt;
		}

	}
}
