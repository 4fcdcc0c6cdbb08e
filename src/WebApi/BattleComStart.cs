/*
 * Starts a battle against the computer. The constructor serializes the settings once. The POST
 * carries the quest, the settings version and the settings JSON, plus an optional dice item, shop
 * items and helper. On response, the parsed battle is given back the same settings object and JSON
 * that were sent, then stored through SetBattleModel.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using Machikoro.Model;

namespace WebApi {
	public class BattleComStart : AppWebApi {
		// ------------------------------ construction
		public BattleComStart(int questId, BattleSettings settings, int diceId, List<int> items, ulong helperId) : base(ApiId.BattleComStart, false) {
			QuestId = questId;
			Settings = settings;
			// The JSON is built once here, so later changes to the Settings object do not show up
			// in the posted settings string.
			SettingsJson = (Settings != null) ? JsonMapper.ToJson(Settings) : string.Empty;
			DiceId = diceId;
			Items = items;
			HelperId = helperId;
		}
		


		// ------------------------------ user members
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
		
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			param["quest_id"] = QuestId;
			param["battle_version"] = Settings.Version;
			param["settings"] = SettingsJson;
			// A dice id of zero or less means no dice. Otherwise it is converted to its item id
			// and sent as a string.
			if (DiceId > 0) {
				param["items"] = MachikoroClient.DiceIdToItemId(DiceId).ToString();
			}
			// Shop items are converted and joined with ToCsv. The key is omitted when the list is
			// empty.
			if (Items.SafeCount() > 0) {
				param["battle_shop_items"] = ToCsv(MachikoroClient.ItemsToBattleSHopItems(Items));
			}
			// Helper id 0 means no helper, and the key is omitted.
			if (HelperId > 0) {
				param["helper_id"] = HelperId;
			}
		}
		


		//------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			Resposne response = null;
			try {
				response = JsonMapper.ToObject<Resposne>(bodyJson);
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}
			
			if ((response == null) || (response.battle == null)) {
				return WebApiErrorCode.JsonParamError;
			}
			
			// This overwrites whatever the response put in these fields, so the stored battle
			// carries the exact settings that were posted.
			response.battle.settings = SettingsJson;
			response.battle.battle_settings = Settings;
			SetBattleModel(response.battle, false);

			return WebApiErrorCode.OK;
		}
		
		/// <summary>
		/// Copies the card id, unique id and level from a card model into a BattleCardInfo, casting
		/// the level to int.
		/// </summary>
		BattleCardInfo CreateAdditionalCardData(CardModel model) {
			return new BattleCardInfo() {
				Id = model.card_id,
				UId = model.id,
				Lv = (int)model.level
			};
		}
		
		
		
		// ------------------------------ json - response
		public class Resposne {
			public Battle battle;
		}
	}
}
