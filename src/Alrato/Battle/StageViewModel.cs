using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alrato.Battle {

public class StageViewModel {
	public StageViewModel(BattleContext battle)
	{
		this.Battle = battle;
		// The table size sets the board size: the outer dimension is dice values, and the inner
		// length of the first column is taken as the row count for every column.
		this.DiceValueCount = Model.PlacementTable.Length;
		this.TotalRowCount = Model.PlacementTable[0].Length;
		this.PlacementInfoTable = new PlacementInfo[DiceValueCount][];
		this.PlacementInfoList = new PlacementInfo[DiceValueCount * TotalRowCount];
		this.PeripheralEffectTable = new CardPeripheralEffectModel[DiceValueCount][];

		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			this.PlacementInfoTable[diceValueIndex] = new PlacementInfo[this.TotalRowCount];
			this.PeripheralEffectTable[diceValueIndex] = new CardPeripheralEffectModel[this.TotalRowCount];
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				PlacementInfoModel model = Model.PlacementTable[diceValueIndex][rowIndex];
				PlacementInfo placementInfo = new PlacementInfo(model, new Location(diceValueIndex, rowIndex));
				this.PlacementInfoTable[diceValueIndex][rowIndex] = placementInfo;

				int locIndex = LocationIndex(new Location(diceValueIndex,rowIndex));
				// The flat list and the jagged table share the same PlacementInfo objects, so a
				// change through either is seen by both.
				this.PlacementInfoList[locIndex] = placementInfo;
			}
		}
	}

	BattleContext Battle;

	// 各グリッドの情報と現在の盤面を表す
	PlacementInfo[][] PlacementInfoTable;
	PlacementInfo[] PlacementInfoList;

	// カードの周辺効果をチェックしやすくする追加情報
	CardPeripheralEffectModel[][] PeripheralEffectTable;

	// 作業用リスト
	List<PlacementInfo> placementInfoListWork = new List<PlacementInfo>(60);
	List<Location> locListWork = new List<Location>();

	StageModel Model { get { return this.Battle.Model.Stage; } }

	public int DiceValueCount { get; private set; }
	public int TotalRowCount { get; private set; }

	public int MinDiceValue { get { return 1; } }
	public int MaxDiceValue { get { return this.DiceValueCount; } }


	/// <summary>
	/// 正規のDiceValueIndexか判定
	/// </summary>
	public bool IsValidDiceValueIndex( int diceValueIndex ) {
		return 0 <= diceValueIndex && diceValueIndex < this.DiceValueCount;
	}

	/// <summary>
	/// 配置リストの行方向の範囲内か判定
	/// </summary>
	public bool IsValidRowIndex( int rowIndex )
	{
		return 0 <= rowIndex && rowIndex < this.TotalRowCount;
	}

	/// <summary>
	/// 配置リストの範囲内の座標か判定
	/// </summary>
	public bool IsValidLocation(Location loc) {
		return IsValidDiceValueIndex(loc.DiceValueIndex) && IsValidRowIndex(loc.RowIndex);
	}

	/// <summary>
	/// Locationインデックス算出
	/// </summary>
	public int LocationIndex(Location loc) {
		// Flattens column-major: e.g. with 8 rows, (2, 3) maps to 2*8+3 = 19, the same order the
		// constructor fills the flat list in.
		int ret = loc.DiceValueIndex * this.TotalRowCount + loc.RowIndex;
		return ret;
	}

	/// <summary>
	/// 指定した座標の配置情報を取得
	/// </summary>
	public PlacementInfo GetPlacementInfo(Location loc) {
		if (IsValidLocation(loc)) {
			return this.PlacementInfoTable[loc.DiceValueIndex][loc.RowIndex];
		} else {
			return null;
		}
	}

	/// <summary>
	/// 指定した座標が所属する配置情報の先頭情報を取得
	/// </summary>
	public PlacementInfo GetPrimaryPlacementInfo(Location loc) {
		PlacementInfo info = GetPlacementInfo(loc);
		if (info != null) {
			// WidthIndex is the slot's offset inside a wide card; stepping back by it reaches the
			// card's leftmost slot.
			return GetPlacementInfo(loc + new Location(-info.WidthIndex, 0));
		} else {
			return null;
		}
	}

	/// <summary>
	/// 指定したカードの配置情報を取得
	/// </summary>
	public PlacementInfo GetPlacementInfo(ulong battleCardId) {
		Location loc = GetLocation(battleCardId);
		return GetPlacementInfo(loc);
	}

	/// <summary>
	/// 指定したカードのコンボ数を取得
	/// </summary>
	public int GetPlacementComboCount(ulong battleCardId) {
		PlacementInfo info = GetPlacementInfo(battleCardId);
		return (info != null ? info.ComboCount : 0);
	}




	/// <summary>
	/// 空いている配置座標か判定
	/// </summary>
	public bool IsFreeSpace(Location loc) {
		PlacementInfo info = GetPlacementInfo(loc);
		if (info == null) {
			return false;
		}
		// チュートリアルの初期配置カードは除外
		if (this.Battle.TutorialController != null && CheckInitialCardReserved(loc)) {
			return false;
		}
		return info.IsFree;
	}

	/// <summary>
	/// チュートリアルの初期配置カードか判定
	/// </summary>
	bool CheckInitialCardReserved( Location loc ) {
		if (this.Battle.TutorialController == null || this.Battle.TutorialController.InitialCards == null) { return false; }
		TutorialBattleBase controller = this.Battle.TutorialController;
		for (int playerIdx=0; playerIdx<this.Battle.PlayerCount; ++playerIdx) {
			// The current player's own reserved cards do not block them; only other players'
			// tutorial placements are held free.
			if (playerIdx == this.Battle.CurrentPlayerIndex) { continue; }
			if (controller.InitialCards[playerIdx].cardBiDs == null) { continue; }
			for (int reserveIndex=0; reserveIndex<controller.InitialCards[playerIdx].cardBiDs.Length; ++reserveIndex) {
				ulong battleCardId = this.Battle.Players[playerIdx].GetBattleCardIdInTalon(controller.InitialCards[playerIdx].cardBiDs[reserveIndex]);
				CardViewModel card = this.Battle.GetBattleCard(battleCardId);
				if (card == null) { continue; }
				// A reserved card sits in the column of its lowest dice value; the row comes from
				// the tutorial data.
				Location reserveLoc = new Location(card.Battle.DiceValueMin-1, controller.InitialCards[playerIdx].locations[reserveIndex]);
				if (reserveLoc == loc) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 指定したカードが配置されている座標を取得
	/// </summary>
	public Location GetLocation(ulong battleCardId) {
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			// Only the primary slot matches, so the location returned is always the card's
			// leftmost slot.
			if (info.IsPrimary && info.BattleCardId == battleCardId) {
				return info.Location;
			}
		}
		return Location.InvalidLocation;
	}

	/// <summary>
	/// locIndex で指定したカードが配置されている座標を取得
	/// </summary>
	public Location GetLocationByLocIndex(int locIndex) {
		if (0 <= locIndex && locIndex < this.PlacementInfoList.Length) {
			PlacementInfo info = this.PlacementInfoList[locIndex];
			return info.Location;
		}
		return Location.InvalidLocation;
	}

	/// <summary>
	/// 配置しているカードを順番に処理
	/// </summary>
	public void ForEachPlacedCard(System.Action<PlacementInfo> action)
	{
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary) {
				action(info);
			}
		}
	}

	/// <summary>
	/// 配置しているカードを順番に処理
	/// </summary>
	public void ForEachPlacedCard(int playerIndex, System.Action<PlacementInfo> action)
	{
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary && info.PlayerIndex == playerIndex) {
				action(info);
			}
		}
	}

	/// <summary>
	/// 配置しているカードを順番に処理
	/// </summary>
	public void ForEachPlacedCard(System.Action<CardViewModel> action) {
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary) {
				BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
				action(battleCard);
			}
		}
	}

	/// <summary>
	/// 配置しているカードを順番に処理
	/// </summary>
	public void ForEachPlacedCard(int playerIndex, System.Action<CardViewModel> action) {
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary && info.PlayerIndex == playerIndex) {
				BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
				action(battleCard);
			}
		}
	}

	/// <summary>
	/// 配置しているカードから、指定した条件の最初のカードを取得
	/// </summary>
	public PlacementInfo FindPlacedCard(System.Func<CardViewModel,bool> func) {
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary) {
				BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
				if (battleCard != null && func(battleCard)) {
					return info;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件の最初のカードを取得
	/// </summary>
	public PlacementInfo FindPlacedCard(int playerIndex, System.Func<CardViewModel,bool> func) {
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary && info.PlayerIndex == playerIndex) {
				BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
				if (battleCard != null && func(battleCard)) {
					return info;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件の最初のカードを取得
	/// </summary>
	public PlacementInfo FindPlacedCard( System.Func<PlacementInfo,bool> func )
	{
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary && func(info)) {
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件の最初のカードを取得
	/// </summary>
	public PlacementInfo FindPlacedCard(int playerIndex, System.Func<PlacementInfo,bool> func) {
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary && info.PlayerIndex == playerIndex && func(info)) {
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件のカードが存在するか
	/// </summary>
	public bool ExistsPlacedCard(System.Func<PlacementInfo,bool> func) {
		return FindPlacedCard(func) != null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件のカードが存在するか
	/// </summary>
	public bool ExistsPlacedCard(int playerIndex, System.Func<PlacementInfo,bool> func) {
		return FindPlacedCard(playerIndex, func) != null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件のカードが存在するか
	/// </summary>
	public bool ExistsPlacedCard(System.Func<CardViewModel,bool> func) {
		return FindPlacedCard(func) != null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件のカードが存在するか
	/// </summary>
	public bool ExistsPlacedCard(int playerIndex, System.Func<CardViewModel,bool> func) {
		return FindPlacedCard(playerIndex, func) != null;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件に合致するカードの数をカウント
	/// </summary>
	public int CountPlacedCard(System.Func<CardViewModel,bool> func, DiceSimulationUtil sim = null) {
		int cnt = 0;
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			// While simulating, cards about to be overwritten are left out and the selected card
			// is counted as if already placed.
			if (sim != null && sim.IsOverWritingCard(info.BattleCardId)) {
				continue;
			}
			if (info.IsPrimary) {
				BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
				if (battleCard != null && func(battleCard)) {
					++cnt;
				}
			}
		}

		// The simulated card is counted even when it would not be placed for this player; the
		// player filter applies only to the board loop.
		if (sim != null && BattleContext.IsValidBattleCardId(sim.SelectedBattleCardId)) {
			BattleCardViewModel battleCard = this.Battle.GetBattleCard(sim.SelectedBattleCardId);
			if (battleCard != null && func(battleCard)) {
				++cnt;
			}
		}

		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件に合致するカードの数をカウント
	/// </summary>
	public int CountPlacedCard(int playerIndex, System.Func<CardViewModel,bool> func, DiceSimulationUtil sim = null) {
		int cnt = 0;
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (sim != null && sim.IsOverWritingCard(info.BattleCardId)) {
				continue;
			}
			if (info.IsPrimary && info.PlayerIndex == playerIndex) {
				BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
				if (battleCard != null && func(battleCard)) {
					++cnt;
				}
			}
		}

		if (sim != null && BattleContext.IsValidBattleCardId(sim.SelectedBattleCardId)) {
			BattleCardViewModel battleCard = this.Battle.GetBattleCard(sim.SelectedBattleCardId);
			if (battleCard != null && func(battleCard)) {
				++cnt;
			}
		}

		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件に合致するカードの数をカウント
	/// </summary>
	public int CountPlacedCard(System.Func<PlacementInfo,bool> func) {
		int cnt = 0;
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary) {
				if (func(info)) {
					++cnt;
				}
			}
		}
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、指定した条件に合致するカードの数をカウント
	/// </summary>
	public int CountPlacedCard(int playerIndex, System.Func<PlacementInfo,bool> func) {
		int cnt = 0;
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			if (info.IsPrimary && info.PlayerIndex == playerIndex) {
				if (func(info)) {
					++cnt;
				}
			}
		}
		return cnt;
	}

	/// <summary>
	/// 配置しているカードの起動しているランドマーク数を取得
	/// </summary>
	public int GetActivatedLandmarkCount() {
		int cnt = CountPlacedCard(info => {
			return info.IsActivated && this.Battle.IsLandmarkCard(info.BattleCardId);
		});
		return cnt;
	}

	/// <summary>
	/// 配置しているカードの起動していないランドマーク数を取得
	/// </summary>
	public int GetFreeLandmarkCount() {
		int cnt = CountPlacedCard(info => {
			return !info.IsActivated && this.Battle.IsLandmarkCard(info.BattleCardId);
		});
		return cnt;
	}

	/// <summary>
	/// 配置しているカードのプレイヤーのランドマーク数を取得
	/// </summary>
	public int GetPlayerLandmarkCount(int playerIndex) {
		int cnt = CountPlacedCard(info => {
			return info.PlayerIndex == playerIndex && this.Battle.IsLandmarkCard(info.BattleCardId);
		});
		return cnt;
	}

	/// <summary>
	/// 配置しているカードのそのプレイヤーが所属するチームのランドマーク数を取得
	/// </summary>
	public int GetTeamLandmarkCount(int playerIndex) {
		int cnt = CountPlacedCard(info => {
			return this.Battle.IsLandmarkCard(info.BattleCardId) && this.Battle.IsSameTeam(info.PlayerIndex, playerIndex);
		});
		return cnt;
	}

	/// <summary>
	/// 配置しているカードのプレイヤーのカードの数（ランドマークは除く）
	/// </summary>
	public int GetPlayerCardCount(int playerIndex) {
		int cnt = CountPlacedCard(info => {
			return info.PlayerIndex == playerIndex && !this.Battle.IsLandmarkCard(info.BattleCardId);
		});
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、指定したカードIDのカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(int cardId, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(card => {
			return card.Id == cardId;
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、プレイヤーの指定したカードIDのカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(int playerIndex, int cardId, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(playerIndex, card => {
			return card.Id == cardId;
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、指定した複数カードIDのカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(int[] cardIds, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(card => {
			return cardIds.Contains(card.Id);
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、プレイヤーの指定した複数カードIDのカードの数を取得
	/// </summary>
	public int GetPlayerCardCount(int playerIndex, int[] cardIds, DiceSimulationUtil sim = null) {
		int cnt = 0;
		cnt = CountPlacedCard(playerIndex, card => {
			return cardIds.Contains(card.Id);
		}, sim);
		return cnt;
	}
	
	/// <summary>
	/// 配置しているカードから、指定したカード種別のカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(CardType type, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(card => {
			return card.Type == type;
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、プレイヤーの指定したカード種別のカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(int playerIndex, CardType type, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(playerIndex, card => {
			return card.Type == type;
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、指定したカードカテゴリのカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(CardCategory category, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(card => {
			return card.Category == category;
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 配置しているカードから、プレイヤーの指定したカードカテゴリのカードの数を取得
	/// </summary>
	public int GetPlacedCardCount(int playerIndex, CardCategory category, DiceSimulationUtil sim = null) {
		int cnt = CountPlacedCard(playerIndex, card => {
			return card.Category == category;
		}, sim);
		return cnt;
	}

	/// <summary>
	/// 強制休業状態のカードの数を取得
	/// </summary>
	public int GetSuspendedCardCount() {
		int count = 0;
		ForEachPlacedCard(pinfo => {
			if (pinfo.IsSuspended) {
				++count;
			}
		});
		return count;
	}

	/// <summary>
	/// プレイヤーの強制休業状態のカードの数を取得
	/// </summary>
	public int GetSuspendedCardCount(int playerIndex) {
		int count = 0;
		ForEachPlacedCard(playerIndex, pinfo => {
			if (pinfo.IsSuspended) {
				++count;
			}
		});
		return count;
	}

	/// <summary>
	/// 強制休業状態のカードか判定
	/// </summary>
	public bool IsSuspendedCard(ulong battleCardId) {
		PlacementInfo info = GetPlacementInfo(battleCardId);
		return (info != null ? info.IsSuspended : false);
	}



	/// <summary>
	/// 手番のプレイヤーを通知
	/// </summary>
	public void SetTurnPlayer(int playerIndex)
	{
		for (int i=0; i<this.PlacementInfoList.Length; ++i) {
			PlacementInfo info = this.PlacementInfoList[i];
			bool active = false;
			BattleCardViewModel battleCard = this.Battle.GetBattleCard(info.BattleCardId);
			if (battleCard != null) {
				// Every slot, wide-card secondaries included, gets the active flag, so all slots
				// of a card show the same state.
				active = this.Battle.IsActiveCard(playerIndex, info.PlayerIndex, info.BattleCardId);
			}
			info.IsActiveTurn = active;
		}
	}





	/// <summary>
	/// ランドマーク配置置き場に配置
	/// </summary>
	public bool PlaceLandmark(Location loc, ulong battleCardId, bool activated) {
		BattleCardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);
		if (battleCard == null) {
			return false;
		}

		// The caller must pass a location where the whole width is on the board; an out-of-range
		// slot comes back null here.
		for (int i=0; i<battleCard.Battle.Width; ++i) {
			PlacementInfo info = GetPlacementInfo(loc + new Location(i, 0));
			info.PlaceLandmark(battleCardId, battleCard.Battle.Width, i, activated);
		}

		return true;
	}

	/// <summary>
	/// ランドマークを起動状態に移動
	/// </summary>
	public bool ActivateLandmark(int playerIndex, ulong battleCardId) {
		Location loc = GetLocation(battleCardId);
		// An unknown card is reported through the assert and then left untouched rather than
		// thrown.
		this.Battle.checkAssert(IsValidLocation(loc));
		if (IsValidLocation(loc)) {
			PlacementInfo primaryInfo = GetPlacementInfo(loc);
			for (int i=0; i<primaryInfo.Width; ++i) {
				PlacementInfo info = GetPlacementInfo(loc + new Location(i, 0));
				info.ActivateLandmark(playerIndex);
			}
			// Activation changes ownership of slots, so combos and area effects are rebuilt at
			// once.
			RefreshCombo();
			RefleshCardPeripheralEffect();
			return true;
		}
		return false;
	}

	/// <summary>
	/// ランドマークを配置置き場に戻す
	/// </summary>
	public bool DeactivateLandmark(ulong battleCardId) {
		Location loc = GetLocation(battleCardId);
		this.Battle.checkAssert(IsValidLocation(loc));
		if (IsValidLocation(loc)) {
			PlacementInfo primaryInfo = GetPlacementInfo(loc);
			for (int i=0; i<primaryInfo.Width; ++i) {
				PlacementInfo info = GetPlacementInfo(loc + new Location(i, 0));
				info.Deactivate();
			}
			RefreshCombo();
			RefleshCardPeripheralEffect();
			return true;
		}
		return false;
	}



	/// <summary>
	/// そのカードをその座標に配置可能か
	/// </summary>
	public bool CanPlaceOnLocation(int playerIndex, ulong battleCardId, Location loc) {
		int totalPrice = 0;
		return CanPlaceOnLocation(playerIndex, battleCardId, loc, out totalPrice);
	}

	/// <summary>
	/// そのカードをその座標に配置可能か
	/// </summary>
	public bool CanPlaceOnLocation(int playerIndex, ulong battleCardId, Location loc, out int totalPrice)
	{
		totalPrice = 0;

		// 行方向にはみ出していないか
		int rowStart = (this.TotalRowCount - this.Battle.Settings.MapRow) / 2;
		int rowIndex =  loc.RowIndex - rowStart;
		if (rowIndex < 0 || this.Battle.Settings.MapRow <= rowIndex) {
			return false;
		}

		// 最初のカードのDiceValueが有効か
		BattleCardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);
		// The card's own price is added before any rejection, so a false result can still leave a
		// non-zero totalPrice.
		totalPrice += battleCard.BattlePrice;
		// DiceValue, not DiceValueIndex, is compared to the card's range; only the leftmost slot
		// has to fall inside it, and a wide card may extend past DiceValueMax.
		if (battleCard.Battle.DiceValueMin > loc.DiceValue || loc.DiceValue > battleCard.Battle.DiceValueMax) {
			return false;
		}

		for (int i=0; i<battleCard.Battle.Width; ++i) {
			Location loc2 = loc + new Location(i, 0);

			// 列方向にはみ出していないか
			if (this.Battle.Settings.MapWidth <= loc2.DiceValueIndex) {
				return false;
			}

			// 置こうとしている座標に配置阻害効果が発生しているか
			if (IsBlockActivatingCardByPeripheralEffect(loc2)) {
				return false;
			}
		}

		// 置こうとしているカード位置に配置済みカードが存在しないか
		List<PlacementInfo> overlapList = GetOverlapPlacementInfoList(battleCardId, loc);
		// Each overwritten card adds its buyout price to the total, so placing one card over two
		// paid cards costs the base price plus both buyouts.
		if (overlapList != null && overlapList.Count > 0) {
			for (int i=0; i<overlapList.Count; ++i) {
				PlacementInfo info = overlapList[i];
				BattleCardViewModel overlapCard = this.Battle.GetBattleCard(info.BattleCardId);
				if (overlapCard != null) {
					// 建て替えを許可していなかったら不可
					if ( ! this.Battle.IsStageCardBuyoutEnabled) {
						return false;
					}
					// 建て替えられないカードだったら不可
					if ( ! overlapCard.IsOverwritable) {
						return false;
					}
					// 建て替えカードの建て替え費用が-1だったら不可
					if (overlapCard.BattleBuyoutPrice < 0) {
						return false;
					}
					// 建て替えカードが周辺効果に置く建て替えブロックにあたっていたら不可
					if (IsBlockOverwriteCardByPeripheralEffect(info.Location)) {
						return false;
					}
					// 建て替えカードがマジックの影響を受けていたら不可
					if (this.Battle.Players[info.PlayerIndex].IsBlockOverwriteCardByMagicEffect(info.BattleCardId)) {
						return false;
					}
					// ランドマークの効果で建て替えが禁止されていたら不可
					if (this.Battle.LandmarkEffect.DisableFacilityOverwrite) {
						return false;
					}
					totalPrice += overlapCard.BattleBuyoutPrice;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// そのカードをその座標に配置した時、上書きになる配置済みカードをリスト化
	/// </summary>
	public List<PlacementInfo> GetOverlapPlacementInfoList( ulong battleCardId, Location loc ) {
		List<PlacementInfo> liResult = null;

		// 置こうとしているカード位置に配置済みカードが存在しないか
		BattleCardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);
		for (int i=0; i<battleCard.Battle.Width; ++i) {
			Location loc2 = loc + new Location(i, 0);
			if (loc2.DiceValueIndex < this.Battle.Settings.MapWidth) {
				// The primary slot is looked up so that covering only the right half of a wide
				// card still finds the whole card.
				PlacementInfo overlapInfo = GetPrimaryPlacementInfo(loc2);
				// Only slots holding a card id above zero count as an overlap; a wide card
				// spanning several target slots is listed once because its primary slot is
				// de-duplicated.
				if (overlapInfo != null && overlapInfo.BattleCardId > 0) {
					if (liResult == null) {
						liResult = new List<PlacementInfo>();
					}
					if ( ! liResult.Contains(overlapInfo)) {
						liResult.Add(overlapInfo);
					}
				}
			}
		}
		return liResult;
	}

	/// <summary>
	/// そのカードをその座標に配置
	/// </summary>
	public int PlacePlayerCard(int playerIndex, ulong battleCardId, Location loc) {
		if ( ! CanPlaceOnLocation(playerIndex, battleCardId, loc)) {
			return -1;
		}

		CardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);
		for (int i=0; i<battleCard.Battle.Width; ++i) {
			PlacementInfo info = GetPlacementInfo(loc + new Location(i, 0));
			info.PlacePlayerCard(playerIndex, battleCardId, battleCard.Battle.Width, i);
		}

		RefreshCombo();
		RefleshCardPeripheralEffect();

		return loc.RowIndex;
	}

	/// <summary>
	/// そのカードを座標から削除
	/// </summary>
	public bool RemovePlayerCard(ulong battleCardId) {
		PlacementInfo primaryInfo = GetPlacementInfo(battleCardId);
		if (primaryInfo == null) {
			return false;
		}

		// The width is read once from the primary slot before clearing, since RemovePlayerCard may
		// reset it.
		for (int i=0,iMax=primaryInfo.Width; i<iMax; ++i) {
			PlacementInfo info = GetPlacementInfo(primaryInfo.Location + new Location(i, 0));
			info.RemovePlayerCard();
		}

		// The rebuild follows removal so neighbours lose combos and area effects that came from
		// this card.
		RefreshCombo();
		RefleshCardPeripheralEffect();

		return true;
	}

	/// <summary>
	/// そのカードを座標で強制休業させる
	/// </summary>
	public bool SuspendPlayerCard( ulong battleCardId ) {
		PlacementInfo primaryInfo = GetPlacementInfo(battleCardId);
		if (primaryInfo == null) {
			return false;
		}
		// Suspending an already suspended card or a landmark reports false and changes nothing.
		if (primaryInfo.IsSuspended) {
			return false;
		}
		if (this.Battle.IsLandmarkCard(battleCardId)) {
			return false;
		}

		for (int i=0,iMax=primaryInfo.Width; i<iMax; ++i) {
			PlacementInfo info = GetPlacementInfo(primaryInfo.Location + new Location(i, 0));
			info.IsSuspended = true;
		}

		return true;
	}

	/// <summary>
	/// 指定プレイヤーの全カードを強制休業させる
	/// </summary>
	public bool SuspendAllPlayerCard(int playerIndex, out List<ulong> cardIds) {
		cardIds = new List<ulong>();
		bool ret = false;
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				PlacementInfo primaryInfo = this.PlacementInfoTable[diceValueIndex][rowIndex];
				// Every slot is visited, but the loop marks a whole card's width at once;
				// secondary slots that follow are then skipped as already suspended.
				if (primaryInfo == null) { continue; }
				if (primaryInfo.IsSuspended) { continue; }
				if (primaryInfo.PlayerIndex != playerIndex) { continue; }
				if (this.Battle.IsLandmarkCard(primaryInfo.BattleCardId)) { continue; }
				cardIds.Add(primaryInfo.BattleCardId);
				for (int i=0,iMax=primaryInfo.Width; i<iMax; ++i) {
					PlacementInfo info = GetPlacementInfo(primaryInfo.Location + new Location(i, 0));
					info.IsSuspended = true;
				}
			}
		}
		// The return value stays false even when cards were suspended; callers see the result
		// through cardIds.
		return ret;
	}

	/// <summary>
	/// 指定プレイヤーの指定種別のカードを強制休業させる
	/// </summary>
	public bool SuspendAllPlayerCard(int playerIndex, CardType type, out List<ulong> cardIds) {
		cardIds = new List<ulong>();
		bool ret = false;
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				PlacementInfo primaryInfo = this.PlacementInfoTable[diceValueIndex][rowIndex];
				if (primaryInfo == null) { continue; }
				if (primaryInfo.IsSuspended) { continue; }
				if (primaryInfo.PlayerIndex != playerIndex) { continue; }
				if (this.Battle.IsLandmarkCard(primaryInfo.BattleCardId)) { continue; }
				if (this.Battle.GetBattleCard(primaryInfo.BattleCardId).Type != type) { continue; }
				cardIds.Add(primaryInfo.BattleCardId);
				for (int i=0,iMax=primaryInfo.Width; i<iMax; ++i) {
					PlacementInfo info = GetPlacementInfo(primaryInfo.Location + new Location(i, 0));
					info.IsSuspended = true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 強制休業解除させる
	/// </summary>
	public bool ResumePlayerCard( ulong battleCardId ) {
		PlacementInfo primaryInfo = GetPlacementInfo(battleCardId);
		if (primaryInfo == null) {
			return false;
		}
		if ( ! primaryInfo.IsSuspended) {
			return false;
		}
		if (this.Battle.IsLandmarkCard(battleCardId)) {
			return false;
		}

		for (int i=0,iMax=primaryInfo.Width; i<iMax; ++i) {
			PlacementInfo info = GetPlacementInfo(primaryInfo.Location + new Location(i, 0));
			info.IsSuspended = false;
		}

		return true;
	}

	/// <summary>
	/// 全プレイヤーの全カードを強制休業解除させる
	/// </summary>
	public bool ResumeAllPlayerCard() {
		bool ret = false;
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				if (this.PlacementInfoTable[diceValueIndex][rowIndex].IsSuspended) {
					this.PlacementInfoTable[diceValueIndex][rowIndex].IsSuspended = false;
					ret = true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 指定プレイヤーの全カードを強制休業解除させる
	/// </summary>
	public bool ResumeAllPlayerCard(int playerIndex, out List<ulong> cardIds) {
		cardIds = new List<ulong>();
		bool ret = false;
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				if (this.PlacementInfoTable[diceValueIndex][rowIndex].PlayerIndex == playerIndex
					&& this.PlacementInfoTable[diceValueIndex][rowIndex].IsSuspended) {
					this.PlacementInfoTable[diceValueIndex][rowIndex].IsSuspended = false;
					// Each slot is cleared on its own, but only the primary slot adds the card id,
					// so a wide card is listed once.
					if (this.PlacementInfoTable[diceValueIndex][rowIndex].IsPrimary) {
						cardIds.Add(this.PlacementInfoTable[diceValueIndex][rowIndex].BattleCardId);
					}
					ret = true;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 指定したカードを配置できる座標を取得
	/// </summary>
	public Location GetPlaceableLocation(ulong battleCardId) {
		if (!BattleContext.IsValidBattleCardId(battleCardId)) {
			return Location.InvalidLocation;
		}

		CardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);

		int diceValueIndexMin = battleCard.Battle.DiceValueMin - 1;
		int diceValueIndexMax = battleCard.Battle.DiceValueMax - 1;

		int width = battleCard.Battle.Width;

		Location loc = GetPlaceableLocation(diceValueIndexMin, diceValueIndexMax, width);

		return loc;
	}

	/// <summary>
	/// 指定した範囲に配置できる座標を取得
	/// </summary>
	public Location GetPlaceableLocation(int diceValueIndexMin, int diceValueIndexMax, int width) {
		// 置けるところを探索
		int rowStart = (this.TotalRowCount - this.Battle.Settings.MapRow) / 2;
		int rowMax = this.Battle.Settings.MapRow;
		Location loc = Location.InvalidLocation;
		// Search order is lowest dice column first, then top playable row, so the first fit found
		// is deterministic.
		for (int i=diceValueIndexMin; i<=diceValueIndexMax; ++i) {
			for (int n=0; n<rowMax; ++n) {
				loc = new Location(i, n + rowStart);
				for (int j=0; j<width; ++j) {
					Location tmp = loc + new Location(j, 0);
					if (!IsFreeSpace(tmp) || IsBlockActivatingCardByPeripheralEffect(tmp)) {
						loc = Location.InvalidLocation;
						break;
					}
				}

				if (loc.IsValid) {
					break;
				}
			}
			if (loc.IsValid) {
				break;
			}
		}

		return loc;
	}

	/// <summary>
	/// 指定したカードを配置できそうな座標を取得
	/// </summary>
	public Location GetPlaceableLocation(int playerIndex, ulong battleCardId) {
		if ( ! BattleContext.IsValidBattleCardId(battleCardId)) {
			return Location.InvalidLocation;
		}

		int playerCoin = this.Battle.Players[playerIndex].Coin;

		CardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);

		int diceValueIndexMin = battleCard.Battle.DiceValueMin - 1;
		int diceValueIndexMax = battleCard.Battle.DiceValueMax - 1;

		int width = battleCard.Battle.Width;

		int rowStart = (this.TotalRowCount - this.Battle.Settings.MapRow) / 2;
		int rowMax = this.Battle.Settings.MapRow;
		Location loc = Location.InvalidLocation;
		for (int i=diceValueIndexMin; i<=diceValueIndexMax; ++i) {
			for (int n=0; n<rowMax; ++n) {
				loc = new Location(i, n + rowStart);

				Location loc2 = loc;
				int totalPrice = 0;
				// A spot is accepted only if placement is legal and the player can pay the full
				// cost, buyouts included.
				if ( ! CanPlaceOnLocation(playerIndex, battleCardId, loc2, out totalPrice)) {
					loc = Location.InvalidLocation;
				}

				if (playerCoin < totalPrice) {
					loc = Location.InvalidLocation;
				}

				if (loc.IsValid) {
					break;
				}
			}

			if (loc.IsValid) {
				break;
			}
		}

		return loc;
	}

	/// <summary>
	/// 指定したカードを配置できる座標を取得
	/// </summary>
	public Location GetRandomPlaceableLocation(ulong battleCardId, int diceValueIndexLimitMin = -1, int diceValueIndexLimitMax = -1) {
		if (!BattleContext.IsValidBattleCardId(battleCardId)) {
			return Location.InvalidLocation;
		}

		CardViewModel battleCard = this.Battle.GetBattleCard(battleCardId);

		int diceValueIndexMin = battleCard.Battle.DiceValueMin - 1;
		int diceValueIndexMax = battleCard.Battle.DiceValueMax - 1;
		int width = battleCard.Battle.Width;

		if (diceValueIndexLimitMin >= 0) {
			// A lower limit raises the start column only as far as still lets a wide card reach
			// the limit; e.g. width 2 with limit 5 starts the search at 4.
			if (diceValueIndexMin + (width-1) < diceValueIndexLimitMin) {
				diceValueIndexMin = diceValueIndexLimitMin - (width-1);
			}
		}
		if (diceValueIndexLimitMax >= 0) {
			if (diceValueIndexMax > diceValueIndexLimitMax) {
				diceValueIndexMax = diceValueIndexLimitMax;
			}
		}

		// The shared work list is reused between calls to avoid allocation, so the result must be
		// read before the next call.
		locListWork.Clear();

		int rowStart = (this.TotalRowCount - this.Battle.Settings.MapRow) / 2;
		int rowMax = this.Battle.Settings.MapRow;
		Location loc = Location.InvalidLocation;
		for (int i=diceValueIndexMin; i<=diceValueIndexMax; ++i) {
			for (int n=0; n<rowMax; ++n) {
				loc = new Location(i, n + rowStart);
				for (int j=0; j<width; ++j) {
					Location tmp = loc + new Location(j, 0);
					if (!IsFreeSpace(tmp) || IsBlockActivatingCardByPeripheralEffect(tmp)) {
						loc = Location.InvalidLocation;
						break;
					}
				}

				if (loc.IsValid) {
					locListWork.Add(loc);
				}
			}
		}

		if (locListWork.Count > 0) {
			// ランダムで座標を返す
			int index = this.Battle.RandomInt(0, locListWork.Count);
			return locListWork[index];
		}

		return Location.InvalidLocation;
	}




	/// <summary>
	/// コンボの再計算
	/// </summary>
	public void RefreshCombo() {
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				PlacementInfo info = this.PlacementInfoTable[diceValueIndex][rowIndex];
				info.ComboCount = 0;
				info.ComboId = 0;
			}
		}

		// Combo ids start at 1 because 0 is the reset value meaning "not in any combo"; each flood
		// fill below takes the next id.
		int comboId = 1;
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				PlacementInfo baseInfo = this.PlacementInfoTable[diceValueIndex][rowIndex];
				// Empty slots have a negative PlayerIndex and never join or start a combo.
				if (baseInfo.PlayerIndex < 0) {
					continue;
				}
				// A slot already reached by an earlier flood fill belongs to that group and must
				// not start a new one.
				if (baseInfo.ComboCount > 0) {
					continue;
				}

				// Breadth-first flood fill over same-team neighbours, using the shared work list
				// as the queue; slots are appended while the loop runs, so the loop bound grows
				// with it.
				this.placementInfoListWork.Clear();
				this.placementInfoListWork.Add(baseInfo);
				int comboCount = 0;
				for (int i=0; i<this.placementInfoListWork.Count; ++i) {
					PlacementInfo info = this.placementInfoListWork[i];
					Location loc = info.Location;
					// A slot can be queued twice before it is visited; the ComboCount marker set
					// on the first visit makes the second entry a no-op.
					if (info.ComboCount > 0) {
						continue;
					}
					info.ComboCount = 1;
					// Only the primary slot of a multi-width card counts, so a width-2 card
					// touching one width-1 card gives a combo of 2, not 3.
					if (info.WidthIndex == 0) {
						++comboCount;
					}

					// 左
					Location offset = new Location(-1, 0);
					PlacementInfo rel = GetPlacementInfo(loc+offset);
					if (rel != null && rel.ComboCount == 0 && this.Battle.IsSameTeam(info.PlayerIndex, rel.PlayerIndex)) {
						this.placementInfoListWork.Add(rel);
					}

					// 右
					offset = new Location(1, 0);
					rel = GetPlacementInfo(loc+offset);
					if (rel != null && rel.ComboCount == 0 && this.Battle.IsSameTeam(info.PlayerIndex, rel.PlayerIndex)) {
						this.placementInfoListWork.Add(rel);
					}

					// 上
					offset = new Location(0, -1);
					rel = GetPlacementInfo(loc+offset);
					if (rel != null && rel.ComboCount == 0 && this.Battle.IsSameTeam(info.PlayerIndex, rel.PlayerIndex)) {
						this.placementInfoListWork.Add(rel);
					}

					// 下
					offset = new Location(0, 1);
					rel = GetPlacementInfo(loc+offset);
					if (rel != null && rel.ComboCount == 0 && this.Battle.IsSameTeam(info.PlayerIndex, rel.PlayerIndex)) {
						this.placementInfoListWork.Add(rel);
					}
				}
				// Every queued slot, including duplicates and the non-primary slots of wide cards,
				// gets the group's final count, so any slot reports the size of its whole group.
				for (int i=0; i<this.placementInfoListWork.Count; ++i) {
					this.placementInfoListWork[i].ComboCount = comboCount;
					this.placementInfoListWork[i].ComboId = comboId;
				}
				++comboId;
			}
		}

		// Players are notified only after every group has its final count and id.
		this.Battle.NoticeRefleshComboForPlayers();
	}

	/// <summary>
	/// 指定したプレイヤーの最大コンボ数を返却
	/// </summary>
	public int GetMaximumComboCount(int playerIndex) {
		int maxCombo = 0;
		for (int i=0; i<this.PlacementInfoTable.Length; ++i) {
			for (int j=0; j<this.PlacementInfoTable[i].Length; ++j) {
				PlacementInfo val = this.PlacementInfoTable[i][j];
				if (val.PlayerIndex == playerIndex && maxCombo < val.ComboCount) {
					maxCombo = val.ComboCount;
				}
			}
		}
		return maxCombo;
	}




	
	/// <summary>
	/// カードの周辺効果を即時に反映させる
	/// </summary>
	public void RefleshCardPeripheralEffect() {
		// All peripheral effects are rebuilt from scratch: the first pass clears every cell and
		// the second re-adds effects from the cards placed now, so removed or deactivated cards
		// leave nothing behind.
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				if (this.PeripheralEffectTable[diceValueIndex][rowIndex] != null) {
					this.PeripheralEffectTable[diceValueIndex][rowIndex].Reset();
				}
			}
		}
		for (int diceValueIndex=0; diceValueIndex<this.PlacementInfoTable.Length; ++diceValueIndex) {
			for (int rowIndex=0; rowIndex<this.PlacementInfoTable[diceValueIndex].Length; ++rowIndex) {
				PlacementInfo info = this.PlacementInfoTable[diceValueIndex][rowIndex];
				// Effects are taken once per card, from its primary slot; the card's width then
				// spreads them across the area.
				if (info.IsFree || !info.IsPrimary) {
					continue;
				}

				CardViewModel card = this.Battle.GetBattleCard(info.BattleCardId);
				CardEffectData cardEffect = card.Battle.Effect;
				CardEffectParam param = card.Battle.EffectParam;

				// 効果が設定されていないカードは除外
				if (cardEffect.PeripheralEffect == CardPeripheralEffect.None) {
					continue;
				}

				// 効果をもつランドマークは起動中のみ有効
				if (card.IsLandmarkCard) {
					if ( ! info.IsActivated) {
						continue;
					}
				}

				// カードそのものの配置座標に対して範囲指定で周りに影響を及ぼす
				AddPeripheralEffectInArea(diceValueIndex, rowIndex, info.Width, cardEffect, param, info.BattleCardId);
			}
		}
	}

	/// <summary>
	/// 周辺効果の範囲外へのはみ出しエラーをケアしつつ、指定の方法で職場への影響を記録する
	/// </summary>
	void AddPeripheralEffectInArea(int diceValueIndex, int rowIndex, int width, CardEffectData effect, CardEffectParam effectParam, ulong battleCardId) {
		// The location is reused as a cursor; each case sets both coordinates before each add, and
		// out-of-board cells are dropped later in AddPeripheralEffect.
		Location loc = new Location();

		switch (effect.PeripheralEffectArea) {
		case CardPeripheralEffectArea.None:
			// 範囲が指定されていない場合は、自分自身に適用
			break;
		case CardPeripheralEffectArea.Adjacent:
			// カードの前後（縦×４）に効果を及ぼす
			loc.DiceValueIndex = diceValueIndex - 1;
			loc.RowIndex = rowIndex;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);

			// For a width-2 card at (3, r) this covers (3, r±1) and (4, r±1); the side cells are
			// (2, r) and (5, r), giving 2 + 2*width cells in all.
			for (int i=0; i<width; ++i) {
				loc.DiceValueIndex = diceValueIndex + i;
				loc.RowIndex = rowIndex + 1;
				AddPeripheralEffect(loc, effect, effectParam, battleCardId);
				loc.RowIndex = rowIndex - 1;
				AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			}

			loc.DiceValueIndex = diceValueIndex + width;
			loc.RowIndex = rowIndex;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			break;

		case CardPeripheralEffectArea.Surroundings:
			// カードの周囲８方向に効果を及ぼす
			loc.DiceValueIndex = diceValueIndex - 1;
			loc.RowIndex = rowIndex + 1;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			loc.RowIndex = rowIndex;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			loc.RowIndex = rowIndex - 1;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);

			// The corner cells come from the side columns above and below, so the ring is 2*width
			// + 6 cells.
			for (int i=0; i<width; ++i) {
				loc.DiceValueIndex = diceValueIndex + i;
				loc.RowIndex = rowIndex + 1;
				AddPeripheralEffect(loc, effect, effectParam, battleCardId);
				loc.RowIndex = rowIndex - 1;
				AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			}

			loc.DiceValueIndex = diceValueIndex + width;
			loc.RowIndex = rowIndex + 1;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			loc.RowIndex = rowIndex;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			loc.RowIndex = rowIndex - 1;
			AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			break;

		case CardPeripheralEffectArea.SameRow:
			// カードが[1-2-3-4-        ][5][6]の位置に配置されている場合は、[1-2-3-4-5-6]に効果を及ぼす
			loc.RowIndex = rowIndex;
			// Cells the card itself covers are skipped here; they are reached only through the
			// self-targeting branch below.
			for (int i=0; i<this.Battle.Settings.MapWidth; ++i) {
				// Example: a width-2 card at index 4 on a 6-wide map affects indices 0-3 and skips
				// 4 and 5.
				if (i < diceValueIndex || diceValueIndex+width-1 < i) {
					loc.DiceValueIndex = i;
					AddPeripheralEffect(loc, effect, effectParam, battleCardId);
				}
			}
			break;
		}

		// 自身に及ぼす効果の場合は
		if (effect.PeripheralEffectArea.IsTargetingMySelf()) {
			// カード性自体にも効果を及ぼす
			loc.RowIndex = rowIndex;
			for (int i=0; i<width; ++i) {
				loc.DiceValueIndex = diceValueIndex + i;
				AddPeripheralEffect(loc, effect, effectParam, battleCardId);
			}
		}
	}

	/// <summary>
	/// 指定した座標に、効果の種類に応じた周辺効果を登録する
	/// </summary>
	void AddPeripheralEffect(Location loc, CardEffectData effect, CardEffectParam param, ulong battleCardId) {
		// 配置できる座標外だった場合は抜ける
		if (!IsValidLocation(loc)) {
			return;
		}

		// 生成
		if (this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] == null) {
			this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] = new CardPeripheralEffectModel();
		}

		// 効果別に適した登録メソッドを使用する
		switch (effect.PeripheralEffect) {
		case CardPeripheralEffect.IncomeBonusOfCardCategory:
			for (int i=0; i<param.Categories.Length; ++i) {
				if (param.Categories[i] != CardCategory.None) {
					// Every listed category gets the same bonus value, Values[0]; None entries in
					// the list are skipped.
					this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].AddIncomeBonus(
						param.Categories[i],
						param.Values[0],
						battleCardId
					);
				}
			}
			break;

		case CardPeripheralEffect.IncomeBonusOfCardType:
			for (int i=0; i<param.Types.Length; ++i) {
				if (param.Types[i] != CardType.None) {
					this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].AddIncomeBonus(
						param.Types[i],
						param.Values[0],
						battleCardId
					);
				}
			}
			break;

		case CardPeripheralEffect.BlockActivatingCard:
			this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].SetBlockActivatingCard(true);
			break;

		case CardPeripheralEffect.BlockOverwriteCard:
			this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].SetBlockOverwriteCard(true);
			break;

		case CardPeripheralEffect.BlockSelectingMagicTarget:
			this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].SetBlockSelectingMagicTarget(true);
			break;
		}
	}

	/// <summary>
	/// 指定の座標（その配置座標に位置するカードのカード種別）が周辺効果の影響を受けて入手するコインのルールリストを返却
	/// </summary>
	public List<CardPeripheralEffectItemModel> GetIncomePeripheralEffectOfCardType( Location loc, CardType type ) {
		// Returns null both off the board and where no effect was ever registered.
		if (!IsValidLocation(loc) || this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] == null) {
			return null;
		}
		return this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].GetIncomePeripheralEffectOfCardType(type);
	}

	/// <summary>
	/// 指定の座標（その配置座標に位置するカードのカードカテゴリ）が周辺効果の影響を受けて入手するコインのルールリストを返却
	/// </summary>
	public List<CardPeripheralEffectItemModel> GetIncomePeripheralEffectOfCardCategory( Location loc, CardCategory category ) {
		if (!IsValidLocation(loc) || this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] == null) {
			return null;
		}
		return this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].GetIncomePeripheralEffectOfCardCategory(category);
	}

	/// <summary>
	/// 指定の配置座標（その配置座標に新規カードを配置）が周辺効果の影響を受けて配置阻害を受けているか判定
	/// </summary>
	public bool IsBlockActivatingCardByPeripheralEffect( Location loc ) {
		// A cell with no effect never blocks, so off-board and untouched cells read as allowed.
		if (!IsValidLocation(loc) || this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] == null) {
			return false;
		}
		return this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].IsBlockActivatingCard();
	}

	/// <summary>
	/// 指定の配置座標（その配置座標に新規カードを配置）が周辺効果の影響を受けて建て替え阻害を受けているか判定
	/// </summary>
	public bool IsBlockOverwriteCardByPeripheralEffect( Location loc ) {
		if (!IsValidLocation(loc) || this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] == null) {
			return false;
		}
		return this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].IsBlockOverwriteCard();
	}

	/// <summary>
	/// 指定の配置座標（その配置座標に新規カードを配置）が周辺効果の影響を受けてマジックのターゲット阻害を受けているか判定
	/// </summary>
	public bool IsBlockSelectingMagicTargetByPeripheralEffect( Location loc ) {
		if (!IsValidLocation(loc) || this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex] == null) {
			return false;
		}
		return this.PeripheralEffectTable[loc.DiceValueIndex][loc.RowIndex].IsBlockSelectingMagicTarget();
	}
}

} // namespace
