/*
 * Holds the plain state of a battle: a Stage whose PlacementTable is a grid indexed first by dice
 * value and then by row, and one PlayerModel per seat. The sized constructor fills every slot of
 * both arrays with a fresh object, so later code can read fields without null checks. The
 * parameterless constructor leaves Players and Stage null. The static Verify methods chain from
 * BattleModel down through PlayerModel, StageModel and PlacementInfoModel, and each compares only
 * some fields, so two battles can pass Verify while other fields differ.
 */
using System.Collections.Generic;

namespace Machikoro.Battle
{
	public class BattleModel
	{
		public int RandCount;
		public int Round;
		public int ContinuousTurnCount;
		public int StartPlayerIndex;
		public int PlayerOrderIndex;
		/// <summary>
		/// -1 means no winner has been set yet; Verify compares it along with the other counters.
		/// </summary>
		public int WinnerPlayerIndex = -1;
		public PlayerModel[] Players;
		public StageModel Stage;

		public BattleModel ()
		{
		}

		public BattleModel (int playerCount, int diceValueCount, int rowCount)
		{
			this.Stage = new StageModel ();
			this.Stage.PlacementTable = new PlacementInfoModel[diceValueCount][];
			for (int i = 0; i < diceValueCount; i++)
			{
				this.Stage.PlacementTable[i] = new PlacementInfoModel[rowCount];
				for (int j = 0; j < rowCount; j++)
				{
					this.Stage.PlacementTable [i] [j] = new PlacementInfoModel ();
				}
			}
			this.Players = new PlayerModel[playerCount];
			for (int i = 0; i < playerCount; i++)
			{
				this.Players [i] = new PlayerModel ();
			}
		
		}
		
		/// <summary>
		/// Returns false at the first mismatch. It loops over a's player count and a's table shape,
		/// so b must have at least as many players and rows as a. StartPlayerIndex is not compared.
		/// </summary>
		public static bool Verify(BattleModel a, BattleModel b) {
			if (a.RandCount != b.RandCount || a.Round != b.Round || a.ContinuousTurnCount != b.ContinuousTurnCount
			    || a.PlayerOrderIndex != b.PlayerOrderIndex || a.WinnerPlayerIndex != b.WinnerPlayerIndex) {
				return false;
			}
			for(int i = 0; i < a.Players.Length; ++i) {
				if (!PlayerModel.Verify (a.Players[i], b.Players[i])) {
					return false;
				}
			}
			if (!StageModel.Verify (a.Stage, b.Stage)) {
				return false;
			}
			return true;
		}
	}	
	
	public class PlayerModel
	{
		public int Coin;
		public int FixedPlacement;
		public int RestTurns;
		public int TotalIncomeCoin;
		public int MaximumComboCount;
		public int FacilityOverwriteCount;
		public int MaximumIncomeCoin;
		public int MaximumOwnCoin;
		/// <summary>
		/// Starts at int.MaxValue so that the first observed coin value becomes the minimum.
		/// </summary>
		public int MinimumOwnCoin = int.MaxValue;
		
		public List<ulong> Cards;
		public List<ulong> CardsInTalon;
		public List<ulong> DrawnCards; // 山札から引いた場合
		public List<ulong> CardsInCemetery;
		public ulong HelperCard;
		public ulong AdditonalCard;
		public bool IsDrawAdditionalCard;
		public ulong BlockingTurnCardBattleCardId;
		public ulong BlockingTurnLandmarkBattleCardId;
		public ulong AdditionalTurnBattleCardId;
		public List<int> BattleItems = new List<int>();
		public List<int> InvokedBattleItems = new List<int>();
		public int AiId;
		public bool IsAutoPlay;
		public bool IsMagicCardUsed;
		/// <summary>
		/// Holds one counter per index, with 12 slots.
		/// </summary>
		public int[] DiceValueCount = new int[12];
		public MagicEffectInfoModel[] MagicEffects = new MagicEffectInfoModel[0];
		public List<int> UsedCharacterCardIds = new List<int>();

		/// <summary>
		/// Compares only Coin and FixedPlacement; the card lists, items and statistics are not
		/// compared.
		/// </summary>
		public static bool Verify(PlayerModel a, PlayerModel b) {
			return a.Coin == b.Coin && a.FixedPlacement == b.FixedPlacement;
		}

		/// <summary>
		/// Stores Coin XOR key in _C, and CheckCoin must later be called with the same key.
		/// Example: Coin 5 with key 3 gives _C 6, and 6 XOR 3 gives back 5.
		/// </summary>
		public void UpdateCoin(int key) {
			_C = Coin ^ key;
		}

		/// <summary>
		/// If Coin no longer equals _C XOR key, _F is set to ~key only while it is still 0, so the
		/// first mismatch is the one kept. Coin is set back to the stored value only when
		/// DynamicConfig.RevertsCoin is on.
		/// </summary>
		public void CheckCoin(int key) {
			if (Coin != (_C ^ key)) {
				if (_F == 0) {
					_F = ~key;
				}
				if (DynamicConfig.RevertsCoin) {
					Coin = _C ^ key;
				}
			}
		}

		public int _C;
		public int _F;
		
	}
	
	public class StageModel
	{
		public PlacementInfoModel[][] PlacementTable;

		/// <summary>
		/// Returns false at the first placement pair that differs.
		/// </summary>
		public static bool Verify(StageModel a, StageModel b) {
			for (int d = 0; d < a.PlacementTable.Length; ++d) {
				for (int i = 0; i < a.PlacementTable[d].Length; ++i) {
					if (!PlacementInfoModel.Verify(a.PlacementTable[d][i], (b.PlacementTable[d][i]))) {
						return false;
					}
				}
			}
			return true;
		}
	}
	
	//  1種類のカードをDiceValueCount種類の目（例 : 目が3,5の場合は2種類）だけ並べて1つの配置を形成
	public class PlacementInfoModel
	{
		public int PlayerIndex = -1; // 配置所有者 
		public ulong BattleCardId;
		/// 配置の横幅。自縦配置時は目の種類数と一致。
		public int Width; // 表示と配置処理に使用
		/// 縦配置の横幅のインデックス。(例：Width=1のインデックス)。
		public int WidthIndex; // 表示と配置処理に使用
		public bool IsSuspended;
		
		public static bool Verify(PlacementInfoModel a, PlacementInfoModel b) {
			// Width and WidthIndex are layout values and are not compared.
			return a.PlayerIndex == b.PlayerIndex && a.BattleCardId == b.BattleCardId && a.IsSuspended == b.IsSuspended;
		}
	}
	
	public class MagicEffectInfoModel
	{
		public int InvokedPlayerIndex;
		public int RestTurnCount;
		public ulong BattleCardId;
		public ulong TargetBattleCardId;
	}
	
	public class MagicEffectModelForCard
	{
		public int IncomeRate;  		// 変化量
		public bool Barrier;       		// 施設移動防止 買収または効果による移動を防ぐ
		public bool CantOverwrite;      // このカードを上書きできない
	}
}
