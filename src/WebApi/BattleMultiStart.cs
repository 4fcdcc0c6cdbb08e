/*
 * Starts a multiplayer battle for the current Photon room. The constructor reads the app id,
 * region and room name from the Photon client, then builds settings from it. Init turns those into
 * per-member details, the 2-on-2 partner ids and a trimmed settings JSON. AddPostParam sends all
 * of this, with the member details written by hand as a JSON array. On response, the trimmed
 * settings are restored from the server's detail_json, attached to the returned battle and stored
 * through SetBattleModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Machikoro;
using Machikoro.Battle;
using Machikoro.Model;


namespace WebApi {
	public class BattleMultiStart : AppWebApi {
		// ------------------------------ construction
		public BattleMultiStart(PhotonClient photon, int diceId, List<int> items, ulong helpeprId) : base(ApiId.BattleMultiStart, false) {
			string appId = photon.AppId;
			string region = photon.CloudRegion;
			string roomId = photon.CurrentRoom.Name;
			// When no settings can be built, Init is not called, and every request property keeps
			// its default value.
			BattleSettings settings = MachikoroClient.CreateMultiplayerBattleSetting(photon);
			if (settings != null) {
				int questId = settings.QuestId;
				
				Init(appId, region, roomId, questId, settings, diceId, items, helpeprId);
			}
		}
		
		
		
		// ------------------------------ user members
		public string AppId {
			get; private set;
		}
		public string Region {
			get; private set;
		}
		public string RoomId {
			get; private set;
		}
		public List<RequestPlayerDetail> MemberDetails {
			get; private set;
		}
		public int QuestId {
			get; private set;
		}
		public BattleSettings Settings {
			get; private set;
		}
		public string SettingsJson {
			get; private set;
		}
		public int DiceId {
			get; private set;
		}
		public List<int> Items {
			get; private set;
		}
		public ulong HelperId {
			get; private set;
		}
		public List<ulong> PartnerIds {
			get; private set;
		}
		
		
		
		// ------------------------------ private method
		protected void Init(string appId, string region, string roomId, int questId, BattleSettings settings, int diceId, List<int> items, ulong helperId) {
			QuestData questData = ResourceManager.QuestDatabase.GetQuest(questId);
		
			// メンバー情報構築.
			MemberDetails = new List<RequestPlayerDetail>();
			foreach (var setting in settings.PlayerSettings) {
				RequestPlayerDetail memberDetail = new RequestPlayerDetail();
				// A human player sends their id, dice item, deck and helper. An NPC entry only
				// gets a player id made of NPC_ and the NPC id, with empty item arrays and zero
				// deck and helper. For example, NpcId 7 gives "NPC_7".
				if (!setting.IsNpc) {
					memberDetail.player_id = setting.PlayerId.ToString();
					if (setting.DiceId > 0) {
						memberDetail.items = new int[] { MachikoroClient.DiceIdToItemId(setting.DiceId) };
					}
					memberDetail.deck_id = setting.DeckId;
					// A member with no helper info gets helper id 0, which memberDetailsToJson
					// later leaves out.
					memberDetail.helper_id = setting.HelperPlayerInfo != null ? setting.HelperPlayerInfo.Id : 0;
					if (memberDetail.battle_shop_items != null) {
						memberDetail.battle_shop_items = MachikoroClient.ItemsToBattleSHopItems(setting.BattleItemIds).ToArray();
					}
				} else {
					memberDetail.player_id = string.Format("NPC_{0}", setting.NpcId);
				}
				MemberDetails.Add(memberDetail);
			}

			// 2on2 パートナー情報構築.
			List<ulong> partnerIds = new List<ulong>();
			// Finds the local player's seat index in PlayerSettings. It stays -1 if the player is
			// not in the list.
			ulong myPlayerId = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
			int myPlayerIndex = -1;
			var memberCount = settings.PlayerSettings.SafeLength();
			for (int loop = 0; loop < memberCount; ++loop) {
				var setting = settings.PlayerSettings[loop];
				if (setting.PlayerId == myPlayerId) {
					myPlayerIndex = loop;
					break;
				}
			}
			int maxTeamMember = 0;
			// Only TwoOnTwo gives a team size. In any other mode maxTeamMember stays 0 and no
			// partner ids are collected.
			switch (questData.BattleMode) {
			case BattleMode.TwoOnTwo:
				maxTeamMember = 2;
				break;
			}
			if (maxTeamMember > 0) {
				// Team membership comes from BattleTeamInfo.Create for a team size and seat index.
				// Any other seat whose TeamIndex equals the local player's counts as a partner. A
				// negative TeamIndex for the local player skips the search.
				var partnerSetting = BattleTeamInfo.Create(maxTeamMember, myPlayerIndex);
				if (partnerSetting.TeamIndex >= 0) {
					for (int loop = 0; loop < memberCount; ++loop) {
						if (myPlayerIndex != loop) {
							BattleTeamInfo setting2 = BattleTeamInfo.Create(maxTeamMember, loop);
							if (partnerSetting.TeamIndex == setting2.TeamIndex) {
								// 自分と同じチーム.
								var player = settings.PlayerSettings[loop];
								// Seats with player id 0 are not added as partners.
								if (player.PlayerId > 0) {
									partnerIds.Add(player.PlayerId);
								}
							}
						}
					}
				}
			}

			// The trimmed settings are what gets serialized into SettingsJson and posted.
			// ProcResponseBody later passes them to RestoreCutBattleSettingData with the
			// response's detail_json.
			MachikoroClient.CutUnnecessaryPlayerSetting(ref settings);
			AppId = appId;
			Region = region;
			RoomId = roomId;
			QuestId = questId;
			Settings = settings;
			SettingsJson = JsonMapper.ToJson(settings);
			DiceId = diceId;
			Items = items;
			HelperId = helperId;
			PartnerIds = partnerIds;
		}


		//------------------------------ public method
		public override void AddPostParam(ref LitJson.JsonData param) {
			param["app_id"] = AppId;
			param["region"] = Region;
			param["room_id"] = RoomId;
			param["quest_id"] = QuestId;
			param["battle_version"] = Settings.Version;
			param["settings"] = SettingsJson;
			// helper_id and partner_id are sent only when set. Partner ids are joined with ToCsv.
			param["detail_json"] = memberDetailsToJson(MemberDetails);
			if (HelperId > 0) {
				param["helper_id"] = HelperId;
			}
			if (PartnerIds.SafeCount() > 0) {
				param["partner_id"] = ToCsv(PartnerIds);
			}
		}

		/// <summary>
		/// Writes the member list as a JSON array of objects. Every object has player_id, an items
		/// array, deck_id and a battle_shop_items array, even when the arrays are empty. helper_id
		/// is added only when it is above 0. A null or empty list gives "[]". For example, one NPC
		/// entry gives [{"player_id":"NPC_7","items":[],"deck_id":0,"battle_shop_items":[]}].
		/// </summary>
		private string memberDetailsToJson(List<RequestPlayerDetail> list) {
			StringBuilder sb = new StringBuilder();
			LitJson.JsonWriter writer = new LitJson.JsonWriter(sb);
			writer.WriteArrayStart();
			if (list != null) {
				for (int loop = 0; loop < list.Count; ++loop) {
					var item = list[loop];
					writer.WriteObjectStart();
					writer.WritePropertyName("player_id");
					writer.Write(item.player_id);
					writer.WritePropertyName("items");
					writer.WriteArrayStart();
					for (int loop2 = 0; loop2 < item.items.Length; ++loop2) {
						writer.Write(item.items[loop2]);
					}
					writer.WriteArrayEnd();
					writer.WritePropertyName("deck_id");
					writer.Write(item.deck_id);
					writer.WritePropertyName("battle_shop_items");
					writer.WriteArrayStart();
					for (int loop2 = 0; loop2 < item.battle_shop_items.Length; ++loop2) {
						writer.Write(item.battle_shop_items[loop2]);
					}
					writer.WriteArrayEnd();
					if (item.helper_id > 0) {
						writer.WritePropertyName("helper_id");
						writer.Write(item.helper_id);
					}
					writer.WriteObjectEnd();
				}
			}
			writer.WriteArrayEnd();
			return sb.ToString();
		}
		

		
		//------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			Resposne response = null;
			try {
				response = JsonMapper.ToObject<Resposne>(bodyJson);
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}
			
			// detail_json is required because it feeds the restore of the trimmed settings below.
			if ((response == null) || (response.battle == null) || (response.detail_json == null)) {
				return WebApiErrorCode.JsonParamError;
			}
			
			// A property cannot be passed by ref, so the settings go through a local and are
			// assigned back.
			var setting = this.Settings;
			MachikoroClient.RestoreCutBattleSettingData(ref setting, response.detail_json);
			this.Settings = setting;
			response.battle.battle_settings = Settings;
			// The battle's settings string is replaced with JSON of the restored settings, so it
			// can differ from the trimmed SettingsJson that was posted.
			response.battle.settings = JsonMapper.ToJson(Settings);
			SetBattleModel(response.battle, true);

			return WebApiErrorCode.OK;
		}
		
		
		
		//------------------------------ json objects
		// メンバー情報.
		public class RequestPlayerDetail {
			public string player_id;
			/// <summary>
			/// These arrays start empty, so memberDetailsToJson can loop over them for NPC entries,
			/// which never set them.
			/// </summary>
			public int[] items = new int[0];	// 持ち込みアイテムID
			public ulong deck_id;		// Cardsのid
			public int[] battle_shop_items = new int[0];		// バトル中にショップで購入したアイテムID
			public ulong helper_id;	// 助っ人id
		}

		public class Resposne {
			public Battle battle;
			public BattlePlayerDetail[] detail_json;
		}
	}
}
