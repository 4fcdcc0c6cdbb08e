using System.Collections.Generic;

namespace Machikoro.LocalModel
{
	// 端末に保存するチャットの情報
	public class ChatModel
	{
		// 選択中のグローバルチャットのチャンネル番号(1から)
		public int CurrentGlobalChatRoomId = 1;
		// チーム・個人チャンネルの最終発言/既読時刻
		public List<ChatChannelSaveData> ChatChannelSaveDataList = new List<ChatChannelSaveData>();
	}
}
