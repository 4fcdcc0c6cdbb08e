/*
 * Read-only view of one mail: Setup copies id, title and body, converts the ISO send time to Unix
 * time, and sets a fixed sender label and avatar 1.
 */
using LitJson;
using Machikoro.Model;
using Machikoro;
using Machikoro.LocalModel;

namespace Machikoro {
	public class MailViewModel
	{
		public ulong Id { get; private set; }
		public string Title { get; private set; }
		public string Body { get; private set; }
		public long SendAt { get; private set; }
		public string Sender { get; private set; }
		public int AvatarId { get; private set; }
		public bool New { get; private set; }

		public MailViewModel(){
			
		}
		public MailViewModel (WipMailModel model)
		{
			Setup (model);
		}
		public void Setup(WipMailModel model) {
			Id = model.id;
			Title = model.title;
			Body = model.message;
			SendAt = MachikoroClient.IsoTimeToUnixTime (model.send_at);
			Sender = "運営";
			AvatarId = 1;
			// A mail is new until the server's receive flag is set or OnRead clears it.
			New = !model.receive_flg;
		}

		public void OnRead(){
			New = false;
		}
	}
}
