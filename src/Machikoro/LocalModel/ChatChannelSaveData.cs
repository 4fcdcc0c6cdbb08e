/*
 * Holds one chat channel's saved name, avatar, and last action and read times.
 */
namespace Machikoro.LocalModel
{
	// チャンネル1つ分の保存データ(チームはChannelId 0)
	public class ChatChannelSaveData
	{
		public ulong ChannelId;
		public string Name;
		public int AvatorId;
		public int LastActionTime;
		public int LastReadTime;
	}
}
