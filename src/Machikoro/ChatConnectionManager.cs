using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Macross.Json;
using Machikoro;
namespace Machikoro {

public class ChatConnectionManager : EngineSingleton<ChatConnectionManager> {
	// Firebaseのベースになるの URL
	const string FIREBASE_BASE_URL = "https://townchat-dev.example/";

	// Firebaseで使えるトークン
	private string firebaseToken;

	private IFirebase refRoot;	// このアプリの基準となる場所（type = IFirebase）
	private bool isAuthed = false;

	private static DateTime dtUnixEpoch = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);

	// チャットのメッセージを持つクラス
	public class ChatMessage {
		public ulong playerId;		// 投稿プレイヤーのID
		public string playerName;	// 投稿プレイヤーの名前
		public ulong teamId;		// チームID
		public int avatarId;		// アバター画像ID
		public string body;			// 本文
		public int stampId;			// スタンプID
		public int timestamp;		// 投稿時刻
		
		public override string ToString() {
			return "playerId: " + playerId+ ", playerName:" + playerName+ ", teamId:" + teamId+ ", avatarId:" + avatarId+ ", body:" + body+ ", stampId:" + stampId+ ", timestamp:" + timestamp;
		}
	}

	public delegate void ChildAddedDelegate(ChatMessage message);
	public delegate void NotificationReceivedDelegate(ulong playerId, int timestamp);
	
	// Firebase
	public bool IsAuthed { get { return isAuthed; } }

	/// <summary>
	/// システムの初期化
	/// </summary>
	/// <param name="firebaseToken">Firebase token.</param>
	public void Init(string firebaseToken) {
		Log ("Init");
		this.firebaseToken = firebaseToken;
		refRoot = Firebase.CreateNew(FIREBASE_BASE_URL);
		// isAuthed becomes true only inside the success callback, so it stays false until the
		// server answers. A failed auth leaves it false and nothing else happens.
		refRoot.AuthWithCustomToken(firebaseToken, (auth) => { 
			Log("Firebase の認証に成功しました。");
			isAuthed = true;
		}, (e) => { 

		});
	}

	#region 公開用メソッド群
	
	/// <summary>
	/// グローバルチャットを開く（IFirebase はメッセージの送受信）
	/// </summary>
	/// <param name="channel">Channel.</param>
	/// <param name="ChildAddedFunc">Child added func.</param>
	public IFirebase OpenGlobalChat(ulong channel, ChildAddedDelegate ChildAddedFunc) {
		return OpenNewRoom("global", channel.ToString(), ChildAddedFunc);
	}
	
	/// <summary>
	/// 個チャットを開く（IFirebase はメッセージの送受信）
	/// </summary>
	/// <param name="targetPlayerId">Target player identifier.</param>
	/// <param name="ChildAddedFunc">Child added func.</param>
	public IFirebase OpenOneToOneChat(ulong targetPlayerId, ChildAddedDelegate ChildAddedFunc) {
		ulong myId = MachikoroClient.ViewModel.ServerModel.player.id;
		// Putting the smaller id first gives both players the same room, e.g. ids 42 and 7 both
		// give "7-42". Math.Min and Math.Max compare the ulong ids directly, so the full id appears
		// in the room name.
		string roomId = Math.Min(myId, targetPlayerId) + "-" + Math.Max(myId, targetPlayerId);
		
		return OpenNewRoom("one_to_one", roomId, ChildAddedFunc);
	}

	/// <summary>
	/// チームチャットを開く（IFirebase はメッセージの送受信）
	/// </summary>
	/// <param name="teamId">Team identifier.</param>
	/// <param name="ChildAddedFunc">Child added func.</param>
	public IFirebase OpenTeamChat(ulong teamId, ChildAddedDelegate ChildAddedFunc) {
		return OpenNewRoom("team", teamId.ToString(), ChildAddedFunc);
	}

	/// <summary>
	/// チャットの相手に通知を送る
	/// </summary>
	/// <param name="receiverId">Receiver identifier.</param>
	public void SendNotification(ulong receiverId) {
		ulong myId = MachikoroClient.ViewModel.ServerModel.player.id;
		long timestamp = GetCurrentUnixTime();
		// The sender's id is the key and the send time is the value, so a second notice to the
		// same receiver overwrites the first rather than adding another entry.
		string dbPath = "players/" + receiverId + "/talking_player_ids/" + myId;

		IFirebase child = refRoot.Child(dbPath);
		child.SetValue(timestamp);
	}

	/// <summary>
	/// チャットの相手から通知を受け取る設定を行う
	/// </summary>
	/// <param name="NotificationReceivedFunc">Notification received func.</param>
	public IFirebase SetNotificationReceiver(NotificationReceivedDelegate NotificationReceivedFunc) {
		ulong myId = MachikoroClient.ViewModel.ServerModel.player.id;
		string path = "players/" + myId + "/talking_player_ids";

		IFirebase child2 = refRoot.Child(path);
		Log (path + "の受信待ちを開始します。");

		child2.ChildAdded += new System.EventHandler<ChangedEventArgs>((s, e) => { 
			Log("通知を受信しました。");
			IDataSnapshot snapshot = e.DataSnapshot;

			// The key is the sender's player id and the value is the seconds written by
			// SendNotification. A key or value that does not parse throws inside the event
			// handler.
			ulong playerId = ulong.Parse(snapshot.Key);
			int timestamp = int.Parse(snapshot.StringValue);

			NotificationReceivedFunc(playerId, timestamp);
		});

		return child2;
	}
	
	/// <summary>
	/// メッセージを送信する
	/// </summary>
	/// <param name="body">Body.</param>
	/// <param name="stampId">Stamp identifier.</param>
	public void Send(IFirebase room, string body, int stampId) {
		long timestamp = GetCurrentUnixTime();

		IDictionary<string, object> dict = new Dictionary<string, object>();

		Machikoro.Model.MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
		dict.Add("player_id", model.player.id);
		dict.Add("player_name", model.player.name);			// プレイヤー名
		
		dict.Add("avatar_id", model.player.avatar_id);		// アバター画像のID
		dict.Add("body", body);								// みんなで雑談とかの本文
		dict.Add("stamp_id", stampId);						// スタンプ
		
		dict.Add("timestamp", timestamp);					// 時間


		// The team id is always written, with 0 meaning no team, because the receive side parses
		// team_id and expects it to be present.
		if (model.my_team.team != null) {
			dict.Add("team_id", model.my_team.team.id);
		}
		else {
			//チームに入っていないならゼロを明示的に入れておく
			dict.Add("team_id", 0);
		}

		// Push creates a new child under a generated key, so every send adds a message and none is
		// overwritten.
		room.Push().SetValue(dict);
		Log ("メッセージを送信しました。");
	}

	/// <summary>
	/// Firebase なら Un Auth する
	/// </summary>
	public void CloseConnection() {
		Log("接続を終了します。");
		// UnAuth does not remove the ChildAdded handlers that were added earlier.
		refRoot.UnAuth();
	}
	
	#endregion 公開用メソッド群
	
	
	#region private Method


	/// <summary>
	/// チャットの相手と通信を行うIFirebase を生成する
	/// </summary>
	/// <param name="ChildAddedFunc">Child added func.</param>
	private IFirebase OpenNewRoom(string roomCategory, string roomId, ChildAddedDelegate ChildAddedFunc) {
		// Path layout is data/<category>/<roomId>/messages, for example data/team/12/messages.
		string path = "data/" + roomCategory + "/" + roomId + "/messages";
		IFirebase child = refRoot.Child(path);

		// ここから Firebase でのイベント登録
		child.ChildAdded += new System.EventHandler<ChangedEventArgs>((s, e) => { 
			Log(path + " の新しいメッセージを受信しました:");

			IDataSnapshot snapshot = e.DataSnapshot;
			// Every field is read through StringValue and parsed, so a message that lacks any
			// field, or has a non-numeric one, throws here and the callback is never called.
			ulong playerId = ulong.Parse(snapshot.Child("player_id").StringValue);
			string playerName = snapshot.Child("player_name").StringValue;
			ulong teamId = ulong.Parse(snapshot.Child("team_id").StringValue);
			int avatarId = int.Parse(snapshot.Child("avatar_id").StringValue);
			string body = snapshot.Child("body").StringValue;
			int stampId = int.Parse(snapshot.Child("stamp_id").StringValue);
			// The stored value is a long, but here it is parsed as int. That still fits until the
			// seconds pass int.MaxValue.
			int timestamp = int.Parse(snapshot.Child("timestamp").StringValue);
			
			ChatMessage message = new ChatMessage();
			message.playerId = playerId;
			message.playerName = playerName;
			message.teamId = teamId;
			message.avatarId = avatarId;
			message.body = body;
			message.stampId = stampId;
			message.timestamp = timestamp;

			ChildAddedFunc(message);
			}
		);

		return child;
	}
	
	private void Log(string message) {
	}
	
	// javascript の Date.now() / 1000 と同じ。時間基本の秒は、1970-1-1 からの秒。
	private long GetCurrentUnixTime() {
		DateTime dt = DateTime.Now;
		dt = dt.ToUniversalTime();
		// Gives whole seconds since the Unix epoch in UTC, with the fraction cut off.
		return (long)(dt - dtUnixEpoch).TotalSeconds;
	}
	
	// 時間基本の秒から DateTime を取得する
	private DateTime GetDateTimeFromUnixTime(long unixTime) {
		return dtUnixEpoch.AddSeconds(unixTime);
	}

	#endregion private Method
}

}
