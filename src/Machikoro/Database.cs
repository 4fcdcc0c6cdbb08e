/*
 * Holds in-memory lookup tables for game master data. Each database class is filled by a Setup
 * method from an array of loaded records, usually keyed by the record's Id. Lookups then return
 * the record, or null when the key is absent. UpdateText methods run after Setup and copy
 * localized strings from ResourceManager text tables onto the stored records, keyed by the id's
 * decimal string. CardDatabase also keeps level, gold, advance and sort-key arrays, and links each
 * card to its effect and building data, so SetupCardEffectData must run before SetupCardData.
 * Every map is created only in its Setup, so Setup must come before any lookup.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Machikoro
{
	/// <summary>
	/// Stores AI profiles and magic-card trigger records, each map keyed by the record's Id.
	/// </summary>
	public class AIDatabase
	{
		public Dictionary<int, AIData> AIDataMap { get; private set; }	// key : id
		public Dictionary<int, MagicCardTriggerData> MagicCardTriggerDataMap { get; private set; }	// key : id

		public AIData GetAIData( int id )
		{
			AIData result;
			// Returns null rather than throwing for an unknown id, so callers must null-check;
			// every Get method below follows the same pattern.
			if ( AIDataMap.TryGetValue( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		public int GetPlayerAIId( PlayerAiType aiType, bool enableMagicCard )
		{
			// Only profiles with Id below 1000 are candidates. Among them, the first one in the
			// map's value enumeration that matches both the AI type and the magic-card flag is
			// taken.
			var aiData = AIDataMap.Values.Where( a => a.Id < 1000 ).FirstOrDefault( a => a.AIType == aiType && a.EnableMagicCard == enableMagicCard );
			if ( aiData == null ) {
				// 0 is returned when no candidate matches.
				return 0;
			}

			return aiData.Id;
		}

		public bool SetupAIData( AIData[] list )
		{
			AIDataMap = new Dictionary<int, AIData>();
			// ToDictionary throws ArgumentException on a duplicate Id; the assignment then never
			// happens and AIDataMap stays the empty map from the line above.
			AIDataMap = list.ToDictionary( a => a.Id );
			return true;
		}

		public MagicCardTriggerData GetMagicCardTriggerData( int id )
		{
			MagicCardTriggerData result;
			if ( MagicCardTriggerDataMap.TryGetValue( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		public bool SetupMagicCardTriggerData( MagicCardTriggerData[] list )
		{
			// No empty map is assigned first here, so a duplicate Id throws and leaves the
			// previous map, or null, in place.
			MagicCardTriggerDataMap = list.ToDictionary( a => a.Id );
			return true;
		}
	}
	
	/// <summary>
	/// Battle item records keyed by item id, with localized name and help text filled in by
	/// UpdateText.
	/// </summary>
	public class BattleItemDatabase 
	{
		public Dictionary<int, BattleItemData> DataMap { get; private set; } // key:itemId

		public BattleItemData GetData( int id )
		{
			BattleItemData result;
			if ( DataMap.TryGetValue ( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		public bool Setup( BattleItemData[] list )
		{
			DataMap = new Dictionary<int, BattleItemData>();
			for ( int i = 0; i < list.Length; i++ ) {
				var data = list[i];
				// Dictionary.Add throws on a duplicate Id, stopping setup partway with the earlier
				// items already stored.
				DataMap.Add( data.Id, data );
			}
			return true;
		}
		
		public void UpdateText()
		{
			// Both tables are looked up with the item id as a decimal string, e.g. id 12 uses key
			// "12".
			var itemNameTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.BattleItemName );
			var itemHelpTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.BattleItemHelp );
			foreach( var item in DataMap.Values ) {
				var key = item.Id.ToString();
				var name = itemNameTable.GetText( key );
				var help = itemHelpTable.GetText( key );
				// Overwrites any earlier text, so calling UpdateText again after the text tables
				// change refreshes every item.
				item.Name = name;
				item.Help = help;
			}
		}
	}
	
	public class CarDatabase
	{
		/// <summary>
		/// Reads the map directly, so it is only usable after Setup.
		/// </summary>
		public int CarCount { get { return dictionary.Count; } }
		
		private Dictionary<int, CarData> dictionary;
		
		public CarData GetCarData( int id )
		{
			CarData result;
			if ( dictionary.TryGetValue( id , out result ) == true ) {
				return result;
			}
			return null;
		}
		
		public bool Setup( CarData[] list )
		{
			dictionary = new Dictionary<int,CarData>();
			foreach( var car in list )
			{
				dictionary.Add( car.Id, car );
			}
			return true;
		}
	}
	
	/// <summary>
	/// Card master data: cards and effects in maps keyed by id, plus plain arrays indexed by enum
	/// value or id, covering experience per level type, level parameters, town gold caps, character
	/// advance data and category sort keys.
	/// </summary>
	public class CardDatabase
	{
		// cardId, CardData
		public Dictionary<int, CardData>		CardMap { get; private set; }

		// effectId, CardEffectData
		public Dictionary<int, CardEffectData>	CardEffectMap { get; private set; }

		/// <summary>
		/// Indexed by (int)LevelType. Each entry's Exp array holds, at index level, the experience
		/// total at which that level is reached; its last index is the max level.
		/// </summary>
		private CardLevelExpList[]			cardLevelTable { get; set; }
		private CardLevelTypeParam[]		cardLevelParamTable { get; set; }
		private CardTownGoldList[]			cardTownGoldTable { get; set; }

		private CardCharaAdvanceData[]		cardcharaAdvanceDataList { get; set; }

		private CardCategorySortKey[]		categorySortKeys { get; set; }

		public CardData GetCardData( int id )
		{
			CardData result;
			if ( CardMap.TryGetValue( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		public CardEffectData GetCardEffect( int id )
		{
			CardEffectData result;
			if ( CardEffectMap.TryGetValue( id, out result ) == true ) {
				return result;
			}
			return null;
		}
		
		public int GetCardNum()
		{
			return CardMap.Count;
		}

		/// <summary>
		/// Returns Exp[level] for the type. When Utils.IsValidIndex rejects the level, a positive
		/// level gets the last entry and any other level gets Exp[1]. Example: with 51 entries,
		/// level 60 returns Exp[50].
		/// </summary>
		public int CalcRequiredExp( LevelType type, int level )
		{
			if ( Utils.IsValidIndex( cardLevelTable, (int)type ) == false ) {
				// An unknown level type needs 0 experience.
				return 0;
			}
			var expTable = cardLevelTable[(int)type];
			var expList = expTable.Exp;
			if ( Utils.IsValidIndex( expList, level ) == false ) {
				if ( level > 0 ) {
					return expList[expList.Length - 1];
				}
				return expList[1];
			}
			return expList[level];
		}

		public int CalcRequiredExp( int cardId, int level )
		{
			// Resolves the card's LevelType through the global ResourceManager.CardDatabase rather
			// than this instance. Returns 0 if that database or the card is missing.
			var cardDatabase = ResourceManager.CardDatabase;
			if ( cardDatabase != null ) {
				CardData cardData = cardDatabase.GetCardData( cardId );
				if ( cardData != null ) {
					return CalcRequiredExp( cardData.LevelType, level );
				}
			}
			return 0;
		}

		/// <summary>
		/// Scans thresholds from index 1 and returns the level just below the first threshold that
		/// exp has not reached. If exp reaches every threshold, the last index (the max level) is
		/// returned. Example: Exp = {0, 0, 100, 300} and exp 150 pass Exp[2]=100 but not
		/// Exp[3]=300, so the result is 2.
		/// </summary>
		public int CalcLevelFromExp( LevelType type, int exp )
		{
			// Only the upper bound of the type is checked; an out-of-range type falls through to
			// level 1.
			if ( (int)type < cardLevelTable.Length ) {
				var expTable = cardLevelTable[(int)type];
				var expList = expTable.Exp;
				var listLength = expList.SafeLength();
				for ( int i = 1; i < listLength; ++i ) {
					var currentExp = expList[i];
					if ( exp < currentExp ) {
						return i - 1;
					}
				}
				var lastIndex = listLength - 1;
				return lastIndex;
			}
			return 1;
		}

		public int GetMaxLevel( LevelType type )
		{
			if ( ( int )type < cardLevelTable.Length ) {
				var expTable = cardLevelTable[( int )type];
				var expList = expTable.Exp;
				// The max level is the last index, e.g. an Exp array of length 51 gives 50.
				var maxLevel = expList.Length - 1;
				return maxLevel;
			}
			return 1;
		}

		/// <summary>
		/// Clamps level into 1..Length-1 before indexing, so level 0 reads entry 1 and a level past
		/// the cap reads the last entry. Example: 10 entries and level 15 read paramList[9]. An
		/// out-of-range type returns null.
		/// </summary>
		public CardLevelParam GetLevelParam( LevelParamType type, int level )
		{
			if ( (int)type < cardLevelParamTable.Length ) {
				var levelTable = cardLevelParamTable[(int)type];
				var paramList = levelTable.LevelParams;
				var min = 1;
				var max = paramList.Length - 1;
				if ( level < min ) {
					level = min;
				}
				if ( level > max ) {
					level = max;
				}
				var result = paramList[level];
				return result;
			}
			return null;
		}

		public int GetTownGoldCap(int type, int level)
		{
			// Both type and level are range-checked, so any out-of-range pair returns 0 instead of
			// throwing.
			if ( type < 0 || type >= cardTownGoldTable.Length || level < 0 || level >= cardTownGoldTable[type].Gold.Length ) {
				return 0;
			}
			return cardTownGoldTable[type].Gold[level];
		}

		public int GetAvatarId( int cardId )
		{
			var cardData = GetCardData( cardId );
			if ( cardData == null ) {
				return 0;
			}
			// Removes the word "avatar" from Bid and parses what remains, e.g. "avatar12" gives
			// 12. int.Parse throws FormatException if anything non-numeric remains.
			var numStr = cardData.Bid.Replace( "avatar", string.Empty );
			var num = int.Parse( numStr );
			return num;
		}

		public CardCharaAdvanceData GetCharaAdvanceData( int charaAdvanceId )
		{
			// The array position is the advance id; a negative or too-large id returns null.
			if ( charaAdvanceId < 0 || charaAdvanceId >= cardcharaAdvanceDataList.Length ) {
				return null;
			}
			return cardcharaAdvanceDataList[charaAdvanceId];
		}

		public int GetCategorySortKey(CardCategory cat)
		{
			// Indexed directly by the enum value without a range check, so SetupCategorySortKeys
			// must supply an entry for every category passed here.
			return categorySortKeys[(int)cat].value;
		}
		
		public bool SetupCardEffectData( CardEffectData[] list )
		{
			// Serializeした時には存在していたConditionParamが
			// Deserializeの時には初期化されていないので
			// 初期化しーの
			
			CardEffectMap = new Dictionary<int, CardEffectData>();
			for ( var i = 0; i < list.Length; i++ ) 	{
				var data = list[i];
				var param = new CardEffectParamInfo();
				// Each ParamInfo_ field is assigned the running param before that group's Info()
				// is added. The line order therefore decides what each field receives, and
				// reordering or inserting a group changes every later field.
				data.TurnParamInfo_						= param; param		+= data.Turn.Info();
				data.ConditionParamInfo_				= param; param		+= data.Condition.Info();
				data.SelectingTargetParamInfo_			= param; param		+= data.SelectingTarget.Info();
				data.ReceiverParamInfo_					= param; param		+= data.Receiver.Info();
				data.ReceiverConditionParamInfo_		= param; param		+= data.ReceiverCondition.Info();
				data.TargetParamInfo_					= param; param		+= data.Target.Info();
				data.TargetConditionParamInfo_			= param; param		+= data.TargetCondition.Info();
				data.SpecialEffectParamInfo_			= param; param		+= data.SpecialEffect.Info();

				data.IncomeBaseParamInfo_				= param; param		+= data.IncomeBase.Info();
				data.IncomeBonusParamInfo_				= param; param		+= data.IncomeBonus.Info();
				data.IncomeEffectParamInfo_				= param; param		+= data.IncomeEffect.Info();

				data.PostEffectParamInfo_				= param; param		+= data.PostEffect.Info();
				data.PeripheralEffectParamInfo_			= param; param		+= data.PeripheralEffect.Info();
				data.PeripheralEffectAreaParamInfo_		= param; param		+= data.PeripheralEffectArea.Info();
				data.LandmarkEffectParamInfo_			= param; param		+= data.LandmarkEffect.Info();
				data.SupportParamInfo_					= param; param		+= data.SupportEffect.Info();
				data.MagicEffectParamInfo_				= param; param		+= data.MagicEffect.Info();
				data.MagicEffectAreaParamInfo_			= param; param		+= data.MagicEffectArea.Info();

				// Add throws on a duplicate effect Id.
				CardEffectMap.Add( data.Id, data );
			}
			return true;
		}
		/// <summary>
		/// Normalizes each card so that Battle, Battle.EffectParam, Battle.HelpFormat, Town,
		/// Battle.Effect and Town.BuildingData are never null afterwards. Effects are read from
		/// CardEffectMap, so SetupCardEffectData must have run first.
		/// </summary>
		public bool SetupCardData( CardData[] list )
		{
		
			CardMap = new Dictionary<int, CardData>();
			for ( var i = 0; i < list.Length; i++ ) {
				var data = list[i];
				if ( data.Battle == null ) {
					data.Battle = new CardBattleData();
				}
				if ( data.Battle.EffectParam == null ) {
					data.Battle.EffectParam = new CardEffectParam();
				}
				if ( data.Battle.HelpFormat == null ) {
					data.Battle.HelpFormat = string.Empty;
				}
				if ( data.Town == null ) {
					data.Town = new CardTownData();
				}
				// An EffectId missing from CardEffectMap gets an empty CardEffectData instead of
				// null.
				data.Battle.Effect = GetCardEffect( data.Battle.EffectId );
				if ( data.Battle.Effect == null ) {
					data.Battle.Effect = new CardEffectData();
				}
				if ( ResourceManager.BuildingDatabase != null ) {
					// Building data is looked up by the card's own Id. When the building database
					// is not loaded or has no entry, an empty TownBuildingData is used.
					data.Town.BuildingData = ResourceManager.BuildingDatabase.GetDataFromBuildingId( data.Id );
					if ( data.Town.BuildingData == null ) {
						data.Town.BuildingData = new TownBuildingData();
					}
				} else {
					data.Town.BuildingData = new TownBuildingData();
				}
				CardMap.Add( data.Id, data );
			}
			return true;
		}
		
		public bool SetupLevelExpTable(CardLevelExpList[] table)
		{
			// The caller's array is stored as is; later changes to its elements are seen by the
			// lookups.
			cardLevelTable = table;
			return true;
		}

		public bool SetupLevelParamTable(CardLevelTypeParam[] table)
		{
			cardLevelParamTable = table;
			return true;
		}
		
		public bool SetupTownGoldTable(CardTownGoldList[] table)
		{
			cardTownGoldTable = table;
			return true; 
		}

		public bool SetupCharaAdvanceDataList(CardCharaAdvanceData[] list)
		{
			cardcharaAdvanceDataList = list;
			return true;
		}

		public bool SetupCategorySortKeys(CardCategorySortKey[] list)
		{
			categorySortKeys = list;
			return true;
		}

		/// <summary>
		/// Sets each card's names and builds its help text by replacing tags in the localized
		/// template with values from Battle.EffectParam. It dereferences card.Battle without
		/// checking, which relies on SetupCardData having filled it.
		/// </summary>
		public void UpdateText()
		{
			var typeTable = ResourceManager.CardTypeTextList;
			var categoryTable = ResourceManager.CardCategoryTextList;
			var categoryIconTable = ResourceManager.CardCategoryIconTextList;
			var cardName = ResourceManager.GetTextTable( ResourceManager.ETextTable.CardName );
			var cardSubName = ResourceManager.GetTextTable( ResourceManager.ETextTable.CardSubName );
			var cardHelp = ResourceManager.GetTextTable( ResourceManager.ETextTable.CardHelp );
			var questMapTimeTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.QuestMapTime );
			var illustratorNameTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.CardIllustratorName );
			var voiceActorNameTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.CardVoiceActorName );
			foreach( var card in CardMap.Values ) {
				var name = cardName.GetText( card.Id.ToString() );
				var subName = cardSubName.GetText( card.Id.ToString() );
				var helpFormat = cardHelp.GetText( card.Battle.EffectId.ToString() );
				var illustratorName = illustratorNameTable.GetText( card.Id.ToString() );
				var voiceActorName = voiceActorNameTable.GetText( card.Id.ToString() );

				// income stays 0 when there is no EffectParam, so <income> becomes "0" in
				// DefaultHelp.
				var income = 0;
				var format = helpFormat != null ? helpFormat : string.Empty;
				// テキストを置き換える
				if ( card.Battle.EffectParam != null ) {
					var e = card.Battle.EffectParam;
					var values = e.Values;
					var types = e.Types;
					var categories = e.Categories;
					var cards = e.Cards;
					income = e.Income;

					// param
					if ( values != null ) {
						// Each value i replaces <param{i}> with the raw number, e.g. values = {30}
						// turns "+<param0>" into "+30". The next three loops fill <rate{i}>,
						// <percent{i}> and <pct{i}> from the same value through Fixed.FromPercent.
						for ( int i = 0; i < values.Length; ++i ) {
							var templateTag = "<param{0}>";
							var templateValue = string.Format( templateTag, i );
							var newValue = values[i].ToString();
							format = format.Replace( templateValue, newValue );
						}
						for ( int i = 0; i < values.Length; ++i ) {
							var templateTag = "<rate{0}>";
							var templateValue = string.Format( templateTag, i );
							// <rate{i}> uses the Fixed value's own ToString. <percent{i}> and
							// <pct{i}> both use its Percent property, so those two tags give the
							// same text.
							var newValue = Fixed.FromPercent( values[i] ).ToString();
							format = format.Replace( templateValue, newValue );
						}
						for ( int i = 0; i < values.Length; ++i ) {
							var templateTag = "<percent{0}>";
							var templateValue = string.Format( templateTag, i );
							var newValue = Fixed.FromPercent( values[i] ).Percent.ToString();
							format = format.Replace( templateValue, newValue );
						}
						for ( int i = 0; i < values.Length; ++i ) {
							var templateTag = "<pct{0}>";
							var templateValue = string.Format( templateTag, i );
							var newValue = Fixed.FromPercent( values[i] ).Percent.ToString();
							format = format.Replace( templateValue, newValue );
						}
					}

					// type
					var typeArray = types;
					if ( typeArray != null ) {
						for ( int i = 0; i < typeArray.Length; ++i ) {
							var templateTag = "<type{0}>";
							var templateValue = string.Format( templateTag, i );
							// Type tags take their text from CardTypeTextList by the enum's
							// integer value.
							var newValue = typeTable.GetText( (int)typeArray[i] );
							format = format.Replace( templateValue, newValue );
						}
					}

					// category
					{
						var categoryArray = categories;
						// Category tags use the icon text list, so <cat{i}> becomes the category's
						// icon text.
						var table = categoryIconTable;
						if ( categoryArray != null ) {
							for ( int i = 0; i < categoryArray.Length; ++i ) {
								var templateTag = "<cat{0}>";
								var templateValue = string.Format( templateTag, i );
								var newValue = table.GetText( (int)categoryArray[i] );
								format = format.Replace( templateValue, newValue );
							}
						}
					}

					// card
					{
						var cardArray = cards;
						if ( cardArray != null ) {
							for ( int i = 0; i < cardArray.Length; ++i ) {
								var templateTag = "<card{0}>";
								var templateValue = string.Format( templateTag, i );
								// <card{i}> becomes the referenced card's localized name, read
								// from the same name table by that card's id string.
								var newValue = cardName.GetText( cardArray[i].ToString() );
								format = format.Replace( templateValue, newValue );
							}
						}
					}

					// mapTime
					if ( e.MapTime != 0 ) {
						var mapTime = questMapTimeTable;
						var temlateTag = "<maptime>";
						var newValue = mapTime.GetText( e.MapTime.ToString() );
						format = format.Replace( temlateTag, newValue );
					}
				}

				// cost
				format = format.Replace( "<cost>", UnityEngine.Mathf.Abs( card.Battle.Price ).ToString() );
				
				card.Name = name;
				card.SubName = subName;
				// With a sub name, FullName is the sub name, a space, then the name, e.g. "Big"
				// and "Tower" give "Big Tower". Otherwise it is just the name.
				card.FullName = string.IsNullOrEmpty( subName ) ? name : string.Format( "{0} {1}", subName, name );
				// HelpFormat keeps <income> unreplaced. DefaultHelp is the same text with <income>
				// set to the EffectParam income, or 0 when there is none.
				card.Battle.HelpFormat = format;
				card.Battle.DefaultHelp = format.Replace( "<income>", income.ToString() );
				
				// CharaData is created only when at least one credit name was found. A null name
				// still overwrites an existing one.
				if ( illustratorName != null || voiceActorName != null ) {
					if ( card.CharaData == null ) {
						card.CharaData = new CardCharaData();
					}
					card.CharaData.IllustratorName = illustratorName;
					card.CharaData.VoiceActorName = voiceActorName;
				}
			}
		}
	}
	
	/// <summary>
	/// Evolve recipes keyed by BaseCardId, so each base card has at most one recipe; a second
	/// recipe for the same base card makes Setup throw.
	/// </summary>
	public class CardEvolveRecipeDatabase
	{
		private Dictionary<int, CardEvolveRecipe>	cardEvolveRecipeMap { get; set; }
		
		public CardEvolveRecipe GetRecipe( int cardId )
		{
			CardEvolveRecipe result;
			if ( cardEvolveRecipeMap.TryGetValue( cardId, out result ) == true ) {
				return result;
			}
			return null;
		}
		
		public bool Setup( CardEvolveRecipe[] list )
		{
			cardEvolveRecipeMap = new Dictionary<int, CardEvolveRecipe>();
			for ( int i = 0; i < list.Length; i++ ) {
				var recipe = list[i];
				cardEvolveRecipeMap.Add( recipe.BaseCardId, recipe );
			}
			return true;
		}
	}
	

	public class ChallengeDatabase
	{
		public Dictionary<int, ChallengeData> DataMap { get; private set; }

		/// <summary>
		/// チャレンジデータ取得 単体
		/// </summary>
		/// <returns>ChallengeData</returns>
		/// <param name="id">Identifier.</param>
		public ChallengeData GetChallengeData( int id )
		{
			ChallengeData result;
			if ( DataMap.TryGetValue ( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		/// <summary>
		/// チャレンジデータ取得 配列
		/// </summary>
		/// <returns>ChallengeData Array</returns>
		/// <param name="ids">Identifier</param>
		public ChallengeData[] GetChallengeDatas( int[] ids )
		{
			// All or nothing: if any id is missing, the whole call returns null instead of a
			// partly filled array. An empty ids array gives an empty result.
			ChallengeData[] result = new ChallengeData[ ids.Length ];
			for ( int i = 0; i < ids.Length; i++ ) {
				ChallengeData data = null;
				if ( DataMap.TryGetValue( ids[i], out data ) == false ) {
					return null;
				}
				result[i] = data;
			}
			return result;
		}

		/// <summary>
		/// ロードしたデータをもとにデータベースを構築
		/// </summary>
		/// <param name="list"></param>
		public bool Setup( ChallengeData[] list )
		{
			DataMap = new Dictionary<int, ChallengeData>();
			for ( int i = 0; i < list.Length; i++ ) {
				var data = list[i];
				DataMap.Add( data.Id, data );
			}
			return true;
		}
		
		/// <summary>
		/// テキストを更新
		/// </summary>
		public void UpdateText()
		{
			var challengeNameTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.ChallengeName );
			foreach( var item in DataMap.Values ) {
				var key = item.Id.ToString();
				// Names are looked up with the challenge id as a decimal string.
				var name = challengeNameTable.GetText( key );
				item.Name = name;
			}
		}
	}

	public class ChatStampDatabase
	{
		public Dictionary<int, ChatStampData> DataMap { get; private set; } // key:stampId

		public ChatStampData GetData( int id )
		{
			ChatStampData result;
			if ( DataMap.TryGetValue ( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		public bool Setup( ChatStampData[] list )
		{
			DataMap = new Dictionary<int, ChatStampData>();
 			// ToDictionary throws on a duplicate stamp Id.
 			DataMap = list.ToDictionary( a => a.Id );
			return true;
		}

		public ChatStampData[] GetDatasByType( ChatStampType type )
		{
			// Filters by type and sorts ascending by SortKey. OrderBy is stable, so stamps with
			// equal SortKey keep the map's enumeration order.
			var result = DataMap.Values.Where( a => a.Type == type).OrderBy( a => a.SortKey ).ToArray();
			return result;
		}
	}

	/// <summary>
	/// Serializable flag record. FlagType holds the type as text, and Type holds the parsed enum,
	/// which is filled in by FlagDatabase.Setup.
	/// </summary>
	[System.Serializable]
	public class FlagData
	{
		public int Id;
		public string Label;
		public string Name;
		public string FlagType;
		public int FlagOption;
		public FlagType Type;
	}

	public class FlagDatabase
	{
		public Dictionary<int, FlagData> DataMap { get; private set; } // key:flagId

		public FlagData GetData(int flagId)
		{
			FlagData result;
			if (DataMap.TryGetValue(flagId, out result) == true) {
				return result;
			}

			return null;
		}

		public bool Setup(FlagData[] list)
		{
			DataMap = new Dictionary<int, FlagData>();
			for (int i = 0; i < list.Length; i++) {
				var data = list[i];
				// Parses the text into the FlagType enum through the ToEnum extension before the
				// record is stored.
				data.Type = data.FlagType.ToEnum<FlagType>();
				DataMap.Add(data.Id, data);
			}
			return true;
		}
	}

	public class DiceDatabase
	{
		public Dictionary<int, DiceData> DataMap { get; private set; }

		/// <summary>
		/// Re-reads DataMap on each access, so it reflects the map from the latest Setup and is
		/// unusable before the first one.
		/// </summary>
		public Dictionary<int, DiceData>.KeyCollection Ids { get { return DataMap.Keys; } }

		public DiceData GetDiceData( int id )
		{
			DiceData result;
			if ( DataMap.TryGetValue ( id, out result ) == true ) {
				return result;
			}
			return null;
		}

		public bool Setup( DiceData[] list )
		{
			DataMap = new Dictionary<int, DiceData>();
			for ( int i = 0; i < list.Length; i++ ) {
				var data = list[i];
				DataMap.Add( data.Id, data );
			}
			return true;
		}

		public void UpdateText()
		{
			var diceNameTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.DiceName );
			var diceHelpTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.DiceHelp );
			foreach( var item in DataMap.Values ) {
				var key = item.Id.ToString();
				var name = diceNameTable.GetText( key );
				var help = diceHelpTable.GetText( key );
				item.Name = name;
				item.Help = help;
			}
		}
	}





}
