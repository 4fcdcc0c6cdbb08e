/*
 * Serializable models that the client stores on the device, one JSON file per model, and reads
 * back at start-up. Most of them are plain fields. MiscModel reads server time to decide whether
 * to show the recommended item. GameOptionModel saves itself through the client singleton when the
 * quality changes.
 */
using System;
using System.Collections.Generic;
using Machikoro.LocalModel;

namespace Machikoro.LocalKludgyModel
{
	/// <summary>
	/// 端末の認証情報.
	/// </summary>
	[Serializable]
	public class AuthModel
	{
		public string d_id;
		public string s_id;
	}

	/// <summary>
	/// 端末に保存する進行情報.
	/// </summary>
	[Serializable]
	public class SaveModel
	{
		public int NextQuestId;
		public int NextQuestGroupId;
		public int HelpFlags;
		public int HelpFlags2;
		public int HelpFlags3;
		public ulong AnalysisFlags;
		public int LocalTeamMemberStatus;
		/// <summary>
		/// A device with no save file starts from this deck index; a loaded file overwrites it.
		/// </summary>
		public int LastBattleDeckId = MachikoroViewModel.MinBattleDeckIndex;
		public long LoginAt;
		public int LoginDays;
		public List<ulong> ConfirmedFriendIds = new List<ulong>();
	}

	/// <summary>
	/// 街の集金情報. 建物ごとの最終集金時刻と、サーバーへ未送信の集金額.
	/// </summary>
	[Serializable]
	public class TownIncomeModel
	{
		/// <summary>
		/// Parallel to CollectedTimes: index i of both lists belongs to the same building, so
		/// entries must be appended together.
		/// </summary>
		public List<ulong> BuildingIds = new List<ulong>();
		public List<long> CollectedTimes = new List<long>();
		/// <summary>
		/// Gold collected on the device but not yet confirmed by the server, with the number of
		/// collections that produced it; MachikoroClient subtracts what it sent once the server
		/// accepts it.
		/// </summary>
		public int ReservedGold;
		public int ReservedCount;
	}

	/// <summary>
	/// レビュー誘導の状態.
	/// </summary>
	[Serializable]
	public class ReviewModel
	{
		public const int ReviewPointNum = 16;

		public bool HasNotReviewed = true;
		/// <summary>
		/// The array is sized by ReviewPointNum, so a review point index must stay below 16.
		/// </summary>
		public bool[] ReviewPointDoneList = new bool[ReviewPointNum];
	}

	/// <summary>
	/// その他の端末保存情報.
	/// </summary>
	[Serializable]
	public class MiscModel
	{
		public ulong LastPlayedRankingId;
		public ulong ToPlayResultRankingId;
		public long RecommendShopItemHiddenAt;
		/// <summary>
		/// Parallel lists: QuestUnlockEventGroupIds[i] is the group recorded for
		/// QuestUnlockEventStoryIds[i], and OnQuestUnlockEvent keeps them aligned.
		/// </summary>
		public List<int> QuestUnlockEventStoryIds = new List<int>();
		public List<int> QuestUnlockEventGroupIds = new List<int>();

		/// <summary>
		/// おすすめ商品の表示. 非表示にした日のうちは出さない.
		/// </summary>
		public bool DisplaysRecommendShopItem
		{
			get
			{
				// Zero means the item was never hidden or the state was reset, so it shows.
				if (RecommendShopItemHiddenAt == 0)
				{
					return true;
				}
				// Compares the UTC calendar day of the hide time with the UTC day of server now:
				// hidden at 23:50 UTC, it shows again from 00:00 UTC the next day.
				return MachikoroClient.UnixTimeToDateTime(RecommendShopItemHiddenAt).Date != MachikoroClient.UnixTimeToDateTime(MachikoroClient.ServerUnixTime).Date;
			}
		}

		public void DisplayOffRecommendShopItem()
		{
			RecommendShopItemHiddenAt = MachikoroClient.ServerUnixTime;
		}

		public void ResetRecommendShopItemDisplayState()
		{
			RecommendShopItemHiddenAt = 0;
		}

		/// <summary>
		/// ストーリーの解放イベントが未再生か（解放済みのグループが記録されていない）.
		/// </summary>
		public bool IsQuestUnlockEvent(int storyId)
		{
			return !QuestUnlockEventStoryIds.Contains(storyId);
		}

		public void OnQuestUnlockEvent(int storyId, int groupId)
		{
			// A story already recorded has its group updated in place, so each story id appears
			// once; a new story is appended to both lists at the same index.
			int index = QuestUnlockEventStoryIds.IndexOf(storyId);
			if (index < 0)
			{
				QuestUnlockEventStoryIds.Add(storyId);
				QuestUnlockEventGroupIds.Add(groupId);
			}
			else
			{
				QuestUnlockEventGroupIds[index] = groupId;
			}
		}
	}

	/// <summary>
	/// 旧形式から引き継いだ保存情報.
	/// </summary>
	[Serializable]
	public class KludgySaveModel
	{
	}

	/// <summary>
	/// ゲームオプション（音量、表示、画質、並び替えの記憶）.
	/// </summary>
	[Serializable]
	public class GameOptionModel
	{
		public const int SortGroupNum = 32;

		public float MusicVolume = 1f;
		public float SoundVolume = 1f;
		public float VoiceVolume = 1f;
		public bool ShowBattleIncomeDetail = true;
		public bool DeniesChat;
		public bool IsNotificationEnabled = true;
		public int QualityId;
		public int[] SortGroupMem = new int[SortGroupNum];

		public void SetQualityId(int qualityId)
		{
			QualityId = qualityId;
			// Writes the whole option model at once, so the quality choice persists without
			// another save.
			EngineSingleton<MachikoroClient>.Instance.SaveGameOption();
		}
	}
}
