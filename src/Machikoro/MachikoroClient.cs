/*
 * Client singleton that owns the view model, the game options and the parameters of the next
 * battle, with static helpers that the rest of the game reaches through Instance. Load reads every
 * device model from its JSON file at start-up, and each Save method writes one model back after it
 * changes. Server time is the device clock plus ServerUnixTimeOffset, and the time texts, shop
 * windows and town gold all read it. Town gold is stored per building on the device, copied into
 * sendingGold and sendingCount when a request is built, and subtracted once the server confirms.
 * Before a battle is sent, player settings are trimmed and parked in cutPlayerSettings under a
 * per-player key; they are put back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Machikoro.Battle;
using Machikoro.LocalKludgyModel;
using Machikoro.Model;

namespace Machikoro
{
	/// <summary>
	/// Machikoroクライアント本体. ViewModel と端末保存データ、時刻、バトル準備、街の集金をまとめる.
	/// </summary>
	public class MachikoroClient : EngineSingleton<MachikoroClient>
	{
		#region Save File Names
		private const string SaveExtension = ".json";
		private const string AuthFileName = "auth";
		private const string SaveFileName = "save";
		private const string ChatFileName = "chat";
		private const string TownIncomeFileName = "town_income";
		private const string ReviewFileName = "review";
		private const string MiscFileName = "misc";
		private const string KludgyFileName = "kludgy";
		private const string OptionFileName = "option";
		#endregion

		private MachikoroViewModel viewModel = new MachikoroViewModel();
		/// <summary>
		/// Load may replace this instance with a parsed one, so read GameOption again after a load
		/// instead of holding the old object.
		/// </summary>
		private GameOptionModel gameOption = new GameOptionModel();
		/// <summary>
		/// Each Setup method assigns a new instance, so a battle starts from fresh params rather
		/// than the previous battle's.
		/// </summary>
		private BattleParams battleParams = new BattleParams();
		// 送信前に切り取ったプレイヤー設定（PlayerId/NpcId ごと）
		private Dictionary<string, BattlePlayerSettings> cutPlayerSettings = new Dictionary<string, BattlePlayerSettings>();

		public HomeSceneStartPoint HomeStartPoint { get; set; }

		public static MachikoroViewModel ViewModel { get { return Instance.viewModel; } }
		public static GameConfig GameConfig { get { return ResourceManager.GameDatabase.GameConfig; } }
		public static GameOptionModel GameOption { get { return Instance.gameOption; } }
		public static BattleParams BattleParams { get { return Instance.battleParams; } }

		public static bool IsLogIn
		{
			// True only once the server model holds a player.
			get { return ViewModel.ServerModel != null && ViewModel.ServerModel.player != null; }
		}

		public static string AssetsVersion { get { return ViewModel.AssetVersion; } }
		public static string MachikoName { get { return ResourceManager.CommonTextTable.GetText("MachikoName"); } }

		#region Platform
		public static string PlatformName
		{
			// Every platform other than iPhone, the editor included, reports android.
			get { return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android"; }
		}
		public static string OSDetail { get { return SystemInfo.operatingSystem; } }
		public static string DeviceModel { get { return SystemInfo.deviceModel; } }

		public static string GenerateUdid()
		{
			// Format N gives 32 hex digits with no hyphens, and each call returns a new value.
			return Guid.NewGuid().ToString("N");
		}

		public static Uri GetUrlScheme()
		{
			return new Uri(ResourceManager.UrlTextTable.GetText("URL_SCHEME"));
		}

		public static void OpenUrl(string url)
		{
			Application.OpenURL(url);
		}

		public static void OpenStoreUrl()
		{
			OpenUrl(ResourceManager.UrlTextTable.GetText("STORE_URL"));
		}

		public static void OpenReviewUrl()
		{
			OpenUrl(ResourceManager.UrlTextTable.GetText("REVIEW_URL"));
		}

		public static void OpenOfficialSiteUrl()
		{
			OpenUrl(ResourceManager.UrlTextTable.GetText("OFFICIAL_SITE_URL"));
		}

		public static void Quit()
		{
			Application.Quit();
		}
		#endregion

		#region Save Data
		/// <summary>
		/// 端末の保存データを読み込む. 壊れたファイルがあれば false（そのモデルは初期値のまま）.
		/// </summary>
		public bool Load()
		{
			// Uses &= instead of && so every file is still read after one fails; a single broken
			// file makes the result false while the others still load.
			bool result = true;
			result &= LoadModel(AuthFileName, ref viewModel.LocalAuthModel);
			result &= LoadModel(SaveFileName, ref viewModel.LocalSaveModel);
			result &= LoadModel(ChatFileName, ref viewModel.LocalChatModel);
			result &= LoadModel(TownIncomeFileName, ref viewModel.LocalTownIncomeModel);
			result &= LoadModel(ReviewFileName, ref viewModel.LocalReviewModel);
			result &= LoadModel(MiscFileName, ref viewModel.LocalMiscModel);
			result &= LoadModel(KludgyFileName, ref viewModel.LocalKludgySaveModel);
			result &= LoadModel(OptionFileName, ref gameOption);
			return result;
		}

		private static bool LoadModel<T>(string fileName, ref T model) where T : class, new()
		{
			// A missing file is not an error: the model keeps its defaults, as on first launch.
			if (!SaveDataManager.ExistFile(fileName, SaveExtension))
			{
				return true;
			}
			string json;
			if (!SaveDataManager.LoadString(out json, fileName, SaveExtension))
			{
				return false;
			}
			try
			{
				T loaded = JsonUtility.FromJson<T>(json);
				// A parse that returns null or throws leaves the caller's model untouched, so its
				// defaults survive a broken file.
				if (loaded == null)
				{
					return false;
				}
				// Writes through ref into the caller's field, which replaces the whole object
				// rather than merging fields.
				model = loaded;
				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("save data " + fileName + " is broken: " + e.Message);
				return false;
			}
		}

		private static bool SaveModel(string fileName, object model)
		{
			// Returns whether the write succeeded; the public Save methods ignore this result.
			return SaveDataManager.SaveString(JsonUtility.ToJson(model), fileName, SaveExtension);
		}

		public void SaveAuthInfo(string d_id, string s_id)
		{
			viewModel.LocalAuthModel.d_id = d_id;
			viewModel.LocalAuthModel.s_id = s_id;
			SaveModel(AuthFileName, viewModel.LocalAuthModel);
		}

		public void SaveSaveModel() { SaveModel(SaveFileName, viewModel.LocalSaveModel); }
		public void SaveChatModel() { SaveModel(ChatFileName, viewModel.LocalChatModel); }
		public void SaveReviewModel() { SaveModel(ReviewFileName, viewModel.LocalReviewModel); }
		public void SaveMiscModel() { SaveModel(MiscFileName, viewModel.LocalMiscModel); }
		public void SaveKludgySaveModel() { SaveModel(KludgyFileName, viewModel.LocalKludgySaveModel); }
		public void SaveGameOption() { SaveModel(OptionFileName, gameOption); }
		private void SaveTownIncomeModel() { SaveModel(TownIncomeFileName, viewModel.LocalTownIncomeModel); }

		public void SaveHelpFlag(HelpFlags flag)
		{
			// Sets the flag in the view model first, then writes the whole save model.
			viewModel.SetHelpFlag(flag);
			SaveSaveModel();
		}

		/// <summary>
		/// ログアウト: サーバーから受け取った情報を捨てる（端末の保存データは残す）.
		/// </summary>
		public static void OnLogout()
		{
			// Device models are kept. Only server data, errors, the shop list and the time offset
			// are reset, so ServerUnixTime follows the device clock until the offset is set again.
			ViewModel.ServerModel = new MachikoroModel();
			ViewModel.ClearSystemErrors();
			ViewModel.ClearShopList();
			ServerUnixTimeOffset = 0;
		}
		#endregion

		#region Refresh
		/// <summary>
		/// 表示中のステータスバーに最新のプレイヤー情報を反映する.
		/// </summary>
		public void RefreshPlayerStatus()
		{
			foreach (UI.PlayerStatusRoot root in FindObjectsOfType<UI.PlayerStatusRoot>())
			{
				// Roots with DisableUpdateInfo set keep what they currently show.
				if (!root.DisableUpdateInfo)
				{
					root.SetPlayerInfo(viewModel.PlayerInfo);
				}
			}
		}

		/// <summary>
		/// ハート・スタミナの回復を毎フレーム数える (PlayerInfoViewModel.Update が 1 秒ごとに反映).
		/// </summary>
		void Update()
		{
			viewModel.PlayerInfo.Update();
		}

		public void RefreshTownNps()
		{
			viewModel.UpdateMyNpcAvatar();
		}

		public void RefreshChat()
		{
			// Does nothing until the chat manager exists and has finished initializing.
			if (ChatManager.IsInstanced && ChatManager.Instance.initialized)
			{
				ChatManager.Instance.UpdateCurrentChatList();
			}
		}

		public void RefreshRanking()
		{
			foreach (UI.RankingMenuRoot root in FindObjectsOfType<UI.RankingMenuRoot>())
			{
				// Reloads whichever tab each ranking menu is showing.
				root.ChangeRanking(root.GetCurrentTag());
			}
		}
		#endregion

		#region Time
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>サーバー時刻と端末時刻の差（秒）. トークン取得時に記録される.</summary>
		public static long ServerUnixTimeOffset { get; set; }
		public static long LocalUnixTime { get { return DateTimeToUnixTime(DateTime.UtcNow); } }
		/// <summary>
		/// Device UTC seconds plus the offset: if the device runs 30 s behind the server, the
		/// offset is 30 and a device time of 1000 gives 1030.
		/// </summary>
		public static long ServerUnixTime { get { return LocalUnixTime + ServerUnixTimeOffset; } }

		public static DateTime UnixTimeToDateTime(long unixTime)
		{
			// Returns a UTC DateTime; texts shown in game-local time go through ToGameLocalTime.
			return UnixEpoch.AddSeconds(unixTime);
		}

		public static long DateTimeToUnixTime(DateTime dateTime)
		{
			// Converts to UTC first, so a Local DateTime gives the same seconds as its UTC
			// equivalent; the cast drops fractional seconds.
			return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		/// <summary>
		/// ISO 8601 の時刻文字列を Unix 時刻に. 空なら 0.
		/// </summary>
		public static long IsoTimeToUnixTime(string isoTime)
		{
			if (string.IsNullOrEmpty(isoTime))
			{
				return 0;
			}
			// AssumeUniversal reads a string with no offset as UTC; a string that cannot be parsed
			// throws FormatException.
			DateTimeOffset time = DateTimeOffset.Parse(isoTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
			return time.ToUnixTimeSeconds();
		}

		public static void DispCurrentTimeLog(string message)
		{
			Debug.Log(string.Format("[{0:HH:mm:ss.fff}] {1}", DateTime.Now, message));
		}

		/// <summary>基準時刻までの残り（過ぎていれば負）.</summary>
		public static TimeSpan GetLastUpdateTimeSpan(long unixTime)
		{
			// Positive while unixTime is still ahead of server now.
			return TimeSpan.FromSeconds(unixTime - ServerUnixTime);
		}

		public static int GetLastUpdateTimeDayNum(long unixTime)
		{
			TimeSpan span = GetLastUpdateTimeSpan(unixTime);
			// Any part of a day rounds up: 25 hours left gives 2, 1 second gives 1, and a time
			// already passed gives 0.
			return span.TotalSeconds <= 0 ? 0 : (int)Math.Ceiling(span.TotalDays);
		}

		/// <summary>
		/// 最終更新からの経過時間の表示（分前/時間前/日前）.
		/// </summary>
		public static string GetLastUpdateTimeString(long unixTime)
		{
			// Clamped at zero, so a time slightly ahead of the server reads as just now.
			TimeSpan elapsed = TimeSpan.FromSeconds(Math.Max(0, ServerUnixTime - unixTime));
			TextTable table = ResourceManager.CommonTextTable;
			if (elapsed.TotalHours < 1)
			{
				// At least 1 minute: something 20 seconds ago shows as 1 minute.
				return table.GetFormatText("TimeAgoMinutes", Math.Max(1, (int)elapsed.TotalMinutes));
			}
			if (elapsed.TotalDays < 1)
			{
				// Whole units truncate: 90 minutes shows 1 hour and 36 hours shows 1 day.
				return table.GetFormatText("TimeAgoHours", (int)elapsed.TotalHours);
			}
			return table.GetFormatText("TimeAgoDays", (int)elapsed.TotalDays);
		}

		public static string GetRemainedTimeString(long endTime)
		{
			return GetRemainedTimeString(endTime, ServerUnixTime);
		}

		/// <summary>
		/// 残り時間の表示（日/時間/分）.
		/// </summary>
		public static string GetRemainedTimeString(long endTime, long currentTime)
		{
			TimeSpan remained = TimeSpan.FromSeconds(Math.Max(0, endTime - currentTime));
			TextTable table = ResourceManager.CommonTextTable;
			if (remained.TotalDays >= 1)
			{
				// Passes the days and the remaining hours: 1 day 5 h 30 m passes 1 and 5.
				return table.GetFormatText("RemainedDays", remained.Days, remained.Hours);
			}
			if (remained.TotalHours >= 1)
			{
				return table.GetFormatText("RemainedHours", remained.Hours, remained.Minutes);
			}
			// Never shows 0 minutes: 40 seconds left, or a time already ended, both show 1.
			return table.GetFormatText("RemainedMinutes", Math.Max(1, remained.Minutes));
		}

		private static DateTime ToGameLocalTime(long unixTime)
		{
			// Adds GameConfig.UtcToLocalOffset seconds to UTC, so shown limits use the game's
			// fixed offset whatever the device time zone is.
			return UnixTimeToDateTime(unixTime).AddSeconds(GameConfig.UtcToLocalOffset);
		}

		public static string GetTimeShopLimitString(long endTime)
		{
			return ResourceManager.CommonTextTable.GetFormatText("ShopLimitDate", ToGameLocalTime(endTime));
		}

		public static string GetTimePassportLimitString(long endTime)
		{
			return ResourceManager.CommonTextTable.GetFormatText("PassportLimitDate", ToGameLocalTime(endTime));
		}

		public static string GetTimeLongString(long unixTime)
		{
			return ResourceManager.CommonTextTable.GetFormatText("TimeLong", ToGameLocalTime(unixTime));
		}
		#endregion

		#region Text
		public static string ToPriceText(PriceInfo price)
		{
			string text = ResourceManager.CommonTextTable.GetFormatText("Price" + price.Type, price.Num);
			// If the table has no text for this price type, the number is shown with group
			// separators in the current culture, e.g. 12000 as 12,000 in English.
			return text ?? price.Num.ToString("N0");
		}

		public static string RankingPlacementText(int placement)
		{
			// Zero or a negative placement means unranked.
			if (placement <= 0)
			{
				return ResourceManager.CommonTextTable.GetText("RankingPlacementNone");
			}
			return ResourceManager.CommonTextTable.GetFormatText("RankingPlacement", placement);
		}

		/// <summary>
		/// 検索IDを3桁ごとに区切る（"123456789" → "123 456 789"）.
		/// </summary>
		public static string ToFormattedPlayerSerachId(string searchId)
		{
			if (string.IsNullOrEmpty(searchId))
			{
				return string.Empty;
			}
			var builder = new StringBuilder();
			for (int i = 0; i < searchId.Length; i++)
			{
				// Groups from the left, so a length that is not a multiple of 3 leaves the short
				// group at the end: "1234567" gives "123 456 7".
				if (i > 0 && i % 3 == 0)
				{
					builder.Append(' ');
				}
				builder.Append(searchId[i]);
			}
			return builder.ToString();
		}
		#endregion

		#region Master Data
		public static bool HasEvolveRecipe(int cardId)
		{
			return ResourceManager.CardEvolveRecipeDatabase.GetRecipe(cardId) != null;
		}

		public static bool IsTutorialQuest(QuestData questData)
		{
			return questData != null && questData.QuestGroupId == GameConfig.TutorialQuestGroupId;
		}

		public static bool IsRankInPlayerRanking(int rank)
		{
			// Any positive rank counts as being in the ranking.
			return rank > 0;
		}

		public static int DiceIdToItemId(int diceId)
		{
			// Adds a fixed GameConfig offset; RestoreCutBattleSettingData subtracts the same
			// offset to recover the dice id.
			return diceId + GameConfig.DiceIdToItemIdOffset;
		}

		/// <summary>
		/// バトルアイテムIDをショップ商品IDに.
		/// </summary>
		public static List<int> ItemsToBattleSHopItems(List<int> battleItemIds)
		{
			var result = new List<int>();
			if (battleItemIds == null)
			{
				// Null input returns an empty list, never null.
				return result;
			}
			int offset = GameConfig.BattleItemIdToShopProductIdOffset;
			for (int i = 0; i < battleItemIds.Count; i++)
			{
				result.Add(battleItemIds[i] + offset);
			}
			return result;
		}
		#endregion

		#region Shop
		private static bool HasBuyableProduct(ShopType shopType)
		{
			List<ShopProductViewModel> products = ViewModel.GetShopProducts(shopType);
			if (products == null)
			{
				return false;
			}
			long now = ServerUnixTime;
			// A product is buyable when it is not sold out and now falls inside its window. A zero
			// StartAt or EndAt removes that bound, and EndAt itself is excluded.
			return products.Any(p => !p.IsSoldOut && (p.StartAt == 0 || p.StartAt <= now) && (p.EndAt == 0 || now < p.EndAt));
		}

		public static bool IsEnableBuyDiamond() { return HasBuyableProduct(ShopType.Diamond); }
		public static bool IsEnableBuyPassport() { return HasBuyableProduct(ShopType.Passport); }
		public static bool IsEnableBuyItemSet() { return HasBuyableProduct(ShopType.ItemSet); }
		#endregion

		#region Obtained Effects
		/// <summary>
		/// Seconds the status bars take to count up to the new value.
		/// </summary>
		private const float CountUpTime = 1.0f;

		private static UI.PlayerStatusRoot[] StatusRoots()
		{
			return FindObjectsOfType<UI.PlayerStatusRoot>();
		}

		public static void PlayObtainedDiamondEffect(int before, int now)
		{
			foreach (UI.PlayerStatusRoot root in StatusRoots())
			{
				// Every status bar on screen counts from before to now.
				root.SetDiamondValue(before, now, CountUpTime, 0f);
			}
		}

		public static void PlayObtainedGoldEffect(int before, int now)
		{
			foreach (UI.PlayerStatusRoot root in StatusRoots())
			{
				root.SetCoinValue(before, now, CountUpTime, 0f);
			}
		}

		public static void PlayObtainedHeartEffect(int before, int now)
		{
			PlayerInfoViewModel info = ViewModel.PlayerInfo;
			foreach (UI.PlayerStatusRoot root in StatusRoots())
			{
				// Redraws each bar from the current player info.
				root.SetPlayerInfo(info);
			}
		}

		public static void PlayObtainedStaminaEffect(int before, int now)
		{
			PlayerInfoViewModel info = ViewModel.PlayerInfo;
			foreach (UI.PlayerStatusRoot root in StatusRoots())
			{
				root.SetPlayerInfo(info);
			}
		}

		/// <summary>
		/// 獲得エフェクト: 個数ぶんのメダルを from から to へ飛ばす.
		/// </summary>
		public static void StartGetEffect(BattleMedalEffect effect, Vector3 from, Vector3 to, int num, float timePerItem)
		{
			// Playback lasts num × timePerItem seconds but never less than
			// BattleMedalEffect.DelayTime: 3 medals at 0.1 s last max(0.3, DelayTime).
			float playTime = Mathf.Max(num * timePerItem, BattleMedalEffect.DelayTime);
			effect.Play(num, playTime, from, to, Vector3.up, false);
		}
		#endregion

		#region Hash
		private static string Hash(params object[] values)
		{
			// Joins the values with colons using the invariant culture, so numbers format the same
			// under any device locale. The MD5 digest is returned as 32 lowercase hex characters.
			string source = string.Join(":", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray());
			using (MD5 md5 = MD5.Create())
			{
				byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
				return BitConverter.ToString(digest).Replace("-", "").ToLowerInvariant();
			}
		}

		/// <summary>集金APIの改ざん確認: md5("playerId:gold:count:ticket").</summary>
		public static string GetTownGoldHash(ulong playerId, int gold, int count, string ticket)
		{
			// The argument order sets the order of values in the hashed string.
			return Hash(playerId, gold, count, ticket);
		}

		/// <summary>ミッション達成APIの改ざん確認: md5("playerId:missionId").</summary>
		public static string GetMissionHash(ulong playerId, int missionId)
		{
			return Hash(playerId, missionId);
		}
		#endregion

		#region Town Gold
		private static TownIncomeModel TownIncome { get { return ViewModel.LocalTownIncomeModel; } }

		// 集金APIに渡した額と回数（受信時に未送信分から差し引く）
		private int sendingGold;
		private int sendingCount;

		private static long GetLastCollectedTime(ulong uniqueId)
		{
			// BuildingIds and CollectedTimes share indexes.
			int index = TownIncome.BuildingIds.IndexOf(uniqueId);
			if (index >= 0)
			{
				return TownIncome.CollectedTimes[index];
			}
			// 記録がない建物は今から貯まり始める
			long now = ServerUnixTime;
			// Also saves at once, so a building's start time survives a restart; merely reading a
			// new building's gold has this side effect.
			TownIncome.BuildingIds.Add(uniqueId);
			TownIncome.CollectedTimes.Add(now);
			Instance.SaveTownIncomeModel();
			return now;
		}

		/// <summary>
		/// 建物に貯まった街コイン: 最終集金から1分に1枚、レベルごとの上限まで、街の倍率をかける.
		/// </summary>
		public static int GetTownGoldOfBuilding(ulong uniqueId, float goldMul)
		{
			CardViewModel card = ViewModel.GetCard(uniqueId);
			if (card == null)
			{
				return 0;
			}
			// Whole minutes since the last collection, truncated by integer division and never
			// negative: a clock behind the record gives 0.
			long minutes = Math.Max(0, (ServerUnixTime - GetLastCollectedTime(uniqueId)) / 60);
			// The cap table is indexed by card level minus 1, so level 1 reads index 0.
			int cap = ResourceManager.CardDatabase.GetTownGoldCap(card.TownGoldIndex, card.Level - 1);
			int gold = (int)Math.Min(minutes, cap);
			// Example: 500 minutes with a cap of 300 gives 300, and at goldMul 1.5 that is 450;
			// the cast drops any fraction.
			return (int)(gold * goldMul);
		}

		/// <summary>
		/// 建物のコインを未送信分に加え、その建物の集金時刻を今にする.
		/// </summary>
		public static void LocalCollectTownGold(ulong uniqueId)
		{
			// Gold is computed before the time is reset; swapping these steps would always give 0.
			int gold = GetTownGoldOfBuilding(uniqueId, ViewModel.GetMyTownGoldMultiplier());
			// Makes sure the building has an entry, so the IndexOf below finds one.
			GetLastCollectedTime(uniqueId);
			int index = TownIncome.BuildingIds.IndexOf(uniqueId);
			TownIncome.CollectedTimes[index] = ServerUnixTime;
			// A collection of zero gold does not add to ReservedCount.
			if (gold > 0)
			{
				TownIncome.ReservedGold += gold;
				TownIncome.ReservedCount++;
			}
			Instance.SaveTownIncomeModel();
		}

		public static bool HasGoldCollectReserve()
		{
			return TownIncome.ReservedCount > 0;
		}

		public static int GetTownGoldCollectCount()
		{
			// Reading the count also records it as the amount being sent, so these getters must be
			// called when the request is built and before ServerCollectTownGold.
			Instance.sendingCount = TownIncome.ReservedCount;
			return Instance.sendingCount;
		}

		public static int GetCollectedTownGold()
		{
			// Whatever is returned here is exactly what ServerCollectTownGold later subtracts.
			Instance.sendingGold = TownIncome.ReservedGold;
			return Instance.sendingGold;
		}

		/// <summary>
		/// サーバーが受け取った分を未送信分から差し引く.
		/// </summary>
		public static void ServerCollectTownGold()
		{
			// Subtracts only what was sent, so collections made while the request was in flight
			// remain. With 120 reserved and 100 sent, 30 more collected leaves 50. Both results
			// are clamped at zero.
			TownIncome.ReservedGold = Math.Max(0, TownIncome.ReservedGold - Instance.sendingGold);
			TownIncome.ReservedCount = Math.Max(0, TownIncome.ReservedCount - Instance.sendingCount);
			// Zeroed so a second call subtracts nothing.
			Instance.sendingGold = 0;
			Instance.sendingCount = 0;
		}

		/// <summary>
		/// 差し引いた後の未送信分を保存する.
		/// </summary>
		public static void UpdateTownGold()
		{
			// ServerCollectTownGold does not save, so this call writes the result to the device.
			Instance.SaveTownIncomeModel();
		}
		#endregion

		#region Battle
		private static string PlayerKey(BattlePlayerSettings setting)
		{
			// NPCs are keyed "NPC_" plus NpcId and players by PlayerId, so the two never collide.
			// Detail lookups compare player_id text with this key, so NPC seats never match a
			// detail.
			return setting.IsNpc ? "NPC_" + setting.NpcId : setting.PlayerId.ToString();
		}

		/// <summary>
		/// Photonの部屋の情報からマルチバトルの設定を作る. 部屋に設定がなければ null.
		/// </summary>
		public static BattleSettings CreateMultiplayerBattleSetting(PhotonClient photon)
		{
			BattlePlayerSettings[] players = photon.RoomPlayerSettings;
			// Null or empty room settings give null rather than a battle with no players.
			if (players == null || players.Length == 0)
			{
				return null;
			}
			// The base settings come from the quest; the seats come from the room.
			BattleSettings settings = WebApi.BattleComStartTask.CreateBattleSettings(photon.RoomQuestId, null);
			// 空席はマスターが選んだ NPC (RoomNpcList) が座る.
			QuestData quest = ResourceManager.QuestDatabase.GetQuest(photon.RoomQuestId);
			for (int i = 0; i < players.Length; ++i)
			{
				if (players[i] == null)
				{
					// An empty seat i gets the quest NPC whose Id equals RoomNpcList[i], placed at
					// index i.
					players[i] = WebApi.BattleComStartTask.CreateNpcSeat(quest, ResourceManager.QuestDatabase, Array.Find(quest.NpcList, n => n.Id == photon.RoomNpcList[i]), i);
				}
			}
			settings.RandomSeed = (uint)photon.RoomRandomSeed;
			settings.RoomName = photon.CurrentRoom.Name;
			settings.AppId = photon.AppId;
			settings.Region = photon.CloudRegion;
			settings.QuestId = photon.RoomQuestId;
			settings.IsOnlineMode = true;
			// Sorted by PlayerIndex, whatever order the room listed them in.
			settings.PlayerSettings = players.OrderBy(p => p.PlayerIndex).ToArray();
			return settings;
		}

		/// <summary>
		/// 送信しなくてよいプレイヤー情報（カード、援軍）を切り取り、応答後の復元用に残す.
		/// </summary>
		public static void CutUnnecessaryPlayerSetting(ref BattleSettings settings)
		{
			// Cleared every time, so only the most recent cut can be restored.
			Instance.cutPlayerSettings.Clear();
			foreach (BattlePlayerSettings setting in settings.PlayerSettings)
			{
				// HelperPlayerInfo is copied but left on the setting; only Cards, TeamCards and
				// HelperCard are set to null below.
				Instance.cutPlayerSettings[PlayerKey(setting)] = new BattlePlayerSettings
				{
					Cards = setting.Cards,
					TeamCards = setting.TeamCards,
					HelperCard = setting.HelperCard,
					HelperPlayerInfo = setting.HelperPlayerInfo,
				};
				setting.Cards = null;
				setting.TeamCards = null;
				setting.HelperCard = null;
			}
		}

		/// <summary>
		/// 切り取った情報を戻し、サーバーの detail_json の内容（デッキ、サイコロ、持ち込みアイテム）を反映する.
		/// </summary>
		public static void RestoreCutBattleSettingData(ref BattleSettings settings, BattlePlayerDetail[] details)
		{
			int offset = GameConfig.BattleItemIdToShopProductIdOffset;
			foreach (BattlePlayerSettings setting in settings.PlayerSettings)
			{
				string key = PlayerKey(setting);
				BattlePlayerSettings cut;
				// A player with no saved cut keeps whatever the settings already hold.
				if (Instance.cutPlayerSettings.TryGetValue(key, out cut))
				{
					setting.Cards = cut.Cards;
					setting.TeamCards = cut.TeamCards;
					setting.HelperCard = cut.HelperCard;
					setting.HelperPlayerInfo = cut.HelperPlayerInfo;
				}
				// With null details, only the cut data is restored.
				BattlePlayerDetail detail = details == null ? null : details.FirstOrDefault(d => d.player_id.ToString() == key);
				if (detail == null)
				{
					continue;
				}
				setting.DeckId = detail.deck_id;
				if (detail.items != null && detail.items.Length > 0)
				{
					// Only the first item is read, as a dice item id; subtracting
					// DiceIdToItemIdOffset reverses DiceIdToItemId.
					setting.DiceId = detail.items[0] - GameConfig.DiceIdToItemIdOffset;
				}
				if (detail.battle_shop_items != null)
				{
					// Turns shop product ids back into battle item ids, reversing
					// ItemsToBattleSHopItems.
					setting.BattleItemIds = detail.battle_shop_items.Select(id => id - offset).ToList();
				}
			}
		}

		/// <summary>
		/// サーバーのバトル情報をこれから始めるバトルの設定にする.
		/// </summary>
		public bool SetupMultiplayerBattle(Model.Battle battle)
		{
			if (battle == null || battle.battle_settings == null)
			{
				// Returns false and keeps the previous battleParams when there is no battle or it
				// has no settings.
				return false;
			}
			battleParams = new BattleParams
			{
				BattleId = battle.id,
				BattleSettings = battle.battle_settings,
			};
			return true;
		}

		/// <summary>
		/// 中断した1人用バトルの再開: 設定と端末に残した中断データ.
		/// </summary>
		public void SetupBattleForResume(BattleRecall recall)
		{
			battleParams = new BattleParams
			{
				BattleId = recall.battle.id,
				BattleSettings = recall.battle.battle_settings,
				BattleResume = BattleResumeDataManager.Instance.LoadBattleResume(),
			};
		}

		/// <summary>
		/// 中断したマルチバトルの再開. useLocalResume なら端末の中断データも使う.
		/// </summary>
		public void SetupMultiplayerBattleForResume(BattleRecall recall, bool useLocalResume)
		{
			// Builds fresh params from the server battle, then adds the device's resume data if
			// requested.
			SetupMultiplayerBattle(recall.battle);
			if (useLocalResume)
			{
				battleParams.BattleResume = BattleResumeDataManager.Instance.LoadBattleResume();
			}
		}
		#endregion
		/// <summary>
		/// 中断したマルチバトルの再開: ルームのコマンド履歴とモデルから組み直した中断データで.
		/// </summary>
		public void SetupBattleForResume(ulong battleId, Battle.BattleResume resume)
		{
			// The server keeps the settings cut (BattleMultiStart): the rejoined room's player settings give back what was cut.
			BattleSettings room = CreateMultiplayerBattleSetting(EngineSingleton<PhotonManager>.Instance.Client);
			// The room's settings are built only to fill cutPlayerSettings. Passing null details
			// then copies those cards and helpers into resume.Settings by player key, without
			// touching deck, dice or items.
			CutUnnecessaryPlayerSetting(ref room);
			RestoreCutBattleSettingData(ref resume.Settings, null);
			// The resume's settings, with the cards now restored, become the battle's settings.
			battleParams = new BattleParams
			{
				BattleId = battleId,
				BattleSettings = resume.Settings,
				BattleResume = resume,
			};
		}
	}
}
