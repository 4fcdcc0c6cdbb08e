/*
 * Turns server data in ServerModel and the locally saved models into view-model objects and
 * queries for the client UI: cards, the card book, decks and card placement, friends, gacha,
 * items, login bonuses, mail, missions, quests, rankings, shops, teams, town naming and asset
 * URLs. Server responses land in ServerModel, then an Update* or Setup* method rebuilds the
 * matching view-model list, and getters read from those lists. Several lists stay null until their
 * update method has run, and quest queries need SetupQuestStatusMap (run from OnMasterDataSetup)
 * first. Card view models are cached by their position in ServerModel.player_cards, so
 * ResetCachedCardViewModels must follow any change to that array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Machikoro.Model;
using Machikoro.LocalModel;
using Machikoro.LocalKludgyModel;

namespace Machikoro
{
	// MachikoroクライアントのViewModel
	public class MachikoroViewModel
	{
		#region Public Member
		/// <summary>
		/// Source of the host names, asset hash, Photon settings and link keys that the Versioning
		/// region exposes as read-only properties.
		/// </summary>
		public MachikoroVersionModel VersionModel;
		/// <summary>
		/// Raw server data; most Update* and Setup* methods rebuild their view models from it, and
		/// many properties forward straight into its fields, so they reflect whatever the last
		/// response wrote there.
		/// </summary>
		public MachikoroModel ServerModel;
		public AuthModel LocalAuthModel;
		/// <summary>
		/// Holds next quest ids, help flags, confirmed friend ids, local team member status and the
		/// last battle deck; some setters here persist it right away through SaveSaveModel, while
		/// SetNextQuestId, SetNextQuestGroupId and SetHelpFlag only change memory.
		/// </summary>
		public SaveModel LocalSaveModel;
		public ChatModel LocalChatModel;
		public TownIncomeModel LocalTownIncomeModel;
		public ReviewModel LocalReviewModel;
		/// <summary>
		/// Holds the ranking ids used to decide whether a ranking result should be shown; changed
		/// by the Rankings region and persisted through SaveMiscModel.
		/// </summary>
		public MiscModel LocalMiscModel;
		public KludgySaveModel LocalKludgySaveModel;
		#endregion

		#region Private Member
		/// <summary>
		/// A single settings object that UpdateBattlePlayerSettings fills in place and returns, so
		/// every caller shares the same instance and sees the values from the latest call.
		/// </summary>
		private Battle.BattlePlayerSettings playerSettings;
		/// <summary>
		/// Keyed by the position in ServerModel.player_cards, not by unique card id, so an entry
		/// stays tied to an index even if the array behind it changes; ResetCachedCardViewModels
		/// empties it.
		/// </summary>
		private Dictionary<int, CardViewModel> cachedCardViewModels;
		/// <summary>
		/// Null after OnPreLogin; the AssetVersion property turns null into an empty string.
		/// </summary>
		private string assetVersion;
		private string assetsHash;
		#endregion

		/// <summary>
		/// Index 0 of Decks; battle deck lookups start at MinBattleDeckIndex, so this deck is never
		/// handed to a battle by GetBattleDeck.
		/// </summary>
		public const int HomeDeckIndex = 0;

		/// <summary>
		/// Lowest index GetBattleDeck accepts; anything out of range falls back to Decks[1].
		/// </summary>
		public const int MinBattleDeckIndex = 1;

		/// <summary>
		/// Creates the lists and models read by properties so they are not null at start;
		/// FriendList, Decks, Missions, Banners, GachaProducts and similar lists stay null until
		/// their own update method runs.
		/// </summary>
		public MachikoroViewModel ()
		{
			playerSettings = new Battle.BattlePlayerSettings();
			ReplayList = new List<BattleReplayInfoViewModel> ();
			cachedCardViewModels = new Dictionary<int, CardViewModel> ();
			LoginBonusIdPlayList = new HashSet<int> ();
			LoginBonusViewModels = new List<LoginBonusViewModel> ();
			// Order in which SetupLoginBonusViewModel groups login bonuses; the screen relies on
			// this grouping.
			LoginBonusTypeOrder = new LoginBonusType[] { LoginBonusType.Normal, LoginBonusType.Event, LoginBonusType.Passport };
			MailList = new List<MailViewModel> ();
			playerInfo = new PlayerInfoViewModel ();
			this.PlayerProfileViewModel = new PlayerProfileViewModel ();
			FriendPresentList = new List<PresentViewModel>();
			AdminPresentList = new List<PresentViewModel> ();
			Shops = new Dictionary<int, List<ShopProductViewModel>> ();
			teamBbs = new TeamBbsViewModel ();
			townPeople = new List<TownPeopleViewModel> ();
			teamTownPeople = new List<TownPeopleViewModel>();
			VersionModel = new MachikoroVersionModel ();
			ServerModel = new MachikoroModel ();
			LocalAuthModel = new AuthModel ();
			LocalSaveModel = new SaveModel ();
			LocalChatModel = new ChatModel ();
			LocalTownIncomeModel = new TownIncomeModel ();
			LocalReviewModel = new ReviewModel ();
			LocalMiscModel = new MiscModel ();
			LocalKludgySaveModel = new KludgySaveModel ();
		}

		#region Player Status
		public long LoginDate { get; set; }

		/// <summary>
		/// False until ServerModel.player is loaded, so the link state reads as not linked before
		/// login completes.
		/// </summary>
		public bool HasLinkLinked 
		{
			get
			{
				if (ServerModel != null && ServerModel.player != null) 
				{
					return ServerModel.player.has_link_auth_id;
				}
				return false;
			}
		}

		/// <summary>
		/// Stored on ServerModel rather than in a local save, so the flag is not written to disk by
		/// this class.
		/// </summary>
		public bool HasShownInformation 
		{
			get { return ServerModel.HasShownInformation; }
			set { ServerModel.HasShownInformation = value; }
		}

		public bool HasShownHelperCount
		{
			get { return ServerModel.HasShownHelperCount; }
			set { ServerModel.HasShownHelperCount = value; }
		}

		/// <summary>
		/// Player id kept on ServerModel for a profile screen to open later; 0 is whatever the
		/// server model starts with.
		/// </summary>
		public ulong ReqPlayerIdToOpenProfile
		{
			get { return ServerModel.req_player_id_open_profile; }
			set { ServerModel.req_player_id_open_profile = value; }
		}
		#endregion

		#region General
		/// <summary>
		/// Must run after master data loads and before any quest status query, since QuestStatusMap
		/// stays null until SetupQuestStatusMap builds it and the lookups then return null.
		/// </summary>
		public void OnMasterDataSetup()
		{
			// マスターデータがロードされたタイミングで呼び出されます
			SetupQuestStatusMap ();
		}

		/// <summary>
		/// Tags the device for push delivery and records the device id as a tag, then stores both
		/// auth ids through the client so IsUnregistered turns false.
		/// </summary>
		public void OnNewGame(String d_id, String s_id)
		{
			GrowthPush.GetInstance().SetTag("push_enabled", "YES");
			GrowthPush.GetInstance().SetTag ("udid", d_id);
			MachikoroClient.Instance.SaveAuthInfo (d_id, s_id);
		}

		/// <summary>
		/// Clears error flags and the cached asset version and hash before a new version check;
		/// AssetVersion also feeds PhotonAppVersion, so it reads as empty until the check sets it
		/// again.
		/// </summary>
		public void OnPreLogin() 
		{
			MachikoroClient.ViewModel.ClearSystemErrors ();
			// AssetBundleの情報はバージョン確認時にクリアしておく
			MachikoroClient.ViewModel.AssetsHash = null;
			MachikoroClient.ViewModel.AssetVersion = null;
		}

		public void OnLogin()
		{
			LinkManager.OnLogin ();
		}
			
		/// <summary>
		/// Avatar, name and comment changes also refresh the town NPCs that show the player, while
		/// dice, title and helper card changes only refresh status views.
		/// </summary>
		public void OnPlayerAvatarChagned ()
		{
			OnPlayerStatusChanged ();
			MachikoroClient.Instance.RefreshTownNps ();
		}

		public void OnPlayerDiceChagned ()
		{
			OnPlayerStatusChanged ();
		}

		public void OnPlayerNameChanged()
		{
			OnPlayerStatusChanged ();
			MachikoroClient.Instance.RefreshTownNps ();
		}

		public void OnPlayerPlayerTitleChagned()
		{
			OnPlayerStatusChanged ();
		}

		public void OnPlayerCommentChanged ()
		{
			OnPlayerStatusChanged ();
			MachikoroClient.Instance.RefreshTownNps ();
		}

		public void OnPlayerHelperCardChanged()
		{
			OnPlayerStatusChanged ();
		}

		/// <summary>
		/// Pushes the current player data into every cached view that shows it; each is
		/// null-checked because it exists only after its update method ran, then the client
		/// refreshes status, chat and ranking.
		/// </summary>
		public void OnPlayerStatusChanged()
		{
			// Only a profile showing the local player needs the new values.
			if (PlayerProfile.IsMyProfile) 
			{
				PlayerProfile.RefreshMyPlayerStatus ();
			}

			if (MyTeam != null)
			{
				MyTeam.RefreshMyPlayerStatues();
			}

			if (RankingIndividual != null)
			{
				RankingIndividual.RefreshMyPlayerStatus ();
			}

			if (RankingIndividualLast != null)
			{
				RankingIndividualLast.RefreshMyPlayerStatus ();
			}

			MachikoroClient.Instance.RefreshPlayerStatus ();
			MachikoroClient.Instance.RefreshChat ();
			MachikoroClient.Instance.RefreshRanking ();
		}
		#endregion

		#region Save Model
		/// <summary>
		/// Auth ids come from LocalAuthModel, which OnNewGame fills through SaveAuthInfo.
		/// </summary>
		public string d_id 
		{
			get { return LocalAuthModel.d_id; }
		}

		public string s_id
		{
			get { return LocalAuthModel.s_id; }
		}

		/// <summary>
		/// True if either id is null or empty; for example a saved d_id with an empty s_id still
		/// counts as unregistered.
		/// </summary>
		public bool IsUnregistered
		{
			get { return string.IsNullOrEmpty(d_id) || string.IsNullOrEmpty(s_id); }
		}
			
		#endregion

		#region Server Model
		/// <summary>
		/// Returns the shared object last filled by UpdateBattlePlayerSettings, not a fresh copy.
		/// </summary>
		public Battle.BattlePlayerSettings PlayerSettings
		{
			get { return playerSettings; }
		}

		public BattleRecall RecallComBattle
		{
			get { return ServerModel.recall_com_battle; }
		}

		public BattleRecall RecallMultiBattle
		{
			get { return ServerModel.recall_multi_battle; }
		}

		public Model.Battle CurrentComBattle
		{
			get { return ServerModel.current_com_battle; }
		}

		public Model.Battle CurrentMultiBattle
		{
			get { return ServerModel.current_multi_battle; }
		}

		public BattleResult LastBattleResult
		{
			get { return ServerModel.last_battle_result; }
		}

		/// <summary>
		/// Set only through SetBattleResult.
		/// </summary>
		public QuestResult LastQuestResult
		{
			get; private set;
		}

		public RankingResult LastRankingResult
		{
			get; private set;
		}

		/// <summary>
		/// After SetBattleResult, -1 here means the next step is a quest group given by
		/// NextQuestGroupId rather than a single quest; ClearNextQuestId sets 0.
		/// </summary>
		public int NextQuestId 
		{
			get { return LocalSaveModel.NextQuestId; }
		}

		public int NextQuestGroupId
		{
			get { return LocalSaveModel.NextQuestGroupId; }
		}

		/// <summary>
		/// Converts the chosen deck, team cards, helper and player info into the settings object
		/// the battle code consumes. GetBattleDeck clamps the index, so an index of 0 or past
		/// DeckCount uses Decks[1]. Cards whose unique id no longer resolves through GetCard are
		/// left out. The method overwrites every field each call, so nothing from a previous battle
		/// leaks into the next one.
		/// </summary>
		public Battle.BattlePlayerSettings UpdateBattlePlayerSettings(int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper)
		{
			// バトルに使用するコントローラであるBattleControllerに渡す型に変換して返します
			var cards = new List<Battle.BattleCardInfo>(40);
			int initialIncome = 0;
			int turnIncome = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			var deck = GetBattleDeck (deckIndex);
			ulong deckId = 0;
			if (deck != null)
			{
				deckId = deck.Id;
				int deckCardsNum = deck.Cards.Count;
				for (int i = 0; i < deckCardsNum; ++i)
				{
					ulong uniqueId = deck.Cards [i].id;
					CardViewModel card = GetCard(uniqueId);
					// Skips deck entries whose unique id is no longer among the player's cards
					// instead of sending an unknown card to battle.
					if (card == null)
					{
						continue;
					}
					Battle.BattleCardInfo cardInfo = new Battle.BattleCardInfo()
					{
						UId = uniqueId,
						Id = card.CardInfo.Id,
						Lv = card.CardInfo.Level
					};
					cards.Add(cardInfo);
				}
				initialIncome = GetDeckInitialIncome (deck);
				turnIncome = GetDeckTurnIncome (deck);
			}

			// Team cards are only sent while IsJoinedTeam holds; null entries and entries with
			// Level 0 are skipped, and every sent team card enters battle at level 1 whatever its
			// Level.
			List<TeamCardViewModel> teamCards = IsJoinedTeam ? MyTeam.TeamCardList : null;
			// Reset first so a player who left a team does not keep the team cards from an earlier
			// call.
			playerSettings.TeamCards = null;
			if (teamCards != null)
			{
				playerSettings.TeamCards = new List<Battle.BattleCardInfo> ();

				for (int i = 0; i < teamCards.Count; i++) 
				{
					if (teamCards [i] == null || teamCards [i].Level == 0) 
					{
						continue;
					}
					Battle.BattleCardInfo battleCard = new Battle.BattleCardInfo ()
					{
						Id = teamCards [i].ReferenceCard.Id,
						Lv = 1
					};
					PlayerSettings.TeamCards.Add (battleCard);
				}
			}
				
			// Both helper fields are cleared first and only set when the helper has a card, so a
			// helper without a card counts as no helper.
			playerSettings.HelperPlayerInfo = null;
			playerSettings.HelperCard = null;
			if (helper != null && helper.HelperCard != null) 
			{
				playerSettings.HelperPlayerInfo = new Battle.BattleHelperPlayerInfo ()
				{
					Id = helper.Id,
					Name = helper.Name,
					FriendState = (int)helper.FriendState,
					FriendPoint = helper.FriendPoint,
					AvatarId = helper.AvatarId
				};

				playerSettings.HelperCard = new Battle.BattleCardInfo ()
				{
					UId = helper.HelperCard.UniqueId,
					Id = helper.HelperCard.Id,
					Lv = helper.HelperCard.Level
				};
			}
			
			// Fixed values for a local single player: index 0 for client and player, NpcId 0, AiId
			// 1, and 1000 per mille, a scale of 1.0, for dice control.
			playerSettings.PlayerId = playerInfo.PlayerId;
			playerSettings.NpcId = 0;
			playerSettings.DeckId = deckId;
			playerSettings.ClientIndex = 0;
			playerSettings.PlayerIndex = 0;
			playerSettings.AiId = 1;
			playerSettings.DisplayName = playerInfo.Name;
			playerSettings.AvatarImageId = playerInfo.AvatarImageId;
			playerSettings.PlayerTitleId = playerInfo.PlayerTitleId;
			playerSettings.DiceId = diceId;
			playerSettings.RankingPoint = playerInfo.Ranking.Point;
			playerSettings.Level = playerInfo.Level;
			playerSettings.InitialIncome = playerInfo.InitialIncome;
			playerSettings.TurnIncome = playerInfo.TurnIncome;
			playerSettings.DiceControlRateScalePermil = 1000;
			playerSettings.Cards = cards;
			// Stores the caller's item list by reference, so changes to that list after this call
			// are seen by the settings.
			playerSettings.BattleItemIds = items;

			return playerSettings;
		}

		/// <summary>
		/// Records the results and chooses what to offer next. On a first clear of an offline quest
		/// it moves to GetNextQuestId; if that quest lies in another group and the tutorial is
		/// done, NextQuestId becomes -1 and NextQuestGroupId the new group. Example: first clear of
		/// 105 in group 10, no quest 106, group 11 starts at 201: NextQuestId -1, NextQuestGroupId
		/// 11 (or NextQuestId 201 during the tutorial). Online quests and failed or repeated clears
		/// keep the same quest id.
		/// </summary>
		public void SetBattleResult(QuestResult questResult, RankingResult rankingResult)
		{
			LastQuestResult = questResult;
			LastRankingResult = rankingResult;

			// Also saves immediately, so this method writes the save model twice.
			ClearNextQuestGroupId();
			
			// questResult must not be null; its flag decides between advancing and retrying.
			if (questResult.IsFirstSucceeded)
			{
				QuestDatabase db = ResourceManager.QuestDatabase;
				QuestData nowQuest = db.GetQuest(questResult.QuestId);

				if (QuestTypeUtil.IsOnlineMode(nowQuest.QuestGroup))
				{
					LocalSaveModel.NextQuestId = questResult.QuestId;
				}
				else
				{
					LocalSaveModel.NextQuestId = GetNextQuestId(questResult.QuestId);
					// GetNextQuestId returns -1 when no next quest exists; staying on the current
					// quest keeps the later lookup valid.
					if (LocalSaveModel.NextQuestId < 0)
					{
						LocalSaveModel.NextQuestId = questResult.QuestId;
					}

					// NextQuestId is never negative here, because of the fallback above.
					QuestData nextQuest = db.GetQuest(LocalSaveModel.NextQuestId);
					if (nowQuest.QuestGroupId != nextQuest.QuestGroupId &&
						EngineSingleton<TutorialManager>.Instance.IsCompleted)
					{
						LocalSaveModel.NextQuestId = -1;
						LocalSaveModel.NextQuestGroupId = nextQuest.QuestGroupId;
					}
				}
			}
			else
			{
				LocalSaveModel.NextQuestId = questResult.QuestId;
			}

			MachikoroClient.Instance.SaveSaveModel ();
		}


		/// <summary>
		/// Replaced with a new list by UpdateReplayList.
		/// </summary>
		public List<BattleReplayInfoViewModel> ReplayList;

		/// <summary>
		/// Rebuilds one view model per server replay; Clear empties the old instance before the new
		/// list is assigned, so a caller still holding the old list sees it empty rather than
		/// stale.
		/// </summary>
		public void UpdateReplayList()
		{
			ReplayList.Clear ();
			ReplayList = ServerModel.replays.
				Select (a => new BattleReplayInfoViewModel(a)).
				ToList ();
		}


		/// <summary>
		/// Detail of one replay, set by UpdateReplayData from ServerModel.ref_replay.
		/// </summary>
		public BattleReplayViewModel RefReplay;


		public void UpdateReplayData()
		{
			RefReplay = new BattleReplayViewModel (ServerModel.ref_replay);
		}

		/// <summary>
		/// True once the stored replays reach the configured total limit; more than the limit also
		/// counts.
		/// </summary>
		public bool IsBattleReplayMax
		{
			get 
			{ 
				return ReplayList.Count >= MachikoroClient.GameConfig.battle_replay_total_limit; 
			}
		}

		/// <summary>
		/// Picks the replay that would be removed to make room: null unless at the limit, otherwise
		/// the unprotected replay with the earliest StartAt, or null when every replay is
		/// protected.
		/// </summary>
		public BattleReplayInfoViewModel NextDeleteData
		{
			get
			{
				if (!IsBattleReplayMax) 
				{
					return null;
				}

				var unProtectedReplays = ReplayList.
					Where (a => a.IsProtected == false);

				return unProtectedReplays.
					OrderBy(a =>  MachikoroClient.IsoTimeToUnixTime(a.StartAt)).
					FirstOrDefault();
			}
		}

		#endregion

		#region Card List
		/// <summary>
		/// Length of the owned card array; MaxCardCount is the server's card_max for the player.
		/// </summary>
		public int CardCount
		{
			get { return ServerModel.player_cards.Length; }
		}

		public int MaxCardCount
		{
			get { return ServerModel.player.card_max; }
		}

		public string LastBuildUpResult { get; set; }

		public string LastAwakenResult { get; set; }

		public CardViewModel LastAwakenResultCard { get; set; }

		/// <summary>
		/// Full at equality, while IsCardOverflow needs strictly more; for example 100 of 100 is
		/// full but not overflowing.
		/// </summary>
		public bool IsCardFull
		{
			get { return CardCount >= MaxCardCount; }
		}

		/// <summary>
		/// Must be called whenever ServerModel.player_cards is replaced or reordered, because
		/// cached entries are looked up by array index and would otherwise describe the card that
		/// used to sit there.
		/// </summary>
		public void ResetCachedCardViewModels()
		{
			cachedCardViewModels.Clear ();
		}

		public bool IsCardOverflow
		{
			get { return CardCount > MaxCardCount; }
		}

		/// <summary>
		/// Treats the largest unique id as the newest card; returns 0 when the player owns no
		/// cards.
		/// </summary>
		public UInt64 GetNewestCardUniqueId()
		{
			UInt64 newestCardUniqueId = 0;
			int cardNum = Utils.SafeLength (ServerModel.player_cards);
			for (int i = 0; i < cardNum; ++i)
			{
				UInt64 uniqueId = ServerModel.player_cards [i].id;
				if (uniqueId > newestCardUniqueId)
				{
					newestCardUniqueId = uniqueId;
				}
			}
			return newestCardUniqueId;
		}

		/// <summary>
		/// Linear search by unique id; id 0 means no card and returns null, and a match is returned
		/// through GetCardByIndex so it uses the cache.
		/// </summary>
		public CardViewModel GetCard(UInt64 uniqueID)
		{
			if (uniqueID == 0)
			{
				return null;
			}

			if (ServerModel != null && ServerModel.player_cards != null)
			{
				for (int i = 0; i < ServerModel.player_cards.Length; ++i)
				{
					if (ServerModel.player_cards [i].id == uniqueID)
					{
						return GetCardByIndex (i);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Compares master card ids (card_id), not unique ids; id 0 always answers false.
		/// </summary>
		public bool HasCard(Int32 cardID)
		{
			if (cardID == 0)
			{
				return false;
			}
			
			if (ServerModel != null && ServerModel.player_cards != null)
			{
				for (int i = 0; i < ServerModel.player_cards.Length; ++i)
				{
					if (ServerModel.player_cards[i].card_id == cardID)
					{
						return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Counts owned copies of one master card id, 0 for id 0 or when cards are not loaded.
		/// </summary>
		public Int32 GetCardNum(Int32 cardID)
		{
			if (cardID == 0)
			{
				return 0;
			}

			Int32 num = 0;

			if (ServerModel != null && ServerModel.player_cards != null)
			{
				for (int i = 0; i < ServerModel.player_cards.Length; ++i)
				{
					if (ServerModel.player_cards[i].card_id == cardID)
					{
						num++;
					}
				}
			}
			
			return num;
		}

		/// <summary>
		/// Builds the view model on first access for an index and reuses it afterwards;
		/// out-of-range indexes return null.
		/// </summary>
		public CardViewModel GetCardByIndex(Int32 index)
		{
			if (index < 0 || index >= ServerModel.player_cards.Length)
			{
				return null;
			}
			
			CardViewModel card = null;
			if (!cachedCardViewModels.TryGetValue (index, out card))
			{
				card = new CardViewModel(ServerModel.player_cards[index]);
				cachedCardViewModels.Add (index, card);
			}
			return card;
		}

		// 指定されたカードは進化可能か
		public EEvolePermission CanEvolve(CardViewModel card, bool checkGold, bool checkProtection)
		{
			// The order of checks fixes which reason is reported: null or no recipe is Invalid,
			// then protection (favorite before helper) only when checkProtection is set, then
			// level, then gold only when checkGold is set, then materials. For example a favorite
			// below max level reports ProtectedFavorite, not NotMaxLevel.
			if(card == null)
			{
				return EEvolePermission.Invalid;
			}
			if (!MachikoroClient.HasEvolveRecipe (card.Id))
			{
				return EEvolePermission.Invalid;
			}
			if (checkProtection) 
			{
				if (card.IsFavorite)
				{
					return EEvolePermission.ProtectedFavorite;
				}
				if (IsHelperCard (card.UniqueId))
				{
					return EEvolePermission.ProtectedHelper;
				}
			}
			if (card.Level < card.MaxLevel) 
			{
				return EEvolePermission.NotMaxLevel;
			}
			if (checkGold)
			{
				// HasEvolveRecipe already passed for this card, so a recipe is expected here.
				var evolveRecipe = ResourceManager.CardEvolveRecipeDatabase.GetRecipe (card.Id);
				if (PlayerInfo.Gold < evolveRecipe.Cost)
				{
					return EEvolePermission.NoGold;
				}
			}
			if (!HasMaterialForEvolve (card))
			{
				return EEvolePermission.NoMat;
			}
			return EEvolePermission.OK;
		}

		/// <summary>
		/// True only when every recipe slot got a material; GetEvolveMaterialList puts null in a
		/// slot it could not fill.
		/// </summary>
		public bool HasMaterialForEvolve(CardViewModel card)
		{
			var evolveMats = GetEvolveMaterialList (card);
			// 目的カードのために必要な素材は十分に満たされているか
			var isSatisfied = true;
			for (int i = 0; i < evolveMats.Count; i++)
			{
				if (evolveMats [i] == null) 
				{
					isSatisfied = false;
					break;
				}
			}
			return isSatisfied;
		}

		/// <summary>
		/// Builds one entry per recipe material id, in recipe order, choosing from owned cards. A
		/// candidate is skipped if it is a favorite, the helper card, the card being evolved, or
		/// already chosen for an earlier slot, so a recipe needing two copies of one id needs two
		/// distinct spare copies. Example: recipe [A, A] with one spare A gives [A, null]. Returns
		/// null for a null card or one without a recipe.
		/// </summary>
		public List<CardViewModel> GetEvolveMaterialList(CardViewModel card)
		{
			if (card == null) 
			{
				return null;
			}
			var evolveRecipe = ResourceManager.CardEvolveRecipeDatabase.GetRecipe (card.Id);
			if (evolveRecipe == null) 
			{
				return null;
			}
			var evolveMats = new List<CardViewModel>(); // 生成した素材リストを返す
			var candCards = new List<CardViewModel>(); // 所持カードから各素材ごとの候補出し
			for (int i = 0; i < evolveRecipe.MaterialCardIds.Length; i++) 
			{
				// 各候補をリセット
				candCards.Clear();
				// Walks by index so each owned card's cached view model is reused.
				for (int j = 0; j < CardCount; j++) 
				{
					var cd = GetCardByIndex (j);
					// 対象のcardIdが一致していなければ次へ
					if (cd.Id != evolveRecipe.MaterialCardIds[i])
					{
						continue;
					}
					// お気に入りなら次へ
					if (cd.IsFavorite || IsHelperCard (cd.UniqueId)) 
					{
						continue;
					}
					// 進化元カードと同じなら次へ
					if (cd.UniqueId == card.UniqueId) 
					{
						continue;
					}
					// 生成済み候補と同じなら次へ
					var isUsed = false;
					for (int k = 0; k < evolveMats.Count; k++) 
					{
						if (evolveMats [k] != null && evolveMats [k].UniqueId == cd.UniqueId) 
						{
							isUsed = true;
							break;
						}
					}
					if (isUsed) 
					{
						continue;
					}
					// ここまで来たら有効候補
					candCards.Add(cd);
				}
				// 有効候補が無い場合はnullで埋める
				if (candCards.Count == 0)
				{
					evolveMats.Add (null);
				}
				// ここに来たということは1件以上有効候補がある
				else 
				{
					// レベル等で並び替える
					Utils.BubbleSort<CardViewModel> (ref candCards, CardViewModel.EvolveMatCmp);
					evolveMats.Add (candCards [0]);
				}
			}
			return evolveMats;
		}
		#endregion

		#region Book List

		/// <summary>
		/// Created by ResetCardBookList; null until the card book is first reset or updated.
		/// </summary>
		public SortedList<int, CardBookStatus> CardBookStatusList { get; private set; }

		/// <summary>
		/// Only Won counts as obtained; Discovered does not.
		/// </summary>
		public bool HasObtainedCard(int cardDataId)
		{
			var status = TryGetCardBookStatus (cardDataId);
			return status == CardBookStatus.Won;
		}

		/// <summary>
		/// Marks a card as won locally without a server round trip; the next UpdateCardBookList
		/// overwrites it with the server state.
		/// </summary>
		public void SetLocalObtained(int cardDataId)
		{
			CardBookStatusList [cardDataId] = CardBookStatus.Won;
		}

		/// <summary>
		/// On a miss TryGetValue writes default(CardBookStatus) into status, so an id absent from
		/// the list yields the enum's zero value; CardBookStatusList must have been created first.
		/// </summary>
		public CardBookStatus TryGetCardBookStatus(Int32 cardId)
		{
			var status = CardBookStatus.Unmanaged;
			CardBookStatusList.TryGetValue(cardId, out status);
			return status;
		}

		/// <summary>
		/// Sets every master card id to None; the list is reused, so keys from an earlier run that
		/// are not in the master data keep their old values.
		/// </summary>
		public void ResetCardBookList()
		{
			// cardId - cardBookStatus のSortedListによりクライアント側でステータスを状態管理する
			// cardId数だけループ回すけど处理量は大したことないので許容。

			CardDatabase cardDb = ResourceManager.CardDatabase;
			var keyCollection = cardDb.CardMap.Keys;

			if (CardBookStatusList == null)
			{
				CardBookStatusList = new SortedList<int, CardBookStatus> ();
			}

			foreach(var key in keyCollection)
			{
				CardBookStatusList [key] = CardBookStatus.None;
			}
		}

		/// <summary>
		/// Resets to None, then applies each server record; "discovered" and "won" map to their
		/// states and any other status string maps to None, and ids missing from master data are
		/// added.
		/// </summary>
		public void UpdateCardBookList()
		{
			ResetCardBookList();

			var serverStatuses = ServerModel.card_book_list;
			for (int i = 0; i < serverStatuses.Length; ++i)
			{
				CardBookModel cbm = serverStatuses [i];
				var cbs = CardBookStatus.None;
				switch (cbm.status)
				{
				case "discovered":
					cbs = CardBookStatus.Discovered;
					break;
				case "won":
					cbs = CardBookStatus.Won;
					break;
				}
				CardBookStatusList [cbm.card_id] = cbs;
			}
		}

		public delegate bool cardTypeFunc ( CardType type );

		/// <summary>
		/// Counts master card entries whose book status is Won and whose type passes func, so the
		/// result is a number of distinct obtained card kinds, not owned copies.
		/// </summary>
		public Int32 GetCardCountByFunc ( cardTypeFunc func )
		{
			int count = 0;

			CardDatabase cardDB = ResourceManager.CardDatabase;
			Dictionary<Int32, CardData> cardMap = cardDB.CardMap;
			
			foreach (KeyValuePair<Int32, CardData> kv in cardMap) 
			{
				if ( kv.Value == null )
				{
					continue;
				}
				
				var cardStatus = TryGetCardBookStatus( kv.Value.Id );
				if ( cardStatus == CardBookStatus.Won && func( kv.Value.Type ) )
				{
					count++;
				}
			}

			return count;
		}

		// type に応じて該当するカードの入手済み数を返す
		public Int32 GetCardCountByType ( CardType type_ )
		{
			// The lambda compares against type_, the argument, so each call counts only that one
			// type.
			return GetCardCountByFunc((CardType type) => (type == type_));
		}

		public Int32 GetMagicCardCount()
		{
			return GetCardCountByType( CardType.Magic );
		}

		public Int32 GetBlueCardCount()
		{
			return GetCardCountByType( CardType.Blue );
		}

		public Int32 GetGreenCardCount()
		{
			return GetCardCountByType( CardType.Green );
		}

		public Int32 GetRedCardCount()
		{
			return GetCardCountByType( CardType.Red );
		}

		public Int32 GetPurpleCardCount()
		{
			return GetCardCountByType( CardType.Purple );
		}

		public Int32 GetBoostCardCount()
		{
			return GetCardCountByFunc((CardType type) => (type.IsBoostType()));
		}

		public Int32 GetDecorationCardCount()
		{
			return GetCardCountByFunc((CardType type) => (type.IsDecorationType()));
		}

		public Int32 GetCardCountWithoutMagicType()
		{
			return GetCardCountByFunc((CardType type) => (type.IsMagicType() == false));
		}

		public Int32 GetTotalCardCount()
		{
			return GetCardCountByFunc((CardType type) => (true));
		}

		/// <summary>
		/// Counts master entries with this Id whose status is Won, so it gives obtained kinds
		/// rather than copies; GetCardNum counts owned copies.
		/// </summary>
		public Int32 GetCardCountById ( Int32 cardId )
		{
			int count = 0;

			CardDatabase cardDB = ResourceManager.CardDatabase;
			Dictionary<Int32, CardData> cardMap = cardDB.CardMap;

			foreach (KeyValuePair<Int32, CardData> kv in cardMap) 
			{
				if ( kv.Value == null)
				{
					continue;
				}

				if (cardId != kv.Value.Id) 
				{
					continue;
				}
				
				var cardStatus = TryGetCardBookStatus( kv.Value.Id );
				if ( cardStatus == CardBookStatus.Won )
				{
					count++;
				}
			}
			
			return count;
		}
		#endregion

		#region Deck List
		// 10thまで解放されていない場合は2を返す
		public int DeckCount
		{
			get 
			{ 
				if (!EngineSingleton<TutorialManager>.Instance.IsHomeMenuUnlocked)
				{
					return 2;
				}
				return Decks.Count;
			}
		}

		/// <summary>
		/// Filled by UpdateDeckViewModel; slots not yet loaded hold null.
		/// </summary>
		public List<DeckViewModel> Decks { get; private set; }


		/// <summary>
		/// Decks of another player, filled by UpdateRefDeckViewModel.
		/// </summary>
		public List<DeckViewModel> RefDecks { get; private set; }

		/// <summary>
		/// Position of the deck id in deck_header.deck_list, or -1; GetDeck uses it as an index
		/// into Decks, so both must follow the same order.
		/// </summary>
		public Int32 GetDeckIndex(UInt64 deckId)
		{
			DecksModel decksModel = ServerModel.deck_header;
			DeckHeaderModel[] decks = decksModel.deck_list;
			for (int i = 0; i < decks.Length; ++i)
			{
				if (decks[i].id == deckId)
				{
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Returns 0 for an index outside deck_list.
		/// </summary>
		public UInt64 GetDeckId(Int32 index)
		{
			DecksModel decksModel = ServerModel.deck_header;
			DeckHeaderModel[] decks = decksModel.deck_list;
			if (0 <= index && index < decks.Length)
			{
				return decksModel.deck_list[index].id;
			}
			return 0;
		}

		/// <summary>
		/// A negative index such as -1 from GetDeckIndex returns null, but an index past the end
		/// makes the List indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public DeckViewModel GetDeck(Int32 index)
		{
			return index >= 0 ? Decks[index] : null;
		}

		/// <summary>
		/// Valid battle indexes run from 1 to DeckCount - 1; anything else uses Decks[1]. While the
		/// home menu is locked DeckCount is 2, so every index resolves to Decks[1].
		/// </summary>
		public DeckViewModel GetBattleDeck(Int32 index)
		{
			if( 1 <= index && index < DeckCount )
			{
				return Decks[ index ];
			}
			
			return Decks[ 1 ];
		}



		/// <summary>
		/// Packs the editable deck into the server format: each tile becomes RoadType in the low
		/// bits OR ConnectionType shifted left by 4. Grid width comes from the first row and short
		/// rows are padded with 0. The card list is passed by reference, not copied.
		/// </summary>
		public static DeckModel CreateDeckModel(DeckViewModel deck)
		{
			var name = deck.Name;
			var mapType = deck.MapType;
			var cards = deck.Cards;
			var tiles = deck.Tiles;
			var height = tiles.Length;
			var width = height > 0 ? tiles [0].Length : 0;
			var mapTiles = new Int32[height][];
			for (int i = 0; i < height; ++i)
			{
				mapTiles [i] = new Int32[width];
				for (int j = 0; j < width; ++j)
				{
					Int32 tile = 0;
					if (i < tiles.Length && j < tiles [i].Length)
					{
						MapTile mapTile = tiles [i] [j];
						// Example: RoadType 2 and ConnectionType 3 give 2 | 48 = 50, which
						// UpdateDeckViewModel turns back into 2 and 3.
						tile = mapTile.RoadType | (mapTile.ConnectionType << 4);
					}
					mapTiles [i] [j] = tile;
				}
			}
			DeckModel deckModel = new DeckModel()
			{
				name = name,
				cards = cards,
				tiles = mapTiles,
				map_base = mapType
			};
			return deckModel;
		}

		/// <summary>
		/// The town deck is the deck whose id equals deck_header.display, and the ghost deck the
		/// one matching deck_header.ghost; both return -1 when that id is not in the list.
		/// </summary>
		public Int32 GetTownDeckIndex()
		{
			DecksModel decksModel = ServerModel.deck_header;
			return GetDeckIndex (decksModel.display);
		}

		public Int32 GetGhostDeckIndex()
		{
			DecksModel decksModel = ServerModel.deck_header;
			return GetDeckIndex (decksModel.ghost);
		}

		/// <summary>
		/// Null when the display deck id is not found, because GetDeck returns null for -1.
		/// </summary>
		public DeckViewModel GetTownDeck()
		{
			Int32 index = GetTownDeckIndex ();
			return GetDeck (index);
		}

		public DeckViewModel GetGhostDeck()
		{
			Int32 index = GetGhostDeckIndex ();
			return GetDeck (index);
		}

		/// <summary>
		/// The first loaded deck of the other player, or null before UpdateRefDeckViewModel ran.
		/// </summary>
		public DeckViewModel GetFriendDeck()
		{
			if (RefDecks != null && 0 < RefDecks.Count)
			{
				return RefDecks [0];
			}
			return null;
		}

		/// <summary>
		/// Unique id 0 and a missing deck both answer false; matching is by unique id, so two
		/// copies of one card are told apart.
		/// </summary>
		public bool IsCardInDeck(Int32 deckIndex, UInt64 cardUniqueId)
		{
			DeckViewModel deck = GetDeck(deckIndex);
			if (cardUniqueId == 0 || deck == null)
			{
				return false;
			}
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				if (cardUniqueId == deck.Cards[i].id)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsCardInDeck(DeckViewModel deck, UInt64 cardUniqueId)
		{
			if (cardUniqueId == 0 || deck == null)
			{
				return false;
			}
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				if (cardUniqueId == deck.Cards[i].id)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Scans every index below DeckCount, including the home deck at index 0.
		/// </summary>
		public bool IsCardInAnyDeck(UInt64 cardUniqueId)
		{
			for (int i = 0; i < DeckCount; ++i)
			{
				if (IsCardInDeck(i, cardUniqueId))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// False while no helper card is set.
		/// </summary>
		public bool IsHelperCard(UInt64 cardUniqueId)
		{
			if (PlayerInfo.HelperCard == null)
			{
				return false;
			}
			return PlayerInfo.HelperCard.UniqueId == cardUniqueId;
		}
		
		/// <summary>
		/// Compares master card ids, resolving each deck entry through GetCard; entries that no
		/// longer resolve are ignored.
		/// </summary>
		public bool IsCardInDeckByCardDataId(Int32 deckIndex, Int32 cardDataId)
		{
			DeckViewModel deck = GetDeck(deckIndex);
			if (deck == null)
			{
				return false;
			}
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				UInt64 uniqueId = deck.Cards [i].id;
				CardViewModel card = GetCard(uniqueId);
				if (card != null && card.Id == cardDataId)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsCardInTownByCardDataId(Int32 cardDataId)
		{
			return IsCardInDeckByCardDataId(GetTownDeckIndex(), cardDataId);
		}
		
		public Int32 GetCardCountInDeckByCardDataId(Int32 deckIndex, Int32 cardDataId)
		{
			DeckViewModel deck = GetDeck(deckIndex);
			if (deck == null)
			{
				return 0;
			}
			
			Int32 cnt = 0;
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				UInt64 uniqueId = deck.Cards [i].id;
				CardViewModel card = GetCard(uniqueId);
				if (card != null && card.Id == cardDataId)
				{
					++cnt;
				}
			}
			return cnt;
		}
		
		/// <summary>
		/// Sums across every deck below DeckCount, so a card placed in two decks is counted twice.
		/// </summary>
		public Int32 GetCardCountInAnyDeckByCardDataId(Int32 cardDataId)
		{
			Int32 count = 0;
			for (int i = 0; i < DeckCount; ++i)
			{
				count += GetCardCountInDeckByCardDataId(i, cardDataId);
			}
			return count;
		}
		
		public Int32 GetCardCountInTownByCardDataId(Int32 cardDataId)
		{
			return GetCardCountInDeckByCardDataId(GetTownDeckIndex(), cardDataId);
		}

		/// <summary>
		/// Sums Income of boost cards whose support effect is InitialCoinBonus; cards that do not
		/// resolve, non-boost cards and cards missing effect data add nothing. Example: boost cards
		/// with 3 and 2 initial income give 5, while a TurnIncomeBonus card is ignored.
		/// </summary>
		public Int32 GetDeckInitialIncome(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}

			Int32 income = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);

				if (card == null || !card.IsBoostCard)
				{
					continue;
				}
				
				CardEffectData effectData = card.Battle.Effect;
				CardEffectParam effectParam = card.Battle.EffectParam;

				if (effectData == null || effectParam == null)
				{
					continue;
				}

				if (effectData.SupportEffect == CardSupportEffect.InitialCoinBonus)
				{
					income += effectParam.Income;
				}
			}
			
			return income;
		}

		/// <summary>
		/// Same walk as GetDeckInitialIncome, but only TurnIncomeBonus effects are summed.
		/// </summary>
		public int GetDeckTurnIncome(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}
			
			Int32 income = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);
				
				if (card == null || !card.IsBoostCard)
				{
					continue;
				}
				
				CardEffectData effectData = card.Battle.Effect;
				CardEffectParam effectParam = card.Battle.EffectParam;

				if (effectData == null || effectParam == null)
				{
					continue;
				}

				if (effectData.SupportEffect == CardSupportEffect.TurnIncomeBonus)
				{
					income += effectParam.Income;
				}
			}
			
			return income;
		}


		/// <summary>
		/// Colour bonuses read the first entry of EffectParam.Values rather than Income; each of
		/// the four colour methods differs only in the support effect it matches.
		/// </summary>
		public int GetDeckBlueIncomeBonus(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}
			
			Int32 incomeBonus = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);
				
				if (card == null || !card.IsBoostCard)
				{
					continue;
				}
				
				CardEffectData effectData = card.Battle.Effect;
				CardEffectParam effectParam = card.Battle.EffectParam;

				if (effectData == null || effectParam == null)
				{
					continue;
				}

				if (effectData.SupportEffect == CardSupportEffect.BlueIncomeBonus)
				{
					incomeBonus += effectParam.Values[0];
				}
			}
			
			return incomeBonus;
		}

		/// <summary>
		/// Same walk as GetDeckBlueIncomeBonus, matching GreenIncomeBonus.
		/// </summary>
		public int GetDeckGreenIncomeBonus(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}
			
			Int32 incomeBonus = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);
				
				if (card == null || !card.IsBoostCard)
				{
					continue;
				}
				
				CardEffectData effectData = card.Battle.Effect;
				CardEffectParam effectParam = card.Battle.EffectParam;

				if (effectData == null || effectParam == null)
				{
					continue;
				}

				if (effectData.SupportEffect == CardSupportEffect.GreenIncomeBonus)
				{
					incomeBonus += effectParam.Values[0];
				}
			}
			
			return incomeBonus;
		}

		/// <summary>
		/// Same walk as GetDeckBlueIncomeBonus, matching RedIncomeBonus.
		/// </summary>
		public int GetDeckRedIncomeBonus(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}
			
			Int32 incomeBonus = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);
				
				if (card == null || !card.IsBoostCard)
				{
					continue;
				}
				
				CardEffectData effectData = card.Battle.Effect;
				CardEffectParam effectParam = card.Battle.EffectParam;

				if (effectData == null || effectParam == null)
				{
					continue;
				}

				if (effectData.SupportEffect == CardSupportEffect.RedIncomeBonus)
				{
					incomeBonus += effectParam.Values[0];
				}
			}
			
			return incomeBonus;
		}

		/// <summary>
		/// Same walk as GetDeckBlueIncomeBonus, matching PurpleIncomeBonus.
		/// </summary>
		public int GetDeckPurpleIncomeBonus(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}
			
			Int32 incomeBonus = 0;
			CardDatabase cardDB = ResourceManager.CardDatabase;
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);
				
				if (card == null || !card.IsBoostCard)
				{
					continue;
				}
				
				CardEffectData effectData = card.Battle.Effect;
				CardEffectParam effectParam = card.Battle.EffectParam;

				if (effectData == null || effectParam == null)
				{
					continue;
				}

				if (effectData.SupportEffect == CardSupportEffect.PurpleIncomeBonus)
				{
					incomeBonus += effectParam.Values[0];
				}
			}
			
			return incomeBonus;
		}
		
		/// <summary>
		/// Sums the town deck cost of every card that still resolves; the cap itself is not checked
		/// here.
		/// </summary>
		public Int32 GetDeckCost(DeckViewModel deck)
		{
			if (deck == null)
			{
				return 0;
			}
			
			Int32 cost = 0;
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel card = GetCard (deck.Cards[i].id);
				if (card != null)
				{
					cost += card.Town.DeckCost;
				}
			}
			
			return cost;
		}

		#region Editing Specific
		// 指定したデッキの空き場所を探し、カードを配置します
		public bool AddCardToDeck(DeckViewModel deck, UInt64 cardUniqueId)
		{
			// GetPlaceableCardLocation returns (-1, -1) when no space is free, which makes this
			// overload return false without touching the deck.
			Vector2 location = GetPlaceableCardLocation(deck, cardUniqueId);
            if (location.x >= 0 && location.y >= 0)
			{
				return AddCardToDeck(deck, cardUniqueId, (Int32)location.x, (Int32)location.y);
			}		
			return false;
		}

		// 指定したデッキにカードを配置します
		public bool AddCardToDeck(DeckViewModel deck, UInt64 cardUniqueId, Int32 x, Int32 y)
		{
			DeckViewModel townDeck = GetTownDeck ();
			if (townDeck != deck)
			{
				CardViewModel card = GetCard(cardUniqueId);
            }
			
			// Appends the card at the given position without any overlap or bounds check and
			// always returns true, so callers must pick the position with GetPlaceableCardLocation
			// or CanPlaceCard.
			CardModel cardModel = new CardModel()
			{
				id = cardUniqueId,
				x = x,
				y = y
			};
			deck.Cards.Add(cardModel);
			
			return true;
		}

		// 指定したデッキからカードを除外します
		public void RemoveCardFromDeck(DeckViewModel deck, UInt64 uniqueId)
		{
			// Nothing happens for a null deck or a unique id that no longer resolves to an owned
			// card.
			CardViewModel card = GetCard(uniqueId);
			if (deck == null || card == null)
			{
				return;
			}
			// In a battle deck facility cards sit in a column grid. Removing one also lifts every
			// card overlapping its columns from its row downward, then puts each lifted card back
			// at its former column, where placement takes the lowest free row, so the column
			// closes up. Example: removing A at (3,0) lifts B from (3,1), and B returns at (3,0).
			if (deck != GetTownDeck () && card.IsFacilityCard)
			{
				List<ulong> adjustCards = new List<ulong>();
				Dictionary<ulong, int> locations = new Dictionary<ulong, int>();
				RemoveDeckCardAndAdjust (deck, card, adjustCards, locations, 0);
				for (int i = 0; i < adjustCards.Count; i++) 
				{
					int location;
					// A card missing from locations gets column 0.
					locations.TryGetValue(adjustCards[i], out location);
					Vector2 placeLocation = GetPlaceableCardLocation (deck, adjustCards [i], location);
					if (placeLocation.x == -1 || placeLocation.y == -1) 
					{
						// Stops at the first card that finds no space; that card and any after it
						// in adjustCards stay out of the deck.
						return;
					}
					AddCardToDeck(deck, adjustCards[i], (int)placeLocation.x, (int)placeLocation.y);
				}
			} 
			else 
			{
				// Town decks and non-facility cards need no compaction; only the first entry with
				// this unique id is removed.
				for (int i = 0; i < deck.Cards.Count; ++i) 
				{
					if (deck.Cards[i].id == uniqueId) 
					{
						deck.Cards.RemoveAt (i);
						break;
					}
				}
			}
		}
		/// <summary>
		/// Collects into adjustCards every other card whose left or right column falls in [x, x +
		/// width) of the removed card and whose row lies from its row up to 5, recording each one's
		/// column in locations. It then removes the card and calls itself for each collected card,
		/// which may append further cards, and returns the index it reached in adjustCards.
		/// </summary>
		private int RemoveDeckCardAndAdjust(DeckViewModel deck, CardViewModel card, List<ulong> adjustCards,
		                             Dictionary<ulong, int> locations, int adjustStart)
		{
			int dCardX = -1;
			int dCardY = -1;
			for (int i = 0; i < deck.Cards.Count; i++) 
			{
				if (deck.Cards [i].id == card.UniqueId) 
				{
					dCardX = deck.Cards[i].x;
					dCardY = deck.Cards[i].y;
					break;
				}
			}
			// When the card is not in the deck, dCardX and dCardY stay -1.
			int dCardWidth = card.Battle.Width;
			int leftEdge = dCardX;
			int rightEdge = dCardX + dCardWidth;
			int upEdge = dCardY;
			int downEdge = 5;
			for (int i = 0; i < deck.Cards.Count; i++) 
			{
				if (deck.Cards [i].id == card.UniqueId)
					continue;
				CardViewModel otherCard = GetCard(deck.Cards[i].id);
				int otherCardX = deck.Cards[i].x;
				int otherCardY = deck.Cards[i].y;
				int otherCardWide = otherCardX + otherCard.Battle.Width - 1;
				if ((leftEdge <= otherCardX && otherCardX < rightEdge) 
				    || (leftEdge <= otherCardWide && otherCardWide < rightEdge))
				{
					if (upEdge <= otherCardY && otherCardY < downEdge 
					    && !adjustCards.Contains(deck.Cards[i].id))
					{
						adjustCards.Add(deck.Cards[i].id);
						locations.Add(deck.Cards[i].id, otherCardX);
					}
				}
			}
			for (int i = 0; i < deck.Cards.Count; i++) 
			{
				if (deck.Cards [i].id == card.UniqueId) 
				{
					deck.Cards.RemoveAt (i);
					break;
				}
			}
			for (int i = adjustStart; i < adjustCards.Count; i++)
			{
				CardViewModel otherCard = GetCard(adjustCards[i]);
				i = RemoveDeckCardAndAdjust (deck, otherCard, adjustCards, locations, adjustStart + 1);
				adjustStart = i;
			}
			return adjustStart;
		}

		// すべて除外
		public void ClearDeck(DeckViewModel deck)
		{
			// Removes every card and replaces every tile with a new MapTile.
			ClearDeckCards(deck);
			ClearDeckTiles(deck);
		}

		public void ClearDeckCards(DeckViewModel deck)
		{
			if (deck == null)
			{
				return;
			}
			deck.Cards.Clear();
		}

		public void ClearDeckTiles(DeckViewModel deck)
		{
			if (deck == null)
			{
				return;
			}
			for (int i = 0; i < deck.Tiles.Length; ++i)
			{
				for (int j = 0; j < deck.Tiles[i].Length; ++j)
				{
					deck.Tiles[i][j] = new MapTile(); // 街選択のUIの場合は土地もリセットされるので更新しておく
				}
			}
		}

		// 編集前に戻す
		public void RevertDeck(Int32 index)
		{
			// Rebuilds the deck from ServerModel.decks, discarding unsaved edits to Decks[index].
			UpdateDeckViewModel(index);
		}

		/// <summary>
		/// Builds an editable copy of server deck index on a fixed 15 by 12 grid. Each tile keeps
		/// RoadType from the low 3 bits and ConnectionType from the bits above 4: 50 becomes road 2
		/// and connection 3. Server rows or columns that are missing become 0. Cards are copied
		/// into new CardModel objects, so edits never reach ServerModel.
		/// </summary>
		public void UpdateDeckViewModel(Int32 index)
		{
			bool updateMap = false;

			// index must be valid for ServerModel.decks.
			DeckModel server = ServerModel.decks[index];
			
			int[][] srcMap = server.tiles;

			int width  = 15;
			int height = 12;

			MapTile[][] tileMap = new MapTile[height][];
			for (int i = 0; i < height; ++i)
			{
				tileMap[i] = new MapTile[width];
				
				for (int j = 0; j < width; ++j)
				{
					Int32 srcTile = 0;
					if (i < srcMap.Length && j < srcMap[i].Length)
					{
						srcTile = srcMap[i][j];
					}
					tileMap[i][j] = new MapTile();
					tileMap[i][j].RoadType       = srcTile & 0x07;
					tileMap[i][j].ConnectionType = srcTile >> 4;
				}
			}

			List<CardModel> cardList = new List<CardModel> ();
			for (int i = 0; i < server.cards.Count; ++i)
			{
				CardModel model = server.cards [i];
				CardModel vm = new CardModel () {
					id = model.id,
					x = model.x,
					y = model.y,
					exp = model.exp,
					level = model.level
				};
				cardList.Add (vm);
			}

			DeckViewModel deckViewModel = new DeckViewModel ()
			{
				Id = server.id,
				Name = server.name,
				MapType = server.map_base,
				Cards = cardList,
				Tiles = tileMap
			};

			if (Decks == null)
			{
				Decks = new List<DeckViewModel> ();
			}

			// Pads with null up to the index: with an empty list and index 3, four slots are added
			// and only slot 3 is filled, the others stay null until their own update.
			int requestedDeckCount = index + 1;
			while (Decks.Count < requestedDeckCount)
			{
				Decks.Add (null);
			}

			Decks [index] = deckViewModel;
		}

		/// <summary>
		/// Same tile decoding as UpdateDeckViewModel, but card_id is copied too and no deck Id is
		/// set; with card_id present, GetTownName can use master ids without looking them up in the
		/// local player's cards.
		/// </summary>
		public void UpdateRefDeckViewModel(Int32 index)
		{
			DeckModel server = ServerModel.ref_decks[index];
			
			var srcMap = server.tiles;

			int width  = 15;
			int height = 12;

			MapTile[][] tileMap = new MapTile[height][];
			for (int i = 0; i < height; ++i)
			{
				tileMap[i] = new MapTile[width];
				
				for (int j = 0; j < width; ++j)
				{
					Int32 srcTile = 0;
					if (i < srcMap.Length && j < srcMap[i].Length)
					{
						srcTile = srcMap[i][j];
					}
					tileMap[i][j] = new MapTile();
					tileMap[i][j].RoadType       = srcTile & 0x07;
					tileMap[i][j].ConnectionType = srcTile >> 4;
				}
			}

			List<CardModel> cardList = new List<CardModel> ();
			for (int i = 0; i < server.cards.Count; ++i)
			{
				CardModel model = server.cards [i];
				CardModel vm = new CardModel () {
					id = model.id,
					card_id = model.card_id,
					x = model.x,
					y = model.y,
					exp = model.exp,
					level = model.level
				};
				cardList.Add (vm);
			}

			DeckViewModel deckViewModel = new DeckViewModel ()
			{
				Name = server.name,
				MapType = server.map_base,
				Cards = cardList,
				Tiles = tileMap
			};

			if (RefDecks == null)
			{
				RefDecks = new List<DeckViewModel> ();
			}

			int requestedDeckCount = index + 1;
			while (RefDecks.Count < requestedDeckCount)
			{
				RefDecks.Add (null);
			}

			RefDecks [index] = deckViewModel;
		}

		// uniqueIdsの中に含まれるIDの街、店に自動で配置する
		// チュートリアル以外では使われない
		// テキストが存在していても配置が決定できない場合は除外する
		public bool AddDeckCardsForTutorial(Int32 deckIndex, UInt64[] uniqueIds)
		{
			// Returns true if at least one card was added; |= keeps going through the whole array
			// even after a success.
			bool isChanged = false;
			int cardNum = Utils.SafeLength (uniqueIds);
			for (int i = 0; i < cardNum; ++i)
			{
				isChanged |= AddDeckCardForTutorial (deckIndex, uniqueIds [i]);
			}
			return isChanged;
		}
		
		// uniqueIdのカードを街、店に自動で配置する
		// チュートリアル以外では使われない
		// デッキに存在していても配置が決定できない場合は除外する
		public bool AddDeckCardForTutorial(Int32 deckIndex, UInt64 uniqueId)
		{
			// Adds a card only if it is not a decoration, not already in the deck and allowed by
			// CanAddCardToDeck. The town deck uses the fixed position (6, 7) without an overlap
			// check, while other decks ask GetPlaceableCardLocation and skip the card when it
			// returns -1.
			bool isChanged = false;
			
			DeckViewModel deckVM = GetDeck (deckIndex);

			CardViewModel cardVM = GetCard (uniqueId);
			if (!cardVM.IsDecoration && 
				!IsCardInDeck (deckIndex, cardVM.UniqueId) 
				&& CanAddCardToDeck (deckVM, cardVM.UniqueId))
			{
				Vector2 location = new Vector2 (6, 7);
				if (deckIndex != GetTownDeckIndex ())
				{
					location = GetPlaceableCardLocation (deckVM, cardVM.UniqueId);
				}
				if (location.x != -1 && location.y != -1)
				{
					AddCardToDeck (deckVM, cardVM.UniqueId, (int)location.x, (int)location.y);
					isChanged = true;
				}
			}
			
			return isChanged;
		}

		public bool CheckCharaCardDuplicate(DeckViewModel deck, CardViewModel card)
		{
			// Only magic cards are compared; true when the deck already holds a magic card with
			// the same CharaID.
			if (card.IsMagicCard == false)
			{
				return false;
			}

			for (int i = 0; i < deck.Cards.Count; ++i) 
			{
				CardViewModel deckCard = GetCard (deck.Cards [i].id);
				
				if (deckCard.IsMagicCard == false)
				{
					continue;
				}
				
				if (deckCard.CharaID == card.CharaID)
				{
					return true;
				}
			}


			return false;
		}

		public bool CheckSupportCardDuplicate(DeckViewModel deck, CardViewModel card)
		{
			// Same rule as CheckCharaCardDuplicate, applied to boost cards.
			if (card.IsBoostCard == false)
			{
				return false;
			}

			for (int i = 0; i < deck.Cards.Count; ++i) 
			{
				CardViewModel deckCard = GetCard (deck.Cards [i].id);
				
				if (deckCard.IsBoostCard == false)
				{
					continue;
				}

				if (deckCard.CharaID == card.CharaID)
				{
					return true;
				}
			}

			return false;		
		}

		public bool CheckBanMagicCard(CardViewModel card)
		{
			if (card.IsMagicCard == false)
			{
				return false;
			}

			// True only for a magic card whose CharaID equals the configured banned CharaID.
			int charaID = MachikoroClient.GameConfig.DeckBanedMagicCardCharaID;

			if (card.CharaID == charaID)
			{
				return true;
			}

			return false;
		}


		#endregion
		public Vector2 GetPlaceableCardLocation(DeckViewModel deck, UInt64 cardUniqueId, int requestedDice = -1)
		{
			// The town deck uses free placement on the tile map; other decks use the slot grid,
			// and requestedDice matters only for facility cards there. Both return (-1, -1) when
			// nothing fits.
			CardViewModel card = GetCard (cardUniqueId);
				
			DeckViewModel townDeck = GetTownDeck();
			if (townDeck == deck) 
			{
				return GetTownPlaceableCardLocation(deck, card);
			} 
			else
			{
				return GetDeckPlaceableCardLocation(deck, card, requestedDice);
			}
		}

		// 空き区画を探す
		private Vector2 GetDeckPlaceableCardLocation(DeckViewModel deck, CardViewModel card, int requestedDice)
		{
            // Battle decks use three areas: magic cards in five slots on row 10, boost cards in
            // five slots on row 20, and facility cards on a 12 by 5 grid whose column is the dice
            // value minus 1. A facility card goes to the first column in its dice range with a row
            // where all width columns are free. Example: dice 2 to 3 means columns 1 and 2; if
            // column 1 is full in all five rows, the card lands at (2, 0).
            Vector2 location = new Vector2(-1, -1);

			if (deck == null)
			{
				return location;
			}
			if (card.IsMagicCard)
			{
				// A true entry means the slot is taken, so the first false entry is the free slot.
				bool[] freeMagics = GetMagicOpenSpaces(deck);
				for (int i = 0; i < freeMagics.Length; i++) 
				{
					if (!freeMagics[i])
					{
						location.x = i;
						location.y = 10;
						break;
					}
				}
			}
			else if (card.IsBoostCard)
			{
				bool[] freeSupports = GetSupportOpenSpaces (deck);
				for (int i = 0; i < freeSupports.Length; i++) 
				{
					if (!freeSupports[i])
					{
						location.x = i;
						location.y = 20;
						break;
					}
				}
			}
			else if (card.IsFacilityCard)
			{
				bool[][] freeSpaces = GetFacilityOpenSpaces(deck);
				int minDice = card.Battle.DiceValueMin - 1;
				int maxDice = card.Battle.DiceValueMax - 1;
				int width = card.Battle.Width;
				// A requestedDice outside the card's own range is ignored and the full scan below
				// runs instead.
				if (requestedDice != -1 && requestedDice >= minDice
				    && requestedDice <= maxDice)
				{
					int curDice = requestedDice;
					for (int j = 0; j < 5; j++) 
					{
						bool isSpaceFree = true;
						for (int i = 0; i < width; i ++)
						{
							if (freeSpaces[curDice+i][j])
							{
								isSpaceFree = false;
								break;
							}
						}
						if (isSpaceFree)
						{
							location.x = curDice;
							location.y = j;
							return location;
						}
					}
					// With a valid requested column, a full column yields (-1, -1) instead of
					// trying other columns.
					return location;
				}
				for (int curDice = minDice; curDice <= maxDice; curDice++)
				{
					for (int j = 0; j < 5; j++) 
					{
						bool isSpaceFree = true;
						for (int i = 0; i < width; i ++)
						{
							if (freeSpaces[curDice+i][j])
							{
								isSpaceFree = false;
								break;
							}
						}
						if (isSpaceFree)
						{
							location.x = curDice;
							location.y = j;
							return location;
						}
					}
				}
			}
			
			return location;
		}

		/// <summary>
		/// Free rows per dice column, from 0 to 5; a column holding two width-1 facilities reports
		/// 3.
		/// </summary>
		public int[] GetOpenDiceSpaceCount(DeckViewModel deck)
		{
			int[] diceSpaceCounts = new int[12];
			bool[][] freeSpaces = GetFacilityOpenSpaces (deck);
			for (int i = 0; i < freeSpaces.Length; i++) 
			{
				for (int j = 0; j < freeSpaces[i].Length; j++) 
				{
					if (!freeSpaces[i][j])
					{
						diceSpaceCounts[i]++;
					}
				}
			}
			return diceSpaceCounts;
		}

		/// <summary>
		/// Marks the slots used on row 10; each card's x must be 0 to 4.
		/// </summary>
		private bool[] GetMagicOpenSpaces(DeckViewModel deck)
		{
			bool[] freeCards = new bool[5];
			for (int i = 0; i < deck.Cards.Count; i++) 
			{
				if (deck.Cards[i].y == 10)
				{
					freeCards[deck.Cards[i].x] = true;
				}
			}
			return freeCards;
		}
		/// <summary>
		/// Marks the slots used on row 20, with the same 0 to 4 range for x.
		/// </summary>
		private bool[] GetSupportOpenSpaces(DeckViewModel deck)
		{
			bool[] freeCards = new bool[5];
			for (int i = 0; i < deck.Cards.Count; i++) 
			{
				if (deck.Cards[i].y == 20)
				{
					freeCards[deck.Cards[i].x] = true;
				}
			}
			return freeCards;
		}

		/// <summary>
		/// Marks every cell covered by a facility card on rows 0 to 4; a card of width w at column
		/// x fills columns x to x + w - 1 on its row.
		/// </summary>
		private bool[][] GetFacilityOpenSpaces(DeckViewModel deck)
		{
			bool[][] freeSpaces = new bool[12][];
			for (int i = 0; i < freeSpaces.Length; i++) 
			{
				freeSpaces [i] = new bool[5];
			}
			int low = 0;
			int high = 5;
			for (int i = 0; i < deck.Cards.Count; i++) 
			{
				if (deck.Cards[i].y >= low && deck.Cards[i].y < high)
				{
					CardViewModel card = GetCard(deck.Cards[i].id);
					int xPlacement = deck.Cards[i].x;
					int yPlacement = deck.Cards[i].y - low;
					for (int j = 0; j < card.Battle.Width; j ++)
					{
						freeSpaces[xPlacement + j][yPlacement] = true;
					}
				}
			}
			return freeSpaces;
		}

		/// <summary>
		/// First tries positions that touch a road or rail, scanning road tiles row by row, and
		/// only if none fits takes the first free position anywhere on the 15 by 12 map.
		/// </summary>
		private Vector2 GetTownPlaceableCardLocation(DeckViewModel deck, CardViewModel card)
		{
			Vector2 location = new Vector2(-1, -1);

			if (deck == null)
			{
				return location;
			}

			for (int y = 0; y < 12; ++y)
			{
				for (int x = 0; x < 15; ++x)
				{
					location = GetPlaceableRoadVicinity(deck, x, y, card);
					if (location.x != -1 && location.y != -1) // -1, -1 は配置できない
					{
						return location;
					}
				}
			}
			
			for (int y = 0; y < 12; ++y)
			{
				for (int x = 0; x < 15; ++x)
				{
					if (CanPlaceCard(deck, x, y, card.Town.Width, card.Town.Depth) == true)
					{
						location.x = x;
						location.y = y;
						return location;
					}
				}
			}

			return location;
		}

		/// <summary>
		/// For the road tile at (x, y) it tries every top-left corner from x - width to x + 1 and y
		/// - depth to y + 1, skipping the four corners so the card borders the road on a side, not
		/// a diagonal. Example: width 2 and depth 1 at road (5,5) try columns 3 to 6 and rows 4 to
		/// 6; (3,5) covers columns 3 and 4 beside the road. Tiles are indexed [y][x].
		/// </summary>
		private Vector2 GetPlaceableRoadVicinity(DeckViewModel deck, Int32 x, Int32 y, CardViewModel card)
		{
			Vector2 location = new Vector2(-1, -1);

			if (deck == null)
			{
				return location;
			}

			ERoadType roadType = (ERoadType)deck.Tiles[y][x].RoadType;
			if (roadType != ERoadType.Type_Road &&
				roadType != ERoadType.Type_Rail &&
				roadType != ERoadType.Vertical_Road)
			{
				return location;
			}

			// スペースを節約したいので、真ん中の道路の座標でチェック
			Int32 left = x - card.Town.Width;
			Int32 right = x + 1;
			Int32 top = y - card.Town.Depth;
			Int32 bottom = y + 1;

			for (Int32 j = top; j <= bottom; ++j)
			{
				for (Int32 i = left; i <= right; ++i)
				{
					if (j < 0 || i < 0 || j >= 12 || i >= 15)
					{
						continue; // マップ範囲外
					}
					if ((j == top && i == left) ||
					    (j == top && i == right) ||
					    (j == bottom && i == left) ||
					    (j == bottom && i == right))
					{
						continue; // 角は除く
					}
					if (CanPlaceCard(deck, i, j, card.Town.Width, card.Town.Depth, true) == true)
					{
						location.x = i;
						location.y = j;
						return location;
					}
				}
			}

			return location;
		}

		/// <summary>
		/// The rectangle spans x to x + width - 1 and y to y + height - 1 inclusive and must end
		/// inside the 15 by 12 map. It is rejected if it intersects any card: new (2,3) at 2 by 2
		/// reaches (3,4) and meets a 1 by 1 card at (3,4). With checkRoad it is also rejected if
		/// any covered tile is road, rail or vertical road.
		/// </summary>
		public bool CanPlaceCard(DeckViewModel deck, Int32 x, Int32 y, Int32 width, Int32 height, bool checkRoad = false)
		{
			if (deck == null)
			{
				return false;
			}

			Int32 x2 = x + width - 1;
			Int32 y2 = y + height - 1;
			
			if (x2 >= 15 ||
				y2 >= 12)
			{
				return false;
			}
			
			for (int i = 0; i < deck.Cards.Count; ++i)
			{
				CardViewModel deckCard = GetCard (deck.Cards [i].id);
				Int32 xx1 = deck.Cards [i].x;
				Int32 yy1 = deck.Cards [i].y;
				Int32 xx2 = xx1 + deckCard.Town.Width - 1;
				Int32 yy2 = yy1 + deckCard.Town.Depth - 1;

				// 配置かぶりチェック
				if (x <= xx2 && x2 >= xx1 && y <= yy2 && y2 >= yy1)
				{
					return false;
				}
			}

			if (checkRoad)
			{
				// 道があるとき
				for (Int32 i = y; i <= y2; ++i)
				{
					for (Int32 j = x; j <= x2; ++j)
					{
						ERoadType roadType = (ERoadType)deck.Tiles [i] [j].RoadType;
						if (roadType == ERoadType.Type_Road ||
						    roadType == ERoadType.Type_Rail ||
						    roadType == ERoadType.Vertical_Road)
						{
							return false;
						}
					}
				}
			}

			return true;
		}


		public bool CanAddCardToDeck(DeckViewModel deck, UInt64 cardUniqueId)
		{
			// Only two cases are refused: a null deck, and a magic card for the town deck.
			if (deck == null)
			{
				return false;
			}

			CardViewModel card = GetCard (cardUniqueId);
			
			int maxCost = PlayerInfo.MaxDeckCost;

			bool isMagicCard = card.Type.IsMagicType();
			
			if (isMagicCard && deck == GetTownDeck())
			{
				return false;
			}
			
			return true;
		}

		#endregion

		#region Banner List
		public List<BannerViewModel> Banners { get; private set; }

		/// <summary>
		/// Builds a new list each call, so an earlier Banners reference keeps the old entries.
		/// </summary>
		public void UpdateBanners()
		{
			var serverBanners = ServerModel.banners;
			int serverBannersNum = Utils.SafeLength (serverBanners);
			
			Banners = new List<BannerViewModel> (serverBannersNum);
			
			for (int i = 0; i < serverBannersNum; ++i)
			{
				BannerModel serverBanner = serverBanners [i]; 
				BannerViewModel banner = new BannerViewModel (serverBanner);
				Banners.Add (banner);
			}
		}
		#endregion

		#region Player Status
		public List<Int32> AvailablePlayerTitles { get; private set; }
		public List<Int32> AvailableTownBgList { get; private set; }

		/// <summary>
		/// A missing flag block is treated as empty; flag ids are converted to plain ids through
		/// FlagTypeUtils for each category.
		/// </summary>
		public void UpdatePlayerFlagList()
		{
			var modelFlags = ServerModel.having_flags;
			if (modelFlags == null) 
			{
				modelFlags = new PlayerFlagsModel ();
			}

			AvailablePlayerTitles = ToList (FlagType.PlayerTitle, modelFlags.player_title);
			AvailableTownBgList = ToList (FlagType.TownBg, modelFlags.town_bg);
		}

		/// <summary>
		/// A null array yields the shared list from GetEmptyList rather than a new one.
		/// </summary>
		private List<Int32> ToList(FlagType flagType, Int32[] list)
		{
			if (list != null)
			{
				return list.Select (it => FlagTypeUtils.FlagIdToId(flagType, it)).ToList ();
			} 
			else 
			{
				return GetEmptyList ();
			}
		}

		private List<Int32> EmptyList;

		/// <summary>
		/// Returns the same instance each time, cleared on every call, so both flag lists can point
		/// at one object when the server sends neither.
		/// </summary>
		private List<Int32> GetEmptyList()
		{
			if(EmptyList == null)
			{
				EmptyList = new List<int>();
			}
			EmptyList.Clear();
			return EmptyList;
		}

		public Int32 GetAvailableTownBGCount()
		{
			return AvailableTownBgList.Count;
		}

		/// <summary>
		/// True when mapId appears among the converted town background ids.
		/// </summary>
		public Boolean IsObtainedTownBG(Int32 mapId)
		{
			var targetIndex = AvailableTownBgList.FindIndex(it => it == mapId);
			var ret = targetIndex >= 0;
			return ret;
		}

		public List<PlayerListItemViewModel> FriendList { get; private set; }

		public List<PlayerListItemViewModel> FriendRequestingList { get; private set; }

		public List<PlayerListItemViewModel> FriendRequestedList { get; private set; }

		public List<PlayerListItemViewModel> MuteList { get; private set; }

		public List<PlayerListItemViewModel> SearchList { get; private set; }
		#endregion

		#region Friends
		/// <summary>
		/// FriendList must have been built by UpdateFriendList, as RequestedPlayerCount and
		/// MuteCount need their own lists.
		/// </summary>
		public Int32 FriendCount
		{
			get { return FriendList.Count; }
		}

		public Int32 NewFriendCount { get; private set; }

		public Int32 RequestedPlayerCount
		{
			get { return FriendRequestedList.Count; }
		}

		public Int32 MuteCount
		{
			get { return MuteList.Count; }
		}

		/// <summary>
		/// Badge count is new friends plus incoming requests.
		/// </summary>
		public Int32 HomeFriendBadgeCount
		{
			get { return NewFriendCount + RequestedPlayerCount; }
		}

		/// <summary>
		/// Compares against the player's MaxFriends; at equality no new friend can be added.
		/// </summary>
		public Boolean CanApplyNewFriend
		{
			get 
			{ 
				int maxFriends = MachikoroClient.ViewModel.PlayerInfo.MaxFriends;
				return FriendCount < maxFriends; 
			}
		}

		

		/// <summary>
		/// Rebuilds the friend list, then drops confirmed ids that are no longer friends. The index
		/// only advances when an id is kept, because RemoveAt shifts the rest down: ids [5, 7, 9]
		/// with only 7 a friend end as [7]. The pruning is not saved here.
		/// </summary>
		public void UpdateFriendList()
		{
			FriendList = ServerModel.friends_friends.
				Select(a => new PlayerListItemViewModel(a)).
					ToList();

			for (int i = 0; i < LocalSaveModel.ConfirmedFriendIds.Count;)
			{
				var confirmedId = LocalSaveModel.ConfirmedFriendIds [i];
				// All returns true when no friend has this id, so true means the confirmed id is
				// stale.
				var targetPlayer = FriendList.All(a => (a.Id != confirmedId));
				if (targetPlayer)
				{
					LocalSaveModel.ConfirmedFriendIds.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
			UpdateNewFriendCount ();
		}

		public void UpdateFriendRequestingList()
		{
			FriendRequestingList = ServerModel.friends_requesting.
				Select(a => new PlayerListItemViewModel(a)).
					ToList();
		}

		public void UpdateFriendRequestedList()
		{
			FriendRequestedList = ServerModel.friends_requested.
				Select(a => new PlayerListItemViewModel(a)).
					ToList();
		}

		public void UpdateMuteList()
		{
			// Muted players are built with the second constructor argument set to true.
			MuteList = ServerModel.friends_mute.
				Select(a => new PlayerListItemViewModel(a, true)).
					ToList();
		}

		public void UpdateSearchList()
		{
			SearchList = ServerModel.friends_search.
				Select(a => new PlayerListItemViewModel(a)).
					ToList();
		}

		/// <summary>
		/// Counts friends flagged New by their view models.
		/// </summary>
		private void UpdateNewFriendCount()
		{
			NewFriendCount = FriendList.Count(a => a.New);
		}

		/// <summary>
		/// Refreshes the mute flag in every loaded list except the mute list itself; lists not yet
		/// built are skipped.
		/// </summary>
		public void UpdateMuteState()
		{
			if (FriendList != null)
			{
				for (int i = 0; i < FriendList.Count; i++)
				{
					FriendList [i].UpdateMuteState ();
				}
			}

			if (FriendRequestingList != null)
			{
				for (int i = 0; i < FriendRequestingList.Count; ++i)
				{
					FriendRequestingList [i].UpdateMuteState ();
				}
			}

			if (FriendRequestedList != null)
			{
				for (int i = 0; i < FriendRequestedList.Count; ++i)
				{
					FriendRequestedList [i].UpdateMuteState ();
				}
			}

			if (SearchList != null)
			{
				for (int i = 0; i < SearchList.Count; ++i)
				{
					SearchList [i].UpdateMuteState ();
				}
			}
		}

		/// <summary>
		/// Refreshes friend state in the mute and search lists only.
		/// </summary>
		public void UpdateFriendState()
		{
			if (MuteList != null)
			{
				for (int i = 0; i < MuteList.Count; ++i)
				{
					MuteList [i].UpdateFriendState ();
				}
			}

			if (SearchList != null)
			{
				for (int i = 0; i < SearchList.Count; ++i)
				{
					SearchList [i].UpdateFriendState ();
				}
			}
		}

		/// <summary>
		/// Refreshes cheer state in the friend, mute and search lists; the request lists are not
		/// touched.
		/// </summary>
		public void UpdateCheerState()
		{
			if (FriendList != null)
			{
				for (int i = 0; i < FriendList.Count; ++i)
				{
					FriendList [i].UpdateCheerState ();
				}
			}

			if (MuteList != null)
			{
				for (int i = 0; i < MuteList.Count; ++i)
				{
					MuteList [i].UpdateCheerState ();
				}
			}

			if (SearchList != null)
			{
				for (int i = 0; i < SearchList.Count; ++i)
				{
					SearchList [i].UpdateCheerState ();
				}
			}
		}

		/// <summary>
		/// Returns false for an id already confirmed; otherwise stores and saves it, then recounts
		/// New friends.
		/// </summary>
		public Boolean MarkConfirmedFriend(UInt64 playerId)
		{
			if (LocalSaveModel.ConfirmedFriendIds.Contains (playerId)) 
			{
				return false;
			}

			LocalSaveModel.ConfirmedFriendIds.Add(playerId);
			MachikoroClient.Instance.SaveSaveModel();

			NewFriendCount = FriendList.Count(a => a.New);

			return true;
		}

		public Boolean IsFriendPlayer(UInt64 playerId)
		{
			if (FriendList != null)
			{
				return FriendList.Any(a => a.Id == playerId);
			}
			return false;
		}

		public Boolean IsMutedPlayer(UInt64 playerId)
		{
			if (MuteList != null)
			{
				return MuteList.Any(a => a.Id == playerId);
			}
			return false;
		}
			
		/// <summary>
		/// A new list on each call; null before UpdateFriendList.
		/// </summary>
		public List<UInt64> FriendIds 
		{
			get 
			{
				if (FriendList == null) 
				{
					return null;
				}
				return FriendList.Select (a => a.Id).ToList ();
			}
		}

		/// <summary>
		/// Starts from 0, so an empty list or only negative points gives 0.
		/// </summary>
		public Int32 GetMaxFriendPoint()
		{
			if (FriendList != null)
			{
				Int32 rankingPoint = 0;
				for (int i = 0; i < FriendList.Count; i++)
				{
					if (rankingPoint < FriendList [i].FriendPoint)
					{
						rankingPoint = FriendList [i].FriendPoint;
					}
				}
				return rankingPoint;
			}
			return 0;
		}

		/// <summary>
		/// Sum of friend points over the loaded friend list; 0 before the list exists.
		/// </summary>
		public Int32 GetTotalFriendPoint()
		{
			if (FriendList != null)
			{
				Int32 friendPoint = 0;
				for (int i = 0; i < FriendList.Count; i++)
				{
					friendPoint += FriendList [i].FriendPoint;
				}
				return friendPoint;
			}
			return 0;
		}
		#endregion

		#region Gacha List

		public Int32 LastGachaId { get; private set; }
		public GachaType LastGachaType { get; private set; }
		public GachaReulstCardViewModel[] LastGachaCards { get; private set; }

		public List<GachaProductViewModel> GachaProducts { get; private set; }

		/// <summary>
		/// Linear search by gacha id; null when none is set up.
		/// </summary>
		public GachaProductViewModel GetGachaProduct(Int32 gachaId)
		{
			if (GachaProducts == null)
			{
				return null;
			}

			for (int i = 0; i < GachaProducts.Count; i++)
			{
				if (GachaProducts [i].GachaId == gachaId)
				{
					return GachaProducts [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the list on first use and otherwise clears it, so references to GachaProducts
		/// stay valid across setups.
		/// </summary>
		public void ClearGacha()
		{
			if (GachaProducts == null) 
			{
				GachaProducts = new List<GachaProductViewModel> ();
			}
			GachaProducts.Clear ();
		}

		public void SetupGachaViewModel()
		{
			// Replaces the product list with the server's current gacha list.
			ClearGacha ();
			
			GachaProductModel[] gachaList = ServerModel.gacha_list;
			SetupGachaProductViewModelList(gachaList);
		}

		#region Tutorial (新規ガチャ時のみデッキ絡め用)
		// 新規ガチャ時利用OK ステップ　→ 更にトリガーを絡める
		public void SetupTutorialGachaViewModel(Int32 tutorialGachaId)
		{
			// Replaces the product list with a single product from local data, used instead of the
			// server list.
			ClearGacha ();
			
			GachaDatabase gachaDB = ResourceManager.GachaDatabase;
			GachaProductViewModel gachaProductViewModel = gachaDB.GetTutorialGachaProduct (tutorialGachaId);
			GachaProducts.Add (gachaProductViewModel);
		}
		#endregion

		private void SetupGachaProductViewModelList(GachaProductModel[] models)
		{
			// Clears again so this method always replaces the whole list.
			ClearGacha ();
			var gachaProducts = GachaProducts;

			// サーバーから来たガチャリストの情報をフロント用のViewModelに変換して
			// GachaProductsに格納していく
			if (models != null)
			{
				for (int i = 0; i < models.Length; i++)
				{
					GachaProductModel gpm = models [i];
					// Skips null entries and products whose price type string equals the name of
					// ItemType.None.
					if (gpm == null || gpm.price.type == ItemType.None.ToString())
					{
						continue;
					}

					GachaProductViewModel gpvm = new GachaProductViewModel ();
					gpvm.Setup (models [i]);
					gachaProducts.Add (gpvm);
				}
			}
		}

		/// <summary>
		/// Records which gacha was drawn; an unknown id stores GachaType.None, and the previous
		/// result cards are dropped until UpdateGachaResult runs.
		/// </summary>
		public void SetLastGachaInfo(Int32 gachaId)
		{
			GachaProductViewModel gachaProduct = GetGachaProduct (gachaId);
			GachaType gachaType = gachaProduct != null ? gachaProduct.GachaType : GachaType.None; 
			LastGachaId = gachaId;
			LastGachaType = gachaType;
			LastGachaCards = null;
		}

		/// <summary>
		/// Marks a card new when the card book does not show it as won and the same card id has not
		/// appeared earlier in this result. Example: [A, A, B] with A not yet won gives A new, the
		/// second A not new, and B by its own book status.
		/// </summary>
		public void UpdateGachaResult()
		{
			GachaResultModel serverResultModel = ServerModel.gacha_result;

			int gachaedCardNum = Utils.SafeLength (serverResultModel.cards);
			List<GachaReulstCardViewModel> returnCards = new List<GachaReulstCardViewModel> (gachaedCardNum);
			for (int i = 0; i < gachaedCardNum; ++i)
			{
				CardModel gachaedCardModel = serverResultModel.cards[i]; 
				bool isFirstTimeObtained = false;

				// サーバにアクセスして発火したRequestResult内で
				// cardBookはupdateされているので有効判定できます。
				isFirstTimeObtained = !HasObtainedCard( gachaedCardModel.card_id );

				// クライアント側で判定しないとfalseになってしまうのでガチャ結果専用に再帰して確認。
				if( isFirstTimeObtained == true )
				{
					for ( int j = 0; j < i; ++j )
					{
						if( gachaedCardModel.card_id == serverResultModel.cards[j].card_id )
						{
							isFirstTimeObtained = false;
							break;
						}
					}
				}

                returnCards.Add(new GachaReulstCardViewModel()
				{
					UniqueId = gachaedCardModel.id,
					CardId = gachaedCardModel.card_id,
					IsNew = isFirstTimeObtained
				});
			}
			LastGachaCards = returnCards.ToArray ();
		}
		#endregion

		#region Misc Item
		/// <summary>
		/// Ensures one bucket per MiscItemType, then refills every bucket from the server items;
		/// each item's type value is used as the bucket index, so it must be below the enum's
		/// length.
		/// </summary>
		public void UpdateMiscItemList()
		{
			SetupMiscItemMap ();

			for (int i = 0; i < MiscItemMap.Length; ++i)
			{
				MiscItemMap [i] = new List<MiscItemViewModel> ();
			}

			MiscItemModel[] itemList = ServerModel.player_items;
			int modelNum = Utils.SafeLength (itemList);
			for (int i = 0; i < modelNum; ++i)
			{
				MiscItemModel item = itemList [i];
				MiscItemViewModel vm = new MiscItemViewModel (item);
				MiscItemMap [(Int32)vm.MiscItemType].Add (vm);
			}
		}

		/// <summary>
		/// Returns the count of the first item with this id in any bucket, or 0.
		/// </summary>
		public int GetItemNum(int itemId)
		{
			if (MiscItemMap == null)
			{
				return 0;
			}

			for (int i = 0; i < MiscItemMap.Length; ++i)
			{
				if (MiscItemMap[i] == null)
				{
					continue;
				}

				for (int j = 0; j < MiscItemMap [i].Count; ++j)
				{
					if (MiscItemMap [i][j].MiscItemId == itemId)
					{
						return MiscItemMap [i] [j].Num;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Needs UpdateMiscItemList to have run, since the array is null before that.
		/// </summary>
		public List<MiscItemViewModel> GetMiscItem (MiscItemType type)
		{
			return MiscItemMap[(Int32)type];
		}


		private List<MiscItemViewModel>[] MiscItemMap;

		private void SetupMiscItemMap()
		{
			if (MiscItemMap == null)
			{
				Int32 size = Utils.EnumLength<MiscItemType> ();
				MiscItemMap = new List<MiscItemViewModel>[size];
				for (Int32 i = 0; i < size; ++i)
				{
					MiscItemMap [i] = new List<MiscItemViewModel> ();
				}
			}
		}
		#endregion

		#region LoginBonus List
		/// <summary>
		/// Ids whose bonus has not yet been played to the user; GetFirstPlayableLoginBonusId reads
		/// it in display order.
		/// </summary>
		private HashSet<Int32> LoginBonusIdPlayList = new HashSet<Int32>();
		private List<LoginBonusViewModel> LoginBonusViewModels = new List<LoginBonusViewModel>();
		// 4.0nで定義された並び順
		private LoginBonusType[] LoginBonusTypeOrder = new LoginBonusType[]{ LoginBonusType.Normal, LoginBonusType.Event, LoginBonusType.Passport };

		public Int32 LoginBonusCount
		{
			// Count of the ordered bonus list that SetupLoginBonusViewModel builds.
			get { return Utils.SafeCount (LoginBonusViewModels); }
		}

		public LoginBonusViewModel GetLoginBonusViewModel(Int32 index)
		{
			if (!Utils.IsValidIndex (LoginBonusViewModels, index))
			{
				return null;
			}
			return LoginBonusViewModels [index];
		}

		public LoginBonusViewModel GetLoginBonusViewModelById(Int32 loginBonusId)
		{
			// Null when no bonus has this id.
			var vm = LoginBonusViewModels.Find (it => it.Id == loginBonusId);

			if (vm == null) 
			{
				return null;
			}
			return vm;
		}

		/// <summary>
		/// Walks bonuses in display order and returns the first whose id is still in the play list,
		/// or -1.
		/// </summary>
		public Int32 GetFirstPlayableLoginBonusId()
		{
			for (int i = 0; i < LoginBonusCount; i++)
			{
				LoginBonusViewModel vm = GetLoginBonusViewModel (i);
				if (vm != null && LoginBonusIdPlayList.Contains (vm.Id))
				{
					return vm.Id;
				}
			}
			return -1;
		}

		public void ClearLoginBonusPlayList()
		{
			LoginBonusIdPlayList.Clear ();
		}

		public void AddLoginBonusPlayList(Int32 loginBonusId)
		{
			// A HashSet already ignores duplicates; the check only avoids a second call.
			if (!LoginBonusIdPlayList.Contains (loginBonusId))
			{
				LoginBonusIdPlayList.Add (loginBonusId);
			}
		}

		public void RemoveLoginBonusPlayList(Int32 loginBonusId)
		{
			if (LoginBonusIdPlayList.Contains (loginBonusId))
			{
				LoginBonusIdPlayList.Remove (loginBonusId);
			}
		}

		public void SetupLoginBonusViewModel()
		{
			// 画面側ではLoginBonusListの順番に依存したスクロール量で見せています。
			// なので以降のSortを行う場所では下記の並びを保持する事が前提

			// LoginBonus Type (Daily, Passport)
			// SubType         (Normal, Event)

			var listParent = ServerModel;

			// The local list is cleared before the null check, so a missing server list leaves no
			// bonuses.
			var serverLoginBonusList = listParent.login_bonuses;
			var localLoginBonusList = LoginBonusViewModels;

			localLoginBonusList.Clear ();
			if (serverLoginBonusList == null) 
			{
				return;
			}

			// Groups bonuses by type in LoginBonusTypeOrder, keeping server order inside each
			// type; a bonus whose type matches none of these is left out.
			foreach (var tabType in LoginBonusTypeOrder)
			{
				for (int i = 0; i < serverLoginBonusList.Length; i++)
				{
					var svrLoginBonusModel = serverLoginBonusList [i];
					if (svrLoginBonusModel != null &&
						LoginBonusViewModel.StringToLoginBonusType (svrLoginBonusModel.type) == tabType)
					{
						var newVm = new LoginBonusViewModel ();
						newVm.Setup (svrLoginBonusModel);
						localLoginBonusList.Add (newVm);

						// サーバで取得済みと同じしてから、クライアント側でプレイ済み（通知済み）と判定するしたらAddしていく
						if (svrLoginBonusModel.is_get)
						{
							// Adds to the play list without clearing it, so ids from earlier calls
							// stay until removed or ClearLoginBonusPlayList runs.
							AddLoginBonusPlayList (svrLoginBonusModel.id);
						}
					}
				}
			}
		}
			
		#endregion

		#region Mail List

		public int NewMailCount
		{
			get;
			private set;
		}

		public int MailCount
		{
			get { return MailList.Count; }
		}

		/// <summary>
		/// Admin presents, friend presents and new mails together; each count needs its list built
		/// first.
		/// </summary>
		public int TotalMailCount
		{
			get { return AdminPresentCount + FriendPresentCount + NewMailCount; }
		}

		public List<MailViewModel> MailList;

		/// <summary>
		/// Rebuilds mail view models and counts those flagged New.
		/// </summary>
		public void UpdateMailList()
		{
			MailList = ServerModel.mail_list.
				Select(a => new MailViewModel(a)).
					ToList();

			NewMailCount = MailList.Count(a => a.New);
		}

		/// <summary>
		/// Empty string for an id not in the list.
		/// </summary>
		public string GetMailBody(UInt64 id)
		{
			var item = MailList.FirstOrDefault (a => a.Id == id);
			return item != null ? item.Body : string.Empty;
		}
		#endregion

		#region Mission

		/// <summary>
		/// Open missions; missions already received go to CompletedMissions.
		/// </summary>
		public List<MissionViewModel> Missions { get; private set; }
		public List<MissionViewModel> CompletedMissions { get; private set; }
		public List<int> UpdatedMissions { get; private set; }
		public List<int> ClearedMissions { get; private set; }
		public List<int> LockedMissions { get; private set; }

		public int[] ClearedMissionCount { get; private set; }

		/// <summary>
		/// Rebuilds all mission lists from the server status and master data. While missions are
		/// locked the lists stay empty. Each status is matched against main, then daily, then
		/// limited master maps. A match gets progress, a completed flag (clear_at present), and
		/// start and end times converted to Unix time or 0, then becomes a view model in Missions
		/// or CompletedMissions. UpdateMissions then sorts open missions into the marker lists.
		/// </summary>
		public void SetupMissions(MissionClearCount mission_cleared_count = null)
		{
			// ミッションリストを新規で作成
			if(Missions == null)
			{
				Missions = new List<MissionViewModel>();
			}
			Missions.Clear();
			if(CompletedMissions == null)
			{
				CompletedMissions = new List<MissionViewModel>();
			}
			CompletedMissions.Clear();
			if(UpdatedMissions == null)
			{
				UpdatedMissions = new List<int>();
			}
			UpdatedMissions.Clear();
			if (ClearedMissions == null) 
			{
				ClearedMissions = new List<int> ();
			}
			ClearedMissions.Clear ();
			if (LockedMissions == null) 
			{
				LockedMissions = new List<int> ();
			}
			LockedMissions.Clear ();

			if (!EngineSingleton<TutorialManager>.Instance.IsMissionUnlocked)
			{
				return;
			}

			if (ClearedMissionCount == null) 
			{
				// Created once; the initializer compiles only because MissionGroup.Num is 4.
				ClearedMissionCount = new int[(int)MissionGroup.Num] {0, 0, 0, 0};
			}
			// Without an argument the previous counts are kept.
			if (mission_cleared_count != null)
			{
				ClearedMissionCount [(int)MissionGroup.Main] = mission_cleared_count.MAIN;
				ClearedMissionCount [(int)MissionGroup.Daily] = mission_cleared_count.DAILY;
				ClearedMissionCount [(int)MissionGroup.LimitedTime] = mission_cleared_count.LIMITED_TIME;
				ClearedMissionCount [(int)MissionGroup.Total] = mission_cleared_count.TOTAL;
			}

			// マスターページのミッションリストを取得
			var database = ResourceManager.MissionDatabase;
			// サーバ側ミッションリストを取得
			var model = MachikoroClient.ViewModel.ServerModel;
			// ミッションデータリストを作成
			var missions = new List<MissionData>();
			for (var i = 0; i < model.mission_list.Length; ++i)
			{
				var status = model.mission_list[i];
				MissionData data;

				// メインミッションがあったら
				if (database.MainMissionMap.TryGetValue(status.mission_id, out data))
				{
					// group is written onto the object stored in the master map, so the master
					// entry itself carries the group and the progress fields set below.
					data.group = MissionGroup.Main;
				}
				// デイリーミッションがあったら
				else if (database.DailyMissionMap.TryGetValue(status.mission_id, out data))
				{
					data.group = MissionGroup.Daily;
				}
				// 期間限定ミッションがあったら
				else if (database.LimitedMissionMap.TryGetValue(status.mission_id, out data))
				{
					data.group = MissionGroup.LimitedTime;
				}
				// A failed TryGetValue leaves data null, so statuses unknown to all three maps are
				// skipped.
				if (data != null)
				{
					data.progress    = status.progress;
					// 達成済みフラグがサーバーではclear_atに返ってくるので、
					// UIで使いやすいようにmissionDataの達成済みフラグを立てておく
					data.iscompleted = !String.IsNullOrEmpty(status.clear_at);

					if (String.IsNullOrEmpty(status.start_at)) { data.start_at = 0; }
					else { data.start_at = MachikoroClient.IsoTimeToUnixTime(status.start_at); }
					if (String.IsNullOrEmpty(status.end_at)) { data.end_at = 0; }
					else { data.end_at = MachikoroClient.IsoTimeToUnixTime(status.end_at); }
					missions.Add(data);
				}
			}
			if (model.mission_results == null)
			{
				model.mission_results = new List<MissionResult> ();
			}
			for (var i = 0; i < missions.Count; ++i)
			{
				var data = missions[i];
				
				var viewModel = new MissionViewModel();
				viewModel.Setup(data);

				if (viewModel.IsCompleted)
				{
					CompletedMissions.Add(viewModel);
				}
				else
				{
					Missions.Add(viewModel);
				}
			}

			this.UpdateMissions();
		}


		/// <summary>
		/// 新しいミッションの数を取得
		/// </summary>
		public int GetNewMissionCount()
		{
			// Counts only open missions flagged New.
			int count = 0;
			for (int i = 0; i < Missions.Count; i++)
			{
				if (Missions[i].IsNew)
				{
					count++;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Updates every open mission against server time and files it under the first state that
		/// applies: cleared, then updated, then locked. Ids are added once and never removed here;
		/// only RemoveMissionViewModel takes them out. The kludgy save model is written on every
		/// call.
		/// </summary>
		public void UpdateMissions()
		{
			long time = MachikoroClient.ServerUnixTime;
			for (int i = 0; i < Missions.Count; i++)
			{
				MissionViewModel viewModel = Missions[i];
				viewModel.Update(time);
				if( viewModel.IsCleared )
				{
					if( ClearedMissions.IndexOf( viewModel.Id ) < 0 )
					{
						ClearedMissions.Add( viewModel.Id );
					}
					continue;
				} 
				if( viewModel.IsUpdated )
				{
					if( UpdatedMissions.IndexOf( viewModel.Id ) < 0 )
					{
						UpdatedMissions.Add( viewModel.Id );
					}
					continue;
				}
				if( viewModel.IsLocked )
				{
					if( LockedMissions.IndexOf( viewModel.Id ) < 0 )
					{
						LockedMissions.Add( viewModel.Id );
					}
					continue;
				}
			}
			MachikoroClient.Instance.SaveKludgySaveModel ();
		}

		/// <summary>
		/// ミッションを既読扱いにする
		/// </summary>
		public bool SetMissionRead(Int32 missionId)
		{
			// False when the mission is not open or already read; true only when the flag changed.
			MissionViewModel vm = this.GetMissionViewModel( missionId );
			if ( vm == null)
			{
				return false;
			}
			
			if ( !vm.IsNew )
			{
				return false;
			}
			vm._new = false;
			return true;
		}


		/// <summary>
		/// ミッションのパラメータを更新
		/// </summary>
		public int UpdateMissionViewModel( MissionType missionType, int idx = -1, int count = 1 )
		{
			// Adds count to _tmp of every active, uncleared mission of the type and returns how
			// many changed. With idx at 0 or above only missions whose _idx matches are changed:
			// two active TeamJoinCount missions both gain 1 and the result is 2.
			int ret = 0;
			for (int i = 0; i < this.Missions.Count; i++)
			{
				MissionViewModel vm = this.Missions[i];
				if( !vm.IsActive || vm.IsCleared ) 
				{
					continue;
				}
				if( vm.MissionType == missionType )
				{
					if( idx >= 0 )
					{
						if( vm._idx == idx )
						{
							vm._tmp = vm._tmp + count;
							ret++;
						}
					}
					else
					{
						vm._tmp = vm._tmp + count;
						ret++;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// ミッションを削除する
		/// </summary>
		public void RemoveMissionViewModel(int missionId)
		{
			// Removes the first open mission with this id and takes it out of the cleared, updated
			// and locked marker lists.
			for (int i = 0; i < this.Missions.Count; i++)
			{
				if (this.Missions[i].Id == missionId)
				{
					this.Missions.RemoveAt(i);
					break;
				}
			}
			// ミッションの受け取り表示から外す
			if (ClearedMissions.IndexOf( missionId ) >= 0 )
			{
				ClearedMissions.Remove( missionId );
			}
			// ミッションの完了表示から外す
			if (UpdatedMissions.IndexOf( missionId ) >= 0 )
			{
				UpdatedMissions.Remove( missionId );
			}
			// ミッションのロック表示から外す
			if( LockedMissions.IndexOf( missionId ) >= 0 )
			{
				LockedMissions.Remove( missionId );
			}
		}

		/// <summary>
		/// ミッションを取得する
		/// </summary>
		public MissionViewModel GetMissionViewModel (int missionId)
		{
			// Searches open missions only; received missions are found by
			// GetCompletedMissionViewModel.
			MissionViewModel vm = null;
			for (int i = 0; i < this.Missions.Count; i++)
			{
				MissionViewModel cvm = this.Missions[i];
				if (cvm.Id == missionId)
				{
					vm = cvm;
					break;
				}
			}
			return vm;
		}
		/// <summary>
		/// ミッションを取得する
		/// </summary>
		public MissionViewModel GetMissionViewModel (MissionType missionType, bool all = false)
		{
			// Returns the first mission of the type; without all, inactive or cleared missions are
			// skipped.
			MissionViewModel vm = null;
			for (int i = 0; i < this.Missions.Count; i++)
			{
				MissionViewModel svm = this.Missions[i];
				if (!all && (!svm.IsActive || svm.IsCleared)) 
				{
					continue;	// 検索対象外の場合は除外
				}
				if ( svm.MissionType == missionType )
				{
					vm = svm;
					break;
				}
			}
			return vm;
		}
		
		/// <summary>
		/// 受け取り済みのミッションを取得する
		/// </summary>
		public MissionViewModel GetCompletedMissionViewModel (int missionId)
		{
			MissionViewModel vm = null;
			for (int i = 0; i < this.CompletedMissions.Count; i++)
			{
				MissionViewModel cvm = this.CompletedMissions[i];
				if (cvm.Id == missionId)
				{
					vm = cvm;
					break;
				}
			}
			return vm;
		}

		public String GetMissionProgressString(MissionViewModel mission)
		{
			// Joins seven fields with commas in a fixed order: rate, _num, _btm, _idx, _tmp, _dbg,
			// _new; the bool prints as True or False.
			String response =   mission.ProgressRate.ToString() +
								"," + mission._num.ToString() +
								"," + mission._btm.ToString() +
								"," + mission._idx.ToString() +
								"," + mission._tmp.ToString() +
								"," + mission._dbg.ToString() +
								"," + mission._new.ToString();
			return response;
		}

		/// <summary>
		/// Builds a JSON object by string joining, one "id":"progress string" pair per id, for
		/// example {"12":"50,...,False"}; nothing is escaped, so the values are limited to what
		/// GetMissionProgressString produces.
		/// </summary>
		public String GetMissionsProgressBulkJson(List<int> missions)
		{
			String bulkJson = "{";
			for (int i = 0; i < missions.Count; ++i)
			{
				MissionViewModel vm = GetMissionViewModel(missions [i]);
				if (i > 0)
				{
					bulkJson += ",";
				}
				bulkJson += "\"" + vm.Id + "\":\"" + GetMissionProgressString(vm) + "\"";
			}
			bulkJson += "}";

			return bulkJson;
		}

		/// <summary>
		/// ミッションの受け取りがあるかどうかを取得する
		/// </summary>
		public bool IsEnableMission(MissionType type)
		{
			// True when any active, uncleared open mission has this type.
			List<MissionViewModel> missions = MachikoroClient.ViewModel.Missions;
			for (int i = 0; i < missions.Count; i++)
			{
				MissionViewModel vm = this.Missions[i];
				if( !vm.IsActive || vm.IsCleared ) 
				{
					continue;	// 検索対象外の場合は除外
				}
				if ( vm.MissionType == type )
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Player Profiles

		/// <summary>
		/// Created in the constructor and not replaced by this class.
		/// </summary>
		private PlayerInfoViewModel  playerInfo;

		public PlayerInfoViewModel PlayerInfo
		{
			get { return playerInfo; }
		}

		#region Player View
		/// <summary>
		/// Created in the constructor; OnPlayerStatusChanged refreshes it only while it shows the
		/// local player.
		/// </summary>
		private PlayerProfileViewModel PlayerProfileViewModel;

		public PlayerProfileViewModel PlayerProfile
		{
			get { return this.PlayerProfileViewModel; }
		}
		#endregion

		#region Battle View
		private PlayerProfileViewModel[] BattlePlayerProfileViewModels;
		
		public PlayerProfileViewModel[] BattlePlayerProfiles
		{
			get { return BattlePlayerProfileViewModels; }
		}

		/// <summary>
		/// Keeps a null slot for each null profile so that result index i still matches input index
		/// i.
		/// </summary>
		public void SetupBattlePlayerProfile( PlayerDataModel[] profiles )
		{

			List<PlayerProfileViewModel> cachList = new List<PlayerProfileViewModel>();
			for ( int i = 0 ; i < Utils.SafeLength ( profiles ); ++i )
			{
				if(profiles[i] != null)
				{
					PlayerProfileViewModel pvm = new PlayerProfileViewModel ();
					pvm.Setup( profiles[i] );
					cachList.Add( pvm );
				}
				else
				{
					cachList.Add( null );
				}
			}

			BattlePlayerProfileViewModels = cachList.ToArray ();
		}
		
		#endregion

		#region HelpCard View
		private PlayerProfileViewModel[] HelpCardPlayerProfileViewModels;
		
		public PlayerProfileViewModel[] HelpCardPlayerProfiles
		{
			get { return HelpCardPlayerProfileViewModels; }
		}
		
		/// <summary>
		/// Same position-preserving conversion as SetupBattlePlayerProfile, for helper-card
		/// profiles.
		/// </summary>
		public void SetupHelpCardPlayerProfile( PlayerDataModel[] profiles )
		{
			
			List<PlayerProfileViewModel> cachList = new List<PlayerProfileViewModel>();
			for ( int i = 0 ; i < Utils.SafeLength ( profiles ); ++i )
			{
				if(profiles[i] != null)
				{
					PlayerProfileViewModel pvm = new PlayerProfileViewModel ();
					pvm.Setup( profiles[i] );
					cachList.Add( pvm );
				}
				else
				{
					cachList.Add( null );
				}
			}
			
			HelpCardPlayerProfileViewModels = cachList.ToArray ();
		}
		#endregion

		#endregion

		#region Present List
		public Int32 AdminPresentCount { get { return AdminPresentList.Count; } }
		public Int32 FriendPresentCount { get { return FriendPresentList.Count; } }

		public List<PresentViewModel> FriendPresentList = new List<PresentViewModel>();
		public List<PresentViewModel> AdminPresentList = new List<PresentViewModel> ();

		/// <summary>
		/// Splits presents by sender: avatar_id 0 goes to the admin list, any other to the friend
		/// list; both lists are reused, not replaced.
		/// </summary>
		public void UpdatePresentList()
		{
			FriendPresentList.Clear();
			AdminPresentList.Clear ();
			for (int i = 0; i < ServerModel.present_list.Length; ++i)
			{
				PresentModel pm = ServerModel.present_list [i];
				if (pm.avatar_id == 0) 
				{
					AdminPresentList.Add (new PresentViewModel (pm));
				}
				else 
				{
					FriendPresentList.Add (new PresentViewModel (pm));
				}
			}
		}
		#endregion

		#region Game Progress
		public GameProgress GameProgress
		{
			get { return ServerModel.tutorial_status; }
		}

		/// <summary>
		/// Help flags are spread over three int fields: flags up to 32 use HelpFlags, up to 64 use
		/// HelpFlags2 with 32 subtracted, and higher flags use HelpFlags3 with 64 subtracted.
		/// Example: flag 40 tests bit 8 of HelpFlags2 and flag 70 tests bit 6 of HelpFlags3.
		/// </summary>
		public bool GetHelpFlag(HelpFlags flag)
		{
			int bit = (int)flag;
			if (bit <= 32)
			{
				return (LocalSaveModel.HelpFlags & (1 << bit)) != 0;
			}
			if (bit <= 64)
			{
				bit -= 32;
				return (LocalSaveModel.HelpFlags2 & (1 << bit)) != 0;
			}
			bit -= 64;
			return (LocalSaveModel.HelpFlags3 & (1 << bit)) != 0;
		}

		public void SetHelpFlag(HelpFlags flag)
		{
			// Uses the same field split as GetHelpFlag; the change is not saved here.
			int bit = (int)flag;
			if (bit <= 32)
			{
				LocalSaveModel.HelpFlags |= 1 << bit;
			}
			else if (bit <= 64)
			{
				bit -= 32;
				LocalSaveModel.HelpFlags2 |= 1 << bit;
			}
			else
			{
				bit -= 64;
				LocalSaveModel.HelpFlags3 |= 1 << bit;
			}
		}

		/// <summary>
		/// Clears all three help flag fields in memory only.
		/// </summary>
		public void ClearHelpFlags()
		{
			LocalSaveModel.HelpFlags = 0;
			LocalSaveModel.HelpFlags2 = 0;
			LocalSaveModel.HelpFlags3 = 0;
		}
		#endregion

		#region Quest
		public void ClearNextQuestId()
		{
			// Clearing writes the save at once, while SetNextQuestId does not.
			LocalSaveModel.NextQuestId = 0;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		public void SetNextQuestId(int questId)
		{
			LocalSaveModel.NextQuestId = questId;
		}

		public void ClearNextQuestGroupId()
		{
			// Clearing saves at once; SetNextQuestGroupId only changes memory.
			LocalSaveModel.NextQuestGroupId = 0;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		public void SetNextQuestGroupId(int questId)
		{
			LocalSaveModel.NextQuestGroupId = questId;
		}

		// カテゴリID - クエストグループID - クエストID の順でステータスを保持する
		private SortedList<int, SortedList<int, SortedList<int, QuestStatusViewModel>>> QuestStatusMap { get; set; }

		/// <summary>
		/// Builds the category, group and quest map from master data with a fresh status for every
		/// quest, replacing any earlier map and its statuses, so UpdateQuestStatusList must run
		/// again afterwards.
		/// </summary>
		public void SetupQuestStatusMap()
		{
			QuestStatusMap = new SortedList<int, SortedList<int, SortedList<int, QuestStatusViewModel>>> ();

			QuestDatabase questDB = ResourceManager.QuestDatabase;
			SortedList<int, QuestData> questMap = questDB.QuestMap;
			var statusMap = QuestStatusMap;

			foreach (QuestData quest in questMap.Values)
			{
				int questId = quest.Id;
				int groupId = quest.QuestGroupId;
				QuestGroupData group = questDB.GetQuestGroup (groupId);
				int categoryId = group.CategoryId;

				SortedList<int, SortedList<int, QuestStatusViewModel>> categoryStatus = null;
				if (!statusMap.TryGetValue (categoryId, out categoryStatus))
				{
					categoryStatus = new SortedList<int, SortedList<int, QuestStatusViewModel>> ();
					statusMap.Add (categoryId, categoryStatus);
				}

				SortedList<int, QuestStatusViewModel> groupStatus = null;
				if (!categoryStatus.TryGetValue (groupId, out groupStatus))
				{
					groupStatus = new SortedList<int, QuestStatusViewModel> ();
					categoryStatus.Add (groupId, groupStatus);
				}

				QuestStatusViewModel status = new QuestStatusViewModel ();
				groupStatus.Add (questId, status);
			}
		}

		public IList<int> GetQuestGroupIdListInCategory(QuestCategory questCategory)
		{
			// Returns the live key list of the SortedList, in ascending group id order.
			var categoryStatus = GetQuestCategoryStatus (questCategory);
			return categoryStatus.Keys;
		}

		public IList<int> GetQuestIdInGroup(int questGroupId)
		{
			// Quest ids of the group in ascending order, as a live view of the SortedList keys.
			var groupStatus = GetQuestGroupStatus (questGroupId);
			return groupStatus.Keys;
		}

		public SortedList<int, SortedList<int, QuestStatusViewModel>> GetQuestCategoryStatus(QuestCategory questCategory)
		{
			SortedList<int, SortedList<int, QuestStatusViewModel>> categoryStatus = null;
			if (QuestStatusMap != null)
			{
				QuestStatusMap.TryGetValue ((int)questCategory, out categoryStatus);
			}
			return categoryStatus;
		}

		/// <summary>
		/// Finds the group's category through the quest database, then the group inside that
		/// category; null while the map is not built.
		/// </summary>
		public SortedList<int, QuestStatusViewModel> GetQuestGroupStatus(int groupId)
		{
			SortedList<int, QuestStatusViewModel> groupStatus = null;
			if (QuestStatusMap != null)
			{
				QuestGroupData group = ResourceManager.QuestDatabase.GetQuestGroup (groupId);
				var categoryStatus = GetQuestCategoryStatus ((QuestCategory)group.CategoryId);
				categoryStatus.TryGetValue (groupId, out groupStatus);
			}
			return groupStatus;
		}

		public QuestStatusViewModel GetQuestStatus(int questId)
		{
			// GetQuestStatus and TryGetQuestStatus differ only in the database lookup they use,
			// GetQuest or TryGetQuest.
			return GetQuestStatus (questId, true);
		}

		public QuestStatusViewModel TryGetQuestStatus(int questId)
		{
			return GetQuestStatus (questId, false);
		}

		private QuestStatusViewModel GetQuestStatus(int questId, bool printsErrorLog)
		{
			// Null when the map is not built or the quest or its group is unknown.
			QuestStatusViewModel status = null;
			if (QuestStatusMap != null)
			{
				QuestDatabase questDB = ResourceManager.QuestDatabase;
				QuestData quest = null;
				if (printsErrorLog)
				{
					quest = questDB.GetQuest (questId);
				}
				else
				{
					quest = questDB.TryGetQuest (questId);
				}

				if (quest != null)
				{
					int groupId = quest.QuestGroupId;
					QuestGroupData group = questDB.GetQuestGroup (groupId);
					if (group != null)
					{
						var groupStatus = GetQuestGroupStatus (groupId);
						groupStatus.TryGetValue (questId, out status);
					}
				}
			}
			return status;
		}

		public bool IsQuestCleared(int questId)
		{
			// False for a quest without a status.
			QuestStatusViewModel status = GetQuestStatus (questId);
			return status != null && status.IsCleared;
		}

		public bool AreAllGroupQuestsCleared(int questGroupId)
		{
			// An empty group counts as all cleared.
			bool isAllCleared = true;
			var groupStatus = GetQuestGroupStatus (questGroupId);
			foreach (KeyValuePair<int, QuestStatusViewModel> kv in groupStatus)
			{
				QuestStatusViewModel status = kv.Value;
				if (!status.IsCleared)
				{
					isAllCleared = false;
					break;
				}
			}
			return isAllCleared;
		}

		public bool HasNewGroupQuest(int questGroupId)
		{
			bool hasNew = false;
			var groupStatus = GetQuestGroupStatus (questGroupId);
			foreach (KeyValuePair<int, QuestStatusViewModel> kv in groupStatus)
			{
				QuestStatusViewModel status = kv.Value;
				if (status.IsNew)
				{
					hasNew = true;
					break;
				}
			}
			return hasNew;
		}

		/// <summary>
		/// Totals attempts over every quest except the Ranking and Friend categories; quests
		/// without a status add nothing.
		/// </summary>
		public int GetQuestPlayedCount()
		{
			int count = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					if (quests [i].QuestCategory == QuestCategory.Ranking ||
						quests [i].QuestCategory == QuestCategory.Friend)
					{
						continue;
					}
					QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
					if (status != null)
					{
						count += status.TryCount;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Totals clears with the same exclusions as GetQuestPlayedCount.
		/// </summary>
		public int GetQuestClearedCount()
		{
			int count = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					if (quests [i].QuestCategory == QuestCategory.Ranking ||
						quests [i].QuestCategory == QuestCategory.Friend)
					{
						continue;
					}
					QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
					if (status != null)
					{
						count += status.ClearCount;
					}
				}
			}
			return count;
		}

		public int GetQuestPlayedCount(int questId)
		{
			QuestStatusViewModel status = TryGetQuestStatus (questId);
			return status != null ? status.TryCount : 0;
		}

		public int GetQuestClearedCount(int questId)
		{
			QuestStatusViewModel status = TryGetQuestStatus (questId);
			return status != null ? status.ClearCount : 0;
		}

		/// <summary>
		/// Counts quests whose group id equals chapter and whose difficulty matches, cleared or
		/// not.
		/// </summary>
		public int GetChapterCount(int chapter, int difficulty)
		{
			int count = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					if (quests [i].Difficulty == difficulty && quests [i].QuestGroupId == chapter)
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts quests of that chapter and difficulty cleared at least once, not the total number
		/// of clears.
		/// </summary>
		public int GetChapterClearedCount(int chapter, int difficulty)
		{
			int count = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					if (quests [i].Difficulty == difficulty && quests [i].QuestGroupId == chapter)
					{
						QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
						if (status != null && status.ClearCount > 0)
						{
							count++;
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Sums challenge clears over every quest, with no category filter.
		/// </summary>
		public int GetChallengeClearedCount()
		{
			int count = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
					count += status.ChallengeClearedCount;
				}
			}
			return count;
		}

		public int GetChallengeClearedCount(int difficulty)
		{
			int count = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					if (quests [i].Difficulty == difficulty)
					{
						QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
						count += status.ChallengeClearedCount;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Percent of challenge items cleared, truncated toward zero: 3 of 8 gives 37.5 and returns
		/// 37; with no items at all it returns 1.
		/// </summary>
		public int GetChallengeClearedRate()
		{
			int itemCount = 0;
			int clearedCount = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
					itemCount += status.ChallengeItemCount;
					clearedCount += status.ChallengeClearedCount;
				}
			}
			return itemCount > 0 ? (int)((float)clearedCount / itemCount * 100f) : 1;
		}

		/// <summary>
		/// Same calculation as GetChallengeClearedRate, limited to one difficulty.
		/// </summary>
		public int GetChallengeClearedRate(int difficulty)
		{
			int itemCount = 0;
			int clearedCount = 0;
			IList<QuestData> quests = ResourceManager.QuestDatabase.QuestMap.Values;
			if (quests != null)
			{
				for (int i = 0; i < quests.Count; ++i)
				{
					if (quests [i].Difficulty == difficulty)
					{
						QuestStatusViewModel status = TryGetQuestStatus (quests [i].Id);
						itemCount += status.ChallengeItemCount;
						clearedCount += status.ChallengeClearedCount;
					}
				}
			}
			return itemCount > 0 ? (int)((float)clearedCount / itemCount * 100f) : 1;
		}

		/// <summary>
		/// True when any quest in the category is playable; the break ends only the inner loop, but
		/// the result stays true once set.
		/// </summary>
		public bool IsSelectableQuestCategory(QuestCategory questCategory)
		{
			bool isSelectable = false;
			var categoryStatus = GetQuestCategoryStatus (questCategory);
			foreach (KeyValuePair<int, SortedList<int, QuestStatusViewModel>> kv in categoryStatus)
			{
				int groupId = kv.Key;
				var groupStatus = GetQuestGroupStatus (groupId);
				foreach (KeyValuePair<int, QuestStatusViewModel> questKv in groupStatus)
				{
					QuestStatusViewModel status = questKv.Value;
					if (status.IsPlayable)
					{
						isSelectable = true;
						break;
					}
				}
			}
			return isSelectable;
		}

		/// <summary>
		/// A negative difficulty accepts any difficulty; otherwise a playable quest must also match
		/// it.
		/// </summary>
		public bool IsSelectableQuestGroup(int questGroupId, int difficulty = -1)
		{
			bool isSelectable = false;
			QuestDatabase questDB = ResourceManager.QuestDatabase;
			var groupStatus = GetQuestGroupStatus (questGroupId);
			foreach (KeyValuePair<int, QuestStatusViewModel> kv in groupStatus)
			{
				QuestStatusViewModel status = kv.Value;
				if (status.IsPlayable)
				{
					QuestData quest = questDB.GetQuest (status.QuestId);
					if (quest != null && (quest.Difficulty == difficulty || difficulty < 0))
					{
						isSelectable = true;
						break;
					}
				}
			}
			return isSelectable;
		}

		/// <summary>
		/// Tries questId + 1 first. If no such quest exists and the quest is in the Quest category,
		/// it takes the lowest quest id of group id + 1. Example: 105 in group 10 with no 106,
		/// group 11 starting at 201, gives 201. Otherwise -1.
		/// </summary>
		public int GetNextQuestId(int questId)
		{
			QuestDatabase questDB = ResourceManager.QuestDatabase;
			int nextQuestId = questId + 1;
			QuestData nextQuest = questDB.TryGetQuest (nextQuestId);
			if (nextQuest != null)
			{
				return nextQuestId;
			}

			QuestData quest = questDB.GetQuest (questId);
			if (quest.QuestCategory == QuestCategory.Quest)
			{
				int groupId = quest.QuestGroupId;
				int nextGroupId = groupId + 1;
				QuestGroupData nextGroup = questDB.TryGetQuestGroup (nextGroupId);
				if (nextGroup != null)
				{
					var groupStatus = GetQuestGroupStatus (nextGroupId);
					if (groupStatus != null && groupStatus.Count > 0)
					{
						int firstKey = groupStatus.Keys [0];
						QuestStatusViewModel status = null;
						if (groupStatus.TryGetValue (firstKey, out status))
						{
							return status.QuestId;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the lowest playable, uncleared quest id in the group that matches difficulty, or
		/// -1; a negative difficulty matches any.
		/// </summary>
		public int GetRecommendedQuestId(int questGroupId, int difficulty = -1)
		{
			QuestDatabase questDB = ResourceManager.QuestDatabase;
			var groupStatus = GetQuestGroupStatus (questGroupId);
			if (groupStatus != null)
			{
				foreach (KeyValuePair<int, QuestStatusViewModel> kv in groupStatus)
				{
					QuestStatusViewModel status = kv.Value;
					if (status.IsPlayable && !status.IsCleared)
					{
						QuestData quest = questDB.GetQuest (status.QuestId);
						if (quest != null && (quest.Difficulty == difficulty || difficulty < 0))
						{
							return status.QuestId;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Resets every status, then applies each server record; records for quests outside the map
		/// are ignored. SetupQuestStatusMap must have run first.
		/// </summary>
		public void UpdateQuestStatusList()
		{
			QuestDatabase questDB = ResourceManager.QuestDatabase;
			QuestStatusModel[] questList = ServerModel.quest_list;

			foreach (var categoryKv in QuestStatusMap)
			{
				foreach (var groupKv in categoryKv.Value)
				{
					foreach (var questKv in groupKv.Value)
					{
						int questId = questKv.Key;
						QuestStatusViewModel status = questKv.Value;
						status.Reset (questId);
					}
				}
			}

			for (int i = 0; i < questList.Length; ++i)
			{
				QuestStatusModel model = questList [i];
				UpdateQuestStatus (model);
			}
		}

		private bool UpdateQuestStatus(QuestStatusModel model)
		{
			QuestStatusViewModel status = TryGetQuestStatus (model.quest_id);
			if (status == null)
			{
				return false;
			}
			status.Update (model);
			return true;
		}
		#endregion

		#region Rankings
		/// <summary>
		/// Id of the running ranking, 0 when none; UpdateRanking sets it and the two time fields.
		/// </summary>
		public UInt64 CurrentRankingId { get; private set; }
		public Int64 CurrentRankingStartAt { get; private set; }
		public Int64 CurrentRankingEndAt { get; private set; }
		public UInt64 PrevRankingId { get; private set; }

		public UInt64 LastPlayedRankingId
		{
			get { return LocalMiscModel.LastPlayedRankingId; }
		}

		public PlayerRankingViewModel RankingIndividual { get; private set; }
		public TeamRankingViewModel RankingTeam { get; private set; }

		public PlayerRankingViewModel RankingIndividualLast { get; private set; }
		public TeamRankingViewModel RankingTeamLast { get; private set; }

		public RankingLeagueMotionViewModel RankingLeagueMotion
		{
			get;
			private set;
		}

		/// <summary>
		/// False when no current ranking was received.
		/// </summary>
		public Boolean HasRanking
		{
			get
			{
				return CurrentRankingId != 0;
			}
		}

		/// <summary>
		/// Counts as played only with a rank above 0 and a league other than None.
		/// </summary>
		public static Boolean HasPlayed(PlayerRankingViewModel ranking)
		{
			if (ranking != null &&
				ranking.MyPlayer != null &&
				ranking.MyPlayer.Ranking != null)
			{
				return ranking.MyPlayer.Ranking.Rank > 0 && 
					ranking.MyPlayer.Ranking.League != RankingLeagueType.None;
			}
			return false;
		}

		public static Boolean HasPlayed(TeamRankingViewModel ranking)
		{
			if (ranking != null &&
				ranking.MyTeam != null &&
				ranking.MyTeam.Ranking != null)
			{
				return ranking.MyTeam.Ranking.Rank > 0 && 
					ranking.MyTeam.Ranking.League != RankingLeagueType.None;
			}
			return false;
		}

		/// <summary>
		/// Drops all ranking data on the server model, then rebuilds the view models from nulls so
		/// every ranking id reads as 0.
		/// </summary>
		public void ClearRankingList()
		{
			ServerModel.current_ranking = null;
			ServerModel.last_ranking = null;
			ServerModel.league_motion = null;
			UpdateRanking();
		}

		/// <summary>
		/// Records the current ranking as the last one played.
		/// </summary>
		public void ResetPlayedRankingId()
		{
			LocalMiscModel.LastPlayedRankingId = CurrentRankingId;
		}

		/// <summary>
		/// Acts only when the server checker flags a ranking change: stores the new ranking as last
		/// played and the old one as the result to show, then saves.
		/// </summary>
		public void UpdateRankingResult()
		{
			Checker checker = ServerModel.checker;
			if (checker == null || checker.ranking == null || !checker.ranking.need_update)
			{
				return;
			}
			
			LocalMiscModel.LastPlayedRankingId = checker.ranking.new_id;

			LocalMiscModel.ToPlayResultRankingId = checker.ranking.old_id;
			MachikoroClient.Instance.SaveMiscModel();
		}

		/// <summary>
		/// True only when the previous ranking is the pending result and the player or the team
		/// placed in it. Otherwise the pending id is cleared, so a false answer also consumes it.
		/// </summary>
		public Boolean PlaysRankingResult()
		{
			if (PrevRankingId == LocalMiscModel.ToPlayResultRankingId)
			{
				if (HasPlayed(RankingIndividualLast) ||
					HasPlayed(RankingTeamLast))
				{
					return true;
				}
			}
			OnPlayedRankingResult();
			return false;
		}

		public void OnPlayedRankingResult()
		{
			if (LocalMiscModel.ToPlayResultRankingId != 0)
			{
				LocalMiscModel.ToPlayResultRankingId = 0;
				MachikoroClient.Instance.SaveMiscModel();
			}
		}

		/// <summary>
		/// Checks one ranking type; any type other than Individual and Team answers true.
		/// </summary>
		public Boolean PlaysRankingResult(RankingType type)
		{
			switch (type)
			{
			case RankingType.Individual:
				if (!HasPlayed(RankingIndividualLast))
				{
					return false;
				}
				break;
			case RankingType.Team:
				if (!HasPlayed(RankingTeamLast))
				{
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Ids are reset to 0 first, so a missing current or last ranking leaves its id at 0. All
		/// four ranking view models are rebuilt even from null data.
		/// </summary>
		public void UpdateRanking()
		{
			CurrentRankingId = 0;
			CurrentRankingStartAt = 0;
			CurrentRankingEndAt = 0;
			PrevRankingId = 0;

			Ranking current = ServerModel.current_ranking;
			Ranking last = ServerModel.last_ranking;
			if (current != null)
			{
				CurrentRankingId = current.ranking_id;
				CurrentRankingStartAt = MachikoroClient.IsoTimeToUnixTime(current.start_at);
				CurrentRankingEndAt = MachikoroClient.IsoTimeToUnixTime(current.end_at);
			}
			if (last != null)
			{
				PrevRankingId = last.ranking_id;
			}

			RankingIndividual = new PlayerRankingViewModel(current);
			RankingTeam = new TeamRankingViewModel(current);
			RankingIndividualLast = new PlayerRankingViewModel(last);
			RankingTeamLast = new TeamRankingViewModel(last);

			RankingLeagueMotion = new RankingLeagueMotionViewModel(PrevRankingId, ServerModel.league_motion);
		}

		public RarityImageType GetRarityImageTypeFromRankingClass(RankingLeagueType rankingRank)
		{
			// Converts by underlying numeric value, so each league value maps to the rarity value
			// with the same number.
			RarityImageType ret = (RarityImageType)rankingRank;
			return ret;
		}

		#endregion

		#region ReviewPoint List
		public List<ReviewPointViewModel> ReviewPoints { get; private set; }
		
		/// <summary>
		/// Builds a new list each call, one view model per server review point.
		/// </summary>
		public void UpdateReviewPoint()
		{
			var serverBanners = ServerModel.review_points;
			int ReviewPointsNum = Utils.SafeLength (serverBanners);
			
			ReviewPoints = new List<ReviewPointViewModel> (ReviewPointsNum);
			
			for (int i = 0; i < ReviewPointsNum; ++i)
			{
				ReviewPointModel serverBanner = serverBanners [i]; 
				ReviewPointViewModel banner = new ReviewPointViewModel (serverBanner);
				ReviewPoints.Add (banner);
			}
		}
		#endregion

		#region ScheduleBuffEffect

		public ScheduleBuffEffectViewModel ScheduleBuffEffect { get; private set; }

		public void UpdateScheduleBuffEffectViewModel()
		{
			var buffEffects = ServerModel.buff_effects;

			// Replaced on each call with a view model built from the server buff effects.
			ScheduleBuffEffect = new ScheduleBuffEffectViewModel(buffEffects);
		}
		#endregion

		#region Shop List
		private Dictionary<Int32, List<ShopProductViewModel>> Shops;

		/// <summary>
		/// Null for a shop type that SetupShopViewModel has not filled.
		/// </summary>
		public List<ShopProductViewModel> GetShopProducts(ShopType shopType)
		{
			List<ShopProductViewModel> shopProducts = null;
			if (!Shops.TryGetValue((int)shopType, out shopProducts))
			{
			}
			return shopProducts;
		}


		public void ClearShopList()
		{
			Shops.Clear();
		}


		/// <summary>
		/// Product ids are battle item ids shifted by the configured offset: with an offset of 100,
		/// battle item 3 is product 103. Null when the battle item shop is not set up or has no
		/// such product.
		/// </summary>
		public ShopProductViewModel GetBattleItem(Int32 battleItemId)
		{
			int offset = MachikoroClient.GameConfig.BattleItemIdToShopProductIdOffset;
			int productId = battleItemId + offset;

			var battleItems = GetShopProducts(ShopType.BattleOneTimeItem);
			if (battleItems == null)
			{
				return null;
			}
			return battleItems.FirstOrDefault(it => it.ProductId == productId);
		}

		/// <summary>
		/// 0 both for an unknown item and for an item not priced in gold.
		/// </summary>
		public int GetBattleItemGoldCost(Int32 battleItemId)
		{
			var item = GetBattleItem(battleItemId);
			if (item == null)
			{
				return 0;
			}
			if (item.Price.Type != ItemType.Gold)
			{
				return 0;
			}
			return item.Price.Num;
		}

		public void SetupShopViewModel(ShopType shopType)
		{
			// Converts the server list for one shop type and stores it under that type.
			ShopProductModel[] shopList = ServerModel.shop_item_map[shopType];
			SetupShopProductViewModelList(shopType, shopList);
		}


		private void SetupShopProductViewModelList(ShopType shopType, ShopProductModel[] models)
		{
			// A new list each time, so an earlier reference keeps the old products; null server
			// entries are skipped.
			List<ShopProductViewModel> shopProducts = new List<ShopProductViewModel>();
			
			// サーバーから来たショップリストの情報をフロント用のViewModelに変換して
			// shopProductsに格納していく
			if (models != null)
			{
				for (int i = 0; i < models.Length; i++)
				{
					ShopProductViewModel viewModel = new ShopProductViewModel();
					if (models[i] != null)
					{
						viewModel.Setup(shopType, models[i]);
						shopProducts.Add(viewModel);
					}
				}
			}
			Shops[(Int32)shopType] = shopProducts;
		}
		#endregion

		#region Stats
		public StatsViewModel Stats;

		/// <summary>
		/// Only the first call builds the stats; later calls are ignored, whatever the argument.
		/// </summary>
		public void StatsSetup(MissionStatsModel mission_stats)
		{
			// 新規でStatsViewModelを作成
			if (Stats == null)
			{
				Stats = new StatsViewModel ();
				Stats.Setup (mission_stats);
			}
		}

		/// <summary>
		/// Stats must have been set up by StatsSetup.
		/// </summary>
		public bool IsMissionStatsUpdated()
		{
			// ミッション更新チェック
			return Stats.IsMissionUpdated ();
		}

		public string GetMissionStatsUpdatedString()
		{
			return Stats.GetMissionUpdatedString ();
		}


		#endregion

		#region TeamStatus
		public void OnRequestTeamJoin()
		{
			// Local record that the player asked to join; the dialog checks below compare it with
			// the server team data.
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.RequestedForJoin;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		public void OnWithdrawTeamJoin()
		{
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.NotMember;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		/// <summary>
		/// True when the local record still shows a pending request but the server lists no
		/// requesting teams, which this code reads as a rejected request. RequestingTeams must
		/// exist.
		/// </summary>
		public Boolean IsNotConfirmRejectTeamJoinRequestDialog
		{
			get 
			{ 
				return LocalSaveModel.LocalTeamMemberStatus == (int)TeamMemberStatus.RequestedForJoin &&
					RequestingTeamCount <= 0; 
			}
		}
		public void OnConfirmRejectTeamJoinRequestDialog()
		{
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.NotMember;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		/// <summary>
		/// Marks the player as representative, saves, advances TeamJoinCount missions and stamps
		/// the join time; Stats must exist.
		/// </summary>
		public void OnCreateTeam()
		{
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.Representative;
			MachikoroClient.Instance.SaveSaveModel ();
			MachikoroClient.ViewModel.UpdateMissionViewModel (MissionType.TeamJoinCount);
			MachikoroClient.ViewModel.Stats.TeamJoinAt = MachikoroClient.ServerUnixTime;
		}

		/// <summary>
		/// True when the server shows a team but the local record is not a joined state.
		/// </summary>
		public Boolean IsNotConfirmTeamJoinDialog
		{
			get 
			{ 
				return IsJoinedTeam &&
					!TeamMemberStatusExtension.IsJoinedStatus((TeamMemberStatus)LocalSaveModel.LocalTeamMemberStatus); 
			}
		}
		/// <summary>
		/// Records the same Representative status as OnCreateTeam, with the same mission and time
		/// updates.
		/// </summary>
		public void OnConfirmTeamJoinDialog()
		{
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.Representative;
			MachikoroClient.Instance.SaveSaveModel ();
			MachikoroClient.ViewModel.UpdateMissionViewModel (MissionType.TeamJoinCount);
			MachikoroClient.ViewModel.Stats.TeamJoinAt = MachikoroClient.ServerUnixTime;
		}

		/// <summary>
		/// True when the local record says joined but the server shows no team.
		/// </summary>
		public Boolean IsNotConfirmKickedTeamDialog
		{
			get
			{ 
				return !IsJoinedTeam &&
					TeamMemberStatusExtension.IsJoinedStatus((TeamMemberStatus)LocalSaveModel.LocalTeamMemberStatus); 
			}
		}
		public void OnConfirmKickedTeamDialog()
		{
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.NotMember;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		public void OnLeaveTeam()
		{
			LocalSaveModel.LocalTeamMemberStatus = (int)TeamMemberStatus.NotMember;
			MachikoroClient.Instance.SaveSaveModel ();
		}

		#endregion

		#region TeamList
		public TeamViewModel MyTeam { get; private set; }

		public TeamViewModel RefTeam { get; private set; }

		public List<TeamListItemViewModel> SuggestedTeams { get; private set; }

		public List<TeamListItemViewModel> RequestingTeams { get; private set; }

		public List<TeamListItemViewModel> InvitedTeams { get; private set; }

		/// <summary>
		/// RequestingTeams is built by UpdateTeamDatas; the count needs that list first.
		/// </summary>
		public Int32 RequestingTeamCount
		{
			get 
			{
				return RequestingTeams.Count;
			}
		}

		public Int32 InvitedTeamCount
		{
			get 
			{
				return InvitedTeams.Count;
			}
		}

		/// <summary>
		/// A team view model with id 0 still counts as not joined.
		/// </summary>
		public Boolean IsJoinedTeam
		{
			get 
			{ 
				return MyTeam != null && MyTeam.TeamId != 0; 
			}
		}

		public UInt64 MyTeamId
		{
			get 
			{
				return MyTeam != null ? MyTeam.TeamId : 0;
			}
		}

		/// <summary>
		/// In a team, the suggested, requesting and invited lists are left empty; otherwise they
		/// are built from the server and MyTeam is null. ServerModel.my_team must not be null. It
		/// then refreshes RefTeam's view of this player and OnPlayerStatusChanged.
		/// </summary>
		public void UpdateTeamDatas()
		{
			TeamInfo teamInfo = ServerModel.my_team;

			if (teamInfo.team != null)
			{
				MyTeam = new TeamViewModel (teamInfo);
				SuggestedTeams = new List<TeamListItemViewModel>();
				RequestingTeams = new List<TeamListItemViewModel>();
				InvitedTeams = new List<TeamListItemViewModel>();
			}
			else
			{
				MyTeam = null;
				SuggestedTeams = teamInfo.suggested_teams.Select(a => new TeamListItemViewModel(a)).ToList();
				RequestingTeams = teamInfo.requesting_teams.Select(a => new TeamListItemViewModel(a)).ToList();
				InvitedTeams = teamInfo.accepted_teams.Select(a => new TeamListItemViewModel(a)).ToList();
			}

			if (RefTeam != null) 
			{
				RefTeam.UpdateMyMemberState ();
			}

			OnMyTeamInfoUpdated();
		}

		/// <summary>
		/// A null server team keeps the previous RefTeam.
		/// </summary>
		public void UpdateRefTeamDatas()
		{
			TeamInfo teamInfo = ServerModel.ref_team;
			if (teamInfo != null) 
			{
				RefTeam = new TeamViewModel (teamInfo);
			}
		}
		#endregion

		#region TeamBbs
		private TeamBbsViewModel teamBbs;

		public TeamBbsViewModel TeamBbs
		{
			get { return teamBbs; }
		}

		public void SetupTeamBbs(TeamBbs bbs)
		{
			// Delegates to the single TeamBbsViewModel created in the constructor.
			TeamBbs.SetupTeamBbs (bbs);
		}

		public void SetupTeamBbsList(TeamBbsListItem[] bbsList)
		{
			TeamBbs.SetupTeamBbsList (bbsList);
		}

		public void OnMyTeamInfoUpdated()
		{
			OnPlayerStatusChanged ();
		}
		#endregion

		#region TeamFlag

		public TeamFlagsViewModel TeamFlags { get; private set; }

		/// <summary>
		/// Created on first use and updated in place afterwards.
		/// </summary>
		public void UpdateTeamFlags()
		{
			var myFlags = ServerModel.team_flags;
			if (TeamFlags == null) 
			{
				TeamFlags = new TeamFlagsViewModel ();
			}

			TeamFlags.UpdateTeamFlags (myFlags);
		}
		#endregion

		#region Current Deck For Quest

		public int CurrentDeckIndex
		{
			// Stored in LocalSaveModel.LastBattleDeckId and not saved by this setter.
			get { return LocalSaveModel.LastBattleDeckId; }
			set { LocalSaveModel.LastBattleDeckId = value; }
		}

		#endregion

		#region Town Name System Building Data

		/// <summary>
		/// One group of orthogonally connected road or rail tiles, built by CreateRoadData; Masu
		/// holds one tile's row and column.
		/// </summary>
		private class RoadData
		{
			public Int32 groupId = 0;
			public List<Masu> masuList = new List<Masu>();
		}
		
		private class Masu
		{
			public Int32 row = 0;
			public Int32 col = 0;
		}

		public TownCreation.TownData CurrentTownData { get; private set; }


		/// <summary>
		/// Builds town data from the deck and keeps it for GetMyTownName and
		/// GetMyTownGoldMultiplier.
		/// </summary>
		public void SetTownData(DeckViewModel deck, bool isOthersTown)
		{
			var data = new TownCreation.TownData();
			data.SetToDeck(deck, isOthersTown);
			CurrentTownData = data;
		}

		public string GetMyTownName()
		{
			return GetTownName(CurrentTownData);
		}

		/// <summary>
		/// Sums the development percent and the base and sub category values of every known
		/// building, groups road and rail tiles, then picks the first matching style A, style B
		/// group and symbol in their sorted orders. The theme comes from the map base, and the
		/// style C name from the entry matching both the style B group and the symbol. The three
		/// parts fill the "TownNameBase" text. Nothing matching leaves the id at 0.
		/// </summary>
		public string GetTownName(TownCreation.TownData townData)
		{
			if (townData == null)
			{
				return string.Empty;
			}

			short name_developmentPercent = 0;
			int valueCountBase = Utils.EnumLength<TownBuildingBaseCategory>();
			int valueCountSub = Utils.EnumLength<TownBuildingSubCategory>();
			short[] nameBase_baseCategoryValue = new short[valueCountBase];
			short[] nameBase_subCategoryValue = new short[valueCountSub];
			
			TownBuildingDatabase townBuildingDatabase = ResourceManager.BuildingDatabase;
			for(int i=0;i<townData.BuildingList.Count;i++){


				// A card_id of 0 or less is resolved through the local player's cards; own decks
				// keep no card_id, while decks copied by UpdateRefDeckViewModel carry it.
				int cardId = townData.BuildingList[i].card_id;
				if (cardId <= 0)
				{
					CardViewModel card = GetCard(townData.BuildingList[i].id);
					if (card != null)
					{
						cardId = card.Id;
					}
				}
				TownBuildingData data = townBuildingDatabase.GetDataFromBuildingId(cardId);
				if(data!=null){
					name_developmentPercent += data.DevelopmentPercent;

					// Category values add into short arrays sized by the enum lengths; entry t
					// adds into slot t.
					for (int t=0;t<data.BaseCategoryValue.Count;t++)
					{
						nameBase_baseCategoryValue[t] += data.BaseCategoryValue[t];
					}
					for (int t=0;t<data.SubCategoryValue.Count;t++)
					{
						nameBase_subCategoryValue[t] += data.SubCategoryValue[t];
					}
				}
			}
			
			List<RoadData> roadDataList = CreateRoadData(townData, ERoadType.Type_Road);
			List<RoadData> railDataList = CreateRoadData(townData, ERoadType.Type_Rail);

			int styleA_ID = 0;
			var styleAList = ResourceManager.TownNameSystemDatabase.StyleASortMap.Values;
			for(int i=0;i<styleAList.Count;i++){

				if (IsStyleApplicable(nameBase_baseCategoryValue, nameBase_subCategoryValue, roadDataList, railDataList, styleAList[i]) == true)
				{
					styleA_ID = styleAList[i].Id;
					break;
				}
			}
			
			TownStyleData styleAData = ResourceManager.TownNameSystemDatabase.GetStyleAData(styleA_ID);

			int styleB_GroupID = 0;
			var styleBList = ResourceManager.TownNameSystemDatabase.StyleBSortMap.Values;
			for(int i=0;i<styleBList.Count;i++){
				if (IsStyleApplicable(nameBase_baseCategoryValue, nameBase_subCategoryValue, roadDataList, railDataList, styleBList[i]) == true)
				{
					styleB_GroupID = styleBList[i].GroupId;
					break;
				}
			}
			
			int symbolName_id = 0;
			int r = 0;
			var symbolNameList = ResourceManager.TownNameSystemDatabase.SymbolNameSortMap.Values;
			for(int i=0;i<symbolNameList.Count;i++){

				if (IsSymbolApplicable(name_developmentPercent, symbolNameList[i]))
				{
					r = i;
					symbolName_id = symbolNameList[i].Id;
					break;
				}
			}
			
			string themeName = string.Empty;

			TownBaseData townBaseData = ResourceManager.TownBaseDatabase.GetTownBaseData(townData.MapType);
			if (townBaseData != null)
			{
				themeName = townBaseData.ThemeName;
			}

			string styleC_Name = string.Empty;
			List<TownNameData> nameDataList = ResourceManager.TownNameSystemDatabase.NameDataMap;
			for(int i=0;i<nameDataList.Count;i++)
			{
				if ( nameDataList[i].StyleBGroupId != styleB_GroupID )
				{
					continue;
				} 
				
				if ( nameDataList[i].SymbolDataId != symbolName_id)
				{
					continue;
				}
				
				styleC_Name = nameDataList[i].Name;
				break;
			}

			string stylePureA_Name = styleAData.Name;

			string resultName = ResourceManager.CommonTextTable.GetFormatText ("TownNameBase", stylePureA_Name, themeName, styleC_Name);
			return resultName;
		}

		public float GetMyTownGoldMultiplier()
		{
			return GetTownGoldMultiplier(CurrentTownData);
		}

		/// <summary>
		/// Adds up bonuses rather than multiplying them: it starts at 1 and adds TownCoinMult - 1
		/// for the first matching style A, the same for the first matching symbol, and
		/// CoinMultiplier - 1 for the map base. Example: 1.2, 1.1 and 1.0 give 1.3, not 1.32. A
		/// null town gives 1.
		/// </summary>
		public float GetTownGoldMultiplier(TownCreation.TownData townData)
		{
			float result = 1f;
			if (townData == null)
			{
				return result;
			}

			short name_developmentPercent = 0;
			int valueCountBase = Utils.EnumLength<TownBuildingBaseCategory>();
			int valueCountSub = Utils.EnumLength<TownBuildingSubCategory>();
			short[] nameBase_baseCategoryValue = new short[valueCountBase];
			short[] nameBase_subCategoryValue = new short[valueCountSub];
			
			TownBuildingDatabase townBuildingDatabase = ResourceManager.BuildingDatabase;
			for (int i=0;i<townData.BuildingList.Count;i++)
			{
				int cardId = townData.BuildingList[i].card_id;
				if (cardId <= 0)
				{
					CardViewModel card = GetCard(townData.BuildingList[i].id);
					if (card != null)
					{
						cardId = card.Id;
					}
				}
				TownBuildingData data = townBuildingDatabase.GetDataFromBuildingId(cardId);
				
				if (data != null)
				{
					name_developmentPercent += data.DevelopmentPercent;

					for (int t = 0; t < data.BaseCategoryValue.Count; t++)
					{
						nameBase_baseCategoryValue[t] += data.BaseCategoryValue[t];
					}
					for (int t = 0; t < data.SubCategoryValue.Count; t++)
					{
						nameBase_subCategoryValue[t] += data.SubCategoryValue[t];
					}
				}
			}
			
			List<RoadData> roadDataList = CreateRoadData(townData, ERoadType.Type_Road);
			List<RoadData> railDataList = CreateRoadData(townData, ERoadType.Type_Rail);
			
			var styleAList = ResourceManager.TownNameSystemDatabase.StyleASortMap.Values;
			for (int i = 0; i < styleAList.Count; i++)
			{
				if (IsStyleApplicable(nameBase_baseCategoryValue, nameBase_subCategoryValue, roadDataList, railDataList, styleAList[i]) == true)
				{
					result += styleAList[i].TownCoinMult - 1f;
					// 一つ見つけたら早めに脱する
					break;
				}
			}
			
			var symbolNameList = ResourceManager.TownNameSystemDatabase.SymbolNameSortMap.Values;
			for (int i = 0; i < symbolNameList.Count; i++)
			{
				if (IsSymbolApplicable(name_developmentPercent, symbolNameList[i]) == true)
				{
					result += symbolNameList[i].TownCoinMult - 1f;
					// 一つ見つけたら早めに脱する
					break;
				}
			}
			
			int currentBaseID = townData.MapType; // 参照するのはベースデータのNameではない（ベースデータはテーマ表示で参照する）

			TownBaseData currentBaseData = ResourceManager.TownBaseDatabase.GetTownBaseData(currentBaseID);

			if (currentBaseData != null)
			{
				result += currentBaseData.CoinMultiplier - 1f;
			}
			
			return result;
		}

		// Styleが当てはまるかどうか
		// (BaseCategoryValue以下、町デッキの状態)
		private bool IsStyleApplicable(short[] baseCategoryValue, short[] subCategoryValue, List<RoadData> roadData, List<RoadData> railData, TownStyleData styleData)
		{
			// Every condition must hold: entry i of each style list is checked against category i
			// of the town. Road and rail conditions apply only when the style defines them. A
			// style with no conditions matches any town.
			for (int i = 0; i < styleData.BaseCategoryValue.Count; i++)
			{
				if (IsFuncMeetCondition(baseCategoryValue[i], styleData.BaseCategoryValue[i].FuncType, styleData.BaseCategoryValue[i].Value) == false)
				{
					return false;
				}
			}
			for (int i = 0; i < styleData.SubCategoryValue.Count; i++)
			{
				if (IsFuncMeetCondition(subCategoryValue[i], styleData.SubCategoryValue[i].FuncType, styleData.SubCategoryValue[i].Value) == false)
				{
					return false;
				}
			}

			if (roadData != null)
			{
				if (styleData.RoadCount != null)
				{
					// RoadCount compares the total number of matching tiles; RoadMaxCount compares
					// the size of the largest connected group.
					if (IsFuncMeetCondition((short)GetRoadTotalCount(roadData), styleData.RoadCount.FuncType, styleData.RoadCount.Value) == false)
					{
						return false;
					}
				}

				if (styleData.RoadMaxCount != null)
				{
					if (IsFuncMeetCondition((short)GetRoadConnectMaxCount(roadData), styleData.RoadMaxCount.FuncType, styleData.RoadMaxCount.Value) == false)
					{
						return false;
					}
				}
			}

			if (railData != null)
			{
				if (styleData.RailCount != null)
				{
					if (IsFuncMeetCondition((short)GetRoadTotalCount(railData), styleData.RailCount.FuncType, styleData.RailCount.Value) == false)
					{
						return false;
					}
				}

				if (styleData.RailMaxCount != null)
				{
					if (IsFuncMeetCondition((short)GetRoadConnectMaxCount(railData), styleData.RailMaxCount.FuncType, styleData.RailMaxCount.Value) == false)
					{
						return false;
					}
				}
			}

			return true;
		}
		
		// 部分名を商品ランクに当てはめて決める
		// (合計発展度、町デッキの状態)
		private bool IsSymbolApplicable(short totalDevelopmenValue, TownSymbolNameData symbolData)
		{
			// Compares the town's summed development percent with the symbol's threshold.
			return IsFuncMeetCondition(totalDevelopmenValue, symbolData.FuncType, symbolData.TotalDevelopmentPercent);
		}
		
		/// <summary>
		/// Over is inclusive and Under exclusive, and any other type passes: for value 10, Over 10
		/// is true and Under 10 is false.
		/// </summary>
		private bool IsFuncMeetCondition(short value, TownNameSystemFuncType funcType, short funcValue)
		{
			if (funcType == TownNameSystemFuncType.Over)
			{
				return (value >= funcValue);
			}
			else if (funcType == TownNameSystemFuncType.Under)
			{
				return (value < funcValue);
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// Collects matching tiles row by row, then merges orthogonal neighbours into groups by
		/// relabeling ids, and finally buckets tiles by id. Example: tiles (0,0), (0,1) and (2,2)
		/// give a group of two with id 1 and a group of one with id 3. TileTable must have at least
		/// one row.
		/// </summary>
		private List<RoadData> CreateRoadData(TownCreation.TownData townData, ERoadType type)
		{
			List<RoadData> roadDataList = new List<RoadData>();

			int tileRows = townData.TileTable.Length;
			int tileCols = townData.TileTable[0].Length;
			
			List<Masu> roadMasuList = new List<Masu>();
			List<int> groupIds = new List<int>();

			// 全道情報生成
			for (int i = 0; i < tileRows; i++)
			{
				for (int j = 0; j < tileCols; j++)
				{
					TownCreation.STileData tileData = townData.TileTable[i][j];
					ERoadType roadType = tileData.RoadType;
					if (IsSameRoadType(type, roadType) == true)
					{
						// 道のマスのリストに追加する
						Masu masu = new Masu();
						masu.row = i;
						masu.col = j;
						roadMasuList.Add(masu);
						// 初期化
						groupIds.Add(0);
					}
				}
			}

			for (int i = 0; i < roadMasuList.Count; i++)
			{
				int masuRow = roadMasuList[i].row;
				int masuCol = roadMasuList[i].col;

				int addUpRow = masuRow + 1;
				int addUpCol = masuCol + 1;
				
				// groupを作成 if (groupIdが設定されていない)
				if (groupIds[i] == 0)
				{
					// An unlabeled tile starts its own group numbered by list position + 1, so ids
					// are never 0.
					groupIds[i] = i + 1;
				}
				
				for (int row = masuRow - 1; row <= addUpRow; row++)
				{
					if ((row < 0) || (row >= tileRows))
					{
						// 道中処理の高速化
						continue;
					}

					for (int col = masuCol - 1; col <= addUpCol; col++)
					{
						if ((col < 0) || (col >= tileCols))
						{
							// 道中処理の高速化
							continue;
						}

						if ((row != masuRow) && (col != masuCol))
						{
							// 斜め方向は調べない
							continue;
						}

						if ((row == masuRow) && (col == masuCol))
						{
							// 自分自身は調べない
							continue;
						}

						// roadMasuListの中のroadを探し出す
						for (int j = 0; j < roadMasuList.Count; j++)
						{
							if (i == j)
							{
								// 自身はチェックしない
								continue;
							}

							if ((row == roadMasuList[j].row) && (col == roadMasuList[j].col))
							{
								// 同じグループにする（IDについては、番号のいい方の数値に統一する）
								int changeGroupId = j;
								int originalGroupId = groupIds[j];
								// The lower id wins: a neighbour that is unlabeled or higher takes
								// this tile's id, otherwise this tile takes the neighbour's. Every
								// tile still holding the replaced id is then relabeled, so when
								// groups 2 and 5 meet, all 5s become 2.
								if ((groupIds[j] == 0) || (groupIds[j] > groupIds[i]))
								{
									groupIds[j] = groupIds[i];
								}
								else
								{
									changeGroupId = i;
									originalGroupId = groupIds[i];
									groupIds[i] = groupIds[j];
								}
								
								for (int k = 0; k < roadMasuList.Count; k++)
								{
									if ((groupIds[k] != 0) && (originalGroupId == groupIds[k]))
									{
										groupIds[k] = groupIds[changeGroupId];
									}
								}
								
								break;
							}
						}
					}
				}
			}
			
			for (int i = 0; i < roadMasuList.Count; i++)
			{
				// RoadDataのリストを検索して、groupId一致のものを探す
				int index = -1;
				for (int j = 0; j < roadDataList.Count; j++)
				{
					if (roadDataList[j].groupId == groupIds[i])
					{
						index = j;
						break;
					}
				}

				// RoadDataのリストの中にgroupId一致のものがないとき
				if (index < 0)
				{
					// リストの最後に追加して挿入場所を明確にしておく
					index = roadDataList.Count;
					RoadData roadData = new RoadData();
					roadData.groupId = groupIds[i];
					roadDataList.Add(roadData);
				}
				
				// RoadDataのリストの中にgroupId一致のものがあったとき
				roadDataList[index].masuList.Add(roadMasuList[i]);
			}

			return roadDataList;
		}

		/// <summary>
		/// 道と線路の扱いについて定義しておく。
		/// 　TYPE_ROAD : 実値が通常の道なら一致
		/// 　TYPE_RAIL : 実値が線路なら一致
		/// </summary>
		/// <param name='type1'>
		/// 期待値の属性
		/// </param>
		/// <param name='type2'>
		/// 実値の属性.
		/// </param>
		private bool IsSameRoadType(ERoadType type1, ERoadType type2)
		{
			// Road and rail match whole families through RoadTypeUtils; any other type must match
			// exactly.
			switch (type1)
			{
				case ERoadType.Type_Road:
					return RoadTypeUtils.IsNormalRoad (type2);
				case ERoadType.Type_Rail:
					return RoadTypeUtils.IsRail (type2);
				default:
					return (type1 == type2);
			}
		}
		
		// グループ(繋がってた)単位で合計数を取得
		private int GetRoadTotalCount(List<RoadData> roadData)
		{
			if (roadData == null)
			{
				return 0;
			}

			// Equals the number of matching tiles, since each tile belongs to exactly one group.
			int result = 0;
			
			for (int i = 0; i < roadData.Count; i++)
			{
				if (roadData[i].masuList == null)
				{
					continue;
				}
				result += roadData[i].masuList.Count;
			}
			
			return result;
		}
		
		// グループ(繋がってた)単位で最大値を取得
		private int GetRoadConnectMaxCount(List<RoadData> roadData)
		{
			if (roadData == null)
			{
				return 0;
			}

			// Size of the largest connected group, 0 when there are none.
			int result = 0;
			
			for (int i = 0; i < roadData.Count; i++)
			{
				if (roadData[i].masuList == null)
				{
					continue;
				}
				if (result < roadData[i].masuList.Count)
				{
					result = roadData[i].masuList.Count;
				}
			}
			
			return result;
		}
		#endregion

		#region Town People

		/// <summary>
		/// Both lists are created once and refilled in place, so their references stay valid.
		/// </summary>
		List<TownPeopleViewModel> townPeople;
		List<TownPeopleViewModel> teamTownPeople;

		public List<TownPeopleViewModel> TownPeople
		{
			get
			{
				return townPeople;
			}
		}

		public List<TownPeopleViewModel> TeamTownPeople
		{
			get
			{
				return teamTownPeople;
			}
		}


		public void UpdateTownPeople()
		{
			// Refilled from the server profiles; callers holding TownPeople see the new contents.
			TownPeople.Clear();

			int profileNum = Utils.SafeLength (ServerModel.town_people_profiles);
			for (int i = 0; i < profileNum; ++i)
			{
				TownPeople.Add (new TownPeopleViewModel (ServerModel.town_people_profiles [i]));
			}
		}

		public void UpdateTeamTownPeople()
		{
			TeamTownPeople.Clear ();

			// Left empty while the player has no team.
			if (MyTeam == null)
			{
				return;
			}
			
			for (int i = 0; i < MyTeam.Members.Count; ++i)
			{
				TeamTownPeople.Add (new TownPeopleViewModel (MyTeam.Members [i]));
			}
		}



		/// <summary>
		/// Updates the avatar only on the first entry with the player's own id in each list.
		/// </summary>
		public void UpdateMyNpcAvatar()
		{
			UInt64 myPlayerId = MachikoroClient.ViewModel.PlayerInfo.PlayerId;

			for (int i = 0; i < TownPeople.Count; ++i)
			{
				if (TownPeople[i].PlayerId == myPlayerId)
				{
					townPeople [i].SetAvatarCardId (MachikoroClient.ViewModel.PlayerInfo.AvatarCardId);
					break;
				}
			}

			for (int i = 0; i < TeamTownPeople.Count; ++i)
			{
				if (TeamTownPeople [i].PlayerId == myPlayerId)
				{
					TeamTownPeople [i].SetAvatarCardId (MachikoroClient.ViewModel.PlayerInfo.AvatarCardId);
					break;
				}
			}
		}
		#endregion

		#region Versioning

		public String HostAp { get { return VersionModel.host_api; } }
		public String HostDl { get { return VersionModel.host_dl; } }
		public String HostFirebase { get { return VersionModel.host_firebase; } }
		public String HostPhoton { get { return VersionModel.host_photon; } }
		public String HostLink { get { return VersionModel.host_link; } }

		/// <summary>
		/// Never returns null; an unset version reads as an empty string, which PhotonAppVersion
		/// passes on.
		/// </summary>
		public String AssetVersion { 
			get { return this.assetVersion != null ? this.assetVersion : string.Empty; }
			set { this.assetVersion = value; }
		}

		/// <summary>
		/// Never returns null; an unset hash reads as an empty string.
		/// </summary>
		public string AssetsHash { 
			get { return this.assetsHash != null ? this.assetsHash : string.Empty; }
			set { this.assetsHash = value; }
		}
			
		public String RequiredAssetsHash { get { return VersionModel.assets; } }

		/// <summary>
		/// HostDl, the required asset hash, a slash, the platform context and a slash; no separator
		/// is added between HostDl and the hash, so HostDl must already end with one.
		/// </summary>
		public String AssetBundlePlatformUrl 
		{
			get { return string.Format ("{0}{1}/{2}/", HostDl, RequiredAssetsHash, AssetBundleTypeExtension.GetUrlContext (Engine.AssetBundleType)); }
		}

		public String PhotonAppVersion { get { return AssetVersion; } }
		public String PhotonAppId { get { return VersionModel.photon_app_id; } }
		public String PhotonRegion { get { return VersionModel.photon_region; } }

		public String LinkAccessToken { get { return VersionModel.link_access_token; } }
		public String LinkBase64PublikcKey { get { return VersionModel.link_base64_public_key; } }

		#endregion

		#region System Errors
		/// <summary>
		/// True when any of the four error flags is set; ClearSystemErrors resets them all.
		/// </summary>
		public bool IsAnySystemErrorOccured
		{
			get { return IsServerMaintenance || IsAppVersionExpired || IsAssetBundleExpired || IsDayChanged; }
		}

		public bool IsServerMaintenance { get; set; }
		public bool IsAppVersionExpired { get; set; }
		public bool IsAssetBundleExpired { get; set; }
		public bool IsDayChanged { get; set; }
		public string MaintenanceMessage { get; set; }

		/// <summary>
		/// Also drops the maintenance message; called from OnPreLogin before each login.
		/// </summary>
		public void ClearSystemErrors()
		{
			IsServerMaintenance = false;
			IsAppVersionExpired = false;
			IsAssetBundleExpired = false;
			IsDayChanged = false;
			MaintenanceMessage = null;
		}
		#endregion

		#region Asset Bundle

		public String GetAssetBundleManifestUrl()
		{
			// The manifest name for the current bundle type plus ".json", under the platform URL.
			return GetAssetBundleUrl (AssetBundleTypeExtension.GetManifestName (Engine.AssetBundleType) + ".json");
		}

		public String GetAssetBundleUrl(string assetBundleName)
		{
			// Appends the bundle name to the platform URL unchanged.
			string requestUrl = AssetBundlePlatformUrl + assetBundleName;
			return requestUrl;
		}

		public String GetBannarImageUrl(string bannarFileName)
		{
			// Returns the given file name unchanged, with no host prefix.
			string requestUrl = bannarFileName;
			return requestUrl;
		}
		#endregion
	}
}
