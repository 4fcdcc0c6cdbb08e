using System;

namespace Machikoro.LocalModel
{
	/// <summary>
	/// 端末に保存するチャットチャンネルの情報（チームは ChannelId 0）.
	/// </summary>
	[Serializable]
	public class ChatChannelSaveData
	{
		public ulong ChannelId;
		public string Name;
		public int AvatorId;
		public int LastActionTime;
		public int LastReadTime;
	}
}
