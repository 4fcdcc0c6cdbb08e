/*
 * Read-only view of cheer exchange with a friend: the constructor converts the model's sender and
 * receiver statuses to FriendCheerState and copies the sent and received counts.
 */
using Machikoro.Model;

namespace Machikoro {
	public class FriendCheerViewModel {
		public FriendCheerState SenderStatus { get; private set; }
		public FriendCheerState ReceiverStatus { get; private set; }
		public int SentCount { get; private set; }
		public int ReceivedCount { get; private set; }

		public FriendCheerViewModel(FriendCheerModel model){
			SenderStatus = model.sender_status.ToEnum<FriendCheerState>();
			ReceiverStatus = model.receiver_status.ToEnum<FriendCheerState>();
			SentCount = model.sent_count;
			ReceivedCount = model.received_count;
		}
	}
}
