using Machikoro.Model;
using Sound;
using System;

namespace Machikoro
{
	/// <summary>
	/// カードビューモデル.
	/// </summary>
	public class CardViewModel
	{
		protected CardDatabase CardDb { get; set; }
		protected CardModel Model { get; set; }
		protected CardData Data { get; set; }

		/// <summary>
		/// カードに紐づいているレベル情報.
		/// </summary>
		public CardLevelParam LevelParam { get; private set; }
		/// <summary>
		/// 最大レベル.
		/// </summary>
		public int MaxLevel { get; private set; }
		/// <summary>
		/// カード情報.
		/// </summary>
		public CardInfo CardInfo { get; private set; }
		/// <summary>
		/// 属性進化用.
		/// </summary>
		public CardCharaAdvanceData AwakenData { get; private set; }
		/// <summary>
		/// カードのSE.
		/// </summary>
		public BldSeId SeId { get; private set; }
		
		#region Mutables
		
		/// <summary>
		/// 固有カードID.
		/// </summary>
		public ulong UniqueId { get { return Model.id; } }
		/// <summary>
		/// カードID.
		/// </summary>
		public int Id { get { return Model.card_id; } }
		/// <summary>
		/// 経験値.
		/// </summary>
		public int TotalExp { get { return Model.exp; } }
		/// <summary>
		/// レベル.
		/// </summary>
		public int ModelLevel { get { return Model.level; } }
		/// <summary>
		/// 新規獲得フラグ.
		/// </summary>
		public bool IsNew {
			get {
				return Model.new_flg;
			}
			set {
				Model.new_flg = value;
			}
		}
		/// <summary>
		/// 新規獲得フラグが表示上も解除したかどうかのフラグ.
		/// </summary>
		public bool NewRemoved { get; set; }
		/// <summary>
		/// お気に入りフラグ.
		/// </summary>
		public bool IsFavorite {
			get {
				return Model.protected_flg;
			}
			set {
				Model.protected_flg = value;
			}
		}
		/// <summary>
		/// 進化率.
		/// </summary>
		public float AwakenRate { get { return Model.exp / 100f; } }

		/// <summary>
		/// 現在のレベルで獲得した経験値.
		/// </summary>
		public int CurrentExp { get; private set; }
		/// <summary>
		/// レベルアップに必要な量.
		/// </summary>
		public int NextExp { get; private set; }
		/// <summary>
		/// レベル.
		/// </summary>
		public int Level { get; private set; }
		/// <summary>
		/// 収入
		/// </summary>
		public int Income { get; private set; }
		/// <summary>
		/// 売却金額
		/// </summary>
		public int SellPrice { get; private set; }
		/// <summary>
		/// バトル効果.
		/// </summary>
		public string BattleHelp { get; private set; }

		#endregion

		#region Immutables

		/// <summary>
		/// Beehive上の資源ID.
		/// </summary>
		public string Bid { get { return Data.Bid; } }
		/// <summary>
		/// なまえ.
		/// </summary>
		public string Name { get { return Data.Name; } }
		/// <summary>
		/// 名前（派生）.
		/// </summary>
		public string SubName { get { return Data.SubName; } }
		/// <summary>
		/// 名前（はっきり名前).
		/// </summary>
		public string FullName { get { return Data.FullName; } }
		/// <summary>
		/// タイプ.
		/// </summary>
		public CardType Type { get { return Data.Type; } }
		/// <summary>
		/// カテゴリ.
		/// </summary>
		public CardCategory Category { get { return Data.Category; } }
		/// <summary>
		/// 属性1.
		/// </summary>
		public CardTrend Trend1 { get { return Data.Trend1; } }
		/// <summary>
		/// 属性2.
		/// </summary>
		public CardTrend Trend2 { get { return Data.Trend2; } }
		/// <summary>
		/// 属性3.
		/// </summary>
		public CardTrend Trend3 { get { return Data.Trend3; } }
		/// <summary>
		/// レアリティ.
		/// </summary>
		public CardRarity Rarity { get { return Data.Rarity; } }
		/// <summary>
		/// キャラID.
		/// </summary>
		public int CharaID { get { return Data.CharaId; } }
		/// <summary>
		/// ソートキー.
		/// </summary>
		public int SortKey { get { return Data.SortKey; } }
		/// <summary>
		/// マップ街並みID.
		/// </summary>
		public int TownGoldIndex { get { return Data.TownGoldIndex; } }

		/// <summary>
		/// バトルカードフラグ.
		/// </summary>
		public bool IsBattleCard { get { return Data.Type.IsBattleType(); } }
		/// <summary>
		/// 施設カードフラグ.
		/// </summary>
		public bool IsFacilityCard { get { return Data.Type.IsFacilityType(); } }
		/// <summary>
		/// 魔法カードフラグ.
		/// </summary>
		public bool IsMagicCard { get { return Data.Type.IsMagicType(); } }
		/// <summary>
		/// 名誉の建物フラグ.
		/// </summary>
		public bool IsLandmarkCard { get { return Data.Type.IsLandmarkType(); } }
		/// <summary>
		/// デコレーションフラグ.
		/// </summary>
		public bool IsDecoration { get { return Data.Type.IsDecorationType(); } }
		/// <summary>
		/// ブーストフラグ.
		/// </summary>
		public bool IsBoostCard { get { return Data.Type.IsBoostType(); } }
		/// <summary>
		/// チームカードフラグ.
		/// </summary>
		public bool IsTeamCard { get { return Data.Type.IsTeamType(); } }

		/// <summary>
		/// 基礎売却価格.
		/// </summary>
		public int BaseSellPrice { get { return Data.SellPrice; } }
		/// <summary>
		/// レベルタイプ.
		/// </summary>
		public LevelType LevelType { get { return Data.LevelType; } }
		/// <summary>
		/// レベルパラメーター.
		/// </summary>
		public LevelParamType LevelParamType { get { return Data.LevelParamType; } }
		/// <summary>
		/// 素材にした際の経験値.
		/// </summary>
		public int MaterialExp { get { return Data.MaterialExp; } }
		/// <summary>
		/// バトル情報.
		/// </summary>
		public CardBattleData Battle { get { return Data.Battle; } }
		/// <summary>
		/// 出品価格.
		/// </summary>
		public virtual int BattlePrice { get { return Data.Battle.Price; } }
		/// <summary>
		/// 即決価格.
		/// </summary>
		public virtual int BattleBuyoutPrice { get { return BattlePrice; } }
		/// <summary>
		/// 居場所を上書きできるか.
		/// </summary>
		public bool IsOverwritable { get { return IsBattleCard && !IsLandmarkCard; } }
		/// <summary>
		/// マップ街並み情報.
		/// </summary>
		public CardTownData Town { get { return Data.Town; } }
		/// <summary>
		/// 合成ロックされているか.
		/// </summary>
		public bool IsLocked { get { return Data.IsLocked; } }
		/// <summary>
		/// キャラ情報.
		/// </summary>
		public CardCharaData CharaData { get { return Data.CharaData; } }

		#endregion

		/// <summary>
		/// 指定したレベル時の収入を取得する.
		/// </summary>
		public int GetLevelIncome(int level)
		{
			var param = CardDb.GetLevelParam(Data.LevelParamType, level);
			// A missing level row adds no income bonus, leaving only the battle base income.
			var levelIncomeBonus = param != null ? param.IncomeBonus : 0;
			var battleParamIncome = Battle.EffectParam.Income;
			var income = battleParamIncome + levelIncomeBonus;
			return income;
		}

		/// <summary>
		/// 指定したレベル時の売却価格を取得する.
		/// </summary>
		public int GetLevelSellPrice(int level)
		{
			var param = CardDb.GetLevelParam(Data.LevelParamType, level);
			// A missing level row gives a rate of 0, so the sell price becomes 0 rather than the
			// base price.
			var levelSellPriceRate = param != null ? param.SellPriceRate : 0f;
			// The cast truncates toward zero, e.g. base 150 at rate 0.5 is 75, and 0.33 gives 49.
			var sellPrice = (int)(this.BaseSellPrice * levelSellPriceRate);
			return sellPrice;
		}

		/// <summary>
		/// Recomputes every level-derived value from TotalExp; must run after Model and Data are
		/// set, so Reset calls it last.
		/// </summary>
		private void updateLevel()
		{
			// Data is null when there is no model or the card id is missing from the database;
			// then level 1 and zeros are shown.
			if (Data != null) {
				// 現在のレベル.
				Level = CardDb.CalcLevelFromExp(Data.LevelType, this.TotalExp);
				LevelParam = CardDb.GetLevelParam(Data.LevelParamType, Level);
				// 現在のレベルに必要な獲得経験値.
				var currentRequiredExp = CardDb.CalcRequiredExp(Data.LevelType, Level);
				// 現在のレベルで獲得した経験値.
				CurrentExp = this.TotalExp - currentRequiredExp;
				var maxLevel = CardDb.GetMaxLevel(Data.LevelType);
				// At max level NextExp is 0, which callers can read as "no further level".
				if (maxLevel <= Level) {
					// 最大Lvに到達.
					NextExp = 0;
				} else {
					// 次のレベルに必要な獲得経験値.
					var nextRequiredExp = CardDb.CalcRequiredExp(Data.LevelType, Level + 1);
					// 次のレベルに上がるまでに必要な獲得経験値.
					NextExp = nextRequiredExp - currentRequiredExp;
				}
				// 収入.
				Income = GetLevelIncome(Level);
				// 売却価格.
				SellPrice = GetLevelSellPrice(Level);
				// ヘルプ文章.
				BattleHelp = Battle.HelpFormat.Replace("<income>", Income.ToString());
			} else {
				// データ情報がない時.
				Level = 1;
				LevelParam = null;
				// 現在のレベルで獲得した経験値.
				CurrentExp = 0;
				// 次のレベルに上がるまでに必要な獲得経験値.
				NextExp = 0;
				// 収入.
				Income = 0;
				// 売却価格.
				SellPrice = 0;
				// 説明文.
				BattleHelp = string.Empty;
			}
			// 綺麗に値をまとめる.
			CardInfo.Level = this.Level;
		}

		/// <summary>
		/// Rebinds this object to another model; the existing CardInfo instance is reused so
		/// holders of it see the update.
		/// </summary>
		public void Reset(CardDatabase cardDb, CardModel model)
		{
			this.CardDb = cardDb;
			Model = model;
			// A null model is allowed and yields a placeholder card with Data null.
			Data = model != null ? CardDb.GetCardData(model.card_id) : null;
			MaxLevel = Data != null ? CardDb.GetMaxLevel(Data.LevelType) : 1;
			CardInfo = CardInfo != null ? CardInfo : new CardInfo();
			CardInfo.Id = model != null ? model.card_id : 0;
			// 属性進化用.
			AwakenData = Data != null ? CardDb.GetCharaAdvanceData(Data.CharaAdvanceId) : null;
			// カードSE.
			if (Data != null && Data.SoundId != null)
			{
				SeId = Utils.ToEnum<BldSeId>(Data.SoundId);
			}
			updateLevel();
		}

		/// <summary>
		/// 編成カードが複数あったときに経験値の消費するカードを選ぶための比較関数.
		/// 編成している方を消費する方へ.
		/// 
		/// ※こちらのソートをした状態でカードを合成素材に選ぶと、ロックしているカードが配列の最後に移動する
		/// </summary>
		public static Comparison<CardViewModel> EvolveMatCmp = EvolveMatCheck;

		/// <summary>
		/// カードデータベース.
		/// </summary>
		public static CardDatabase DefaultCardDb { get { return ResourceManager.CardDatabase; } }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public CardViewModel(CardModel model)
		{
			Reset(DefaultCardDb, model);
		}

		public CardViewModel(CardDatabase cardDb, CardModel model)
		{
			Reset(cardDb, model);
		}
		
		/// <summary>
		/// Cards in any deck sort to the back; among cards with the same deck state the lower
		/// level comes first, and equal levels compare as 0.
		/// </summary>
		public static int EvolveMatCheck(CardViewModel a, CardViewModel b)
		{
			var cli = MachikoroClient.ViewModel;
			var inA = cli.IsCardInAnyDeck(a.UniqueId);
			var inB = cli.IsCardInAnyDeck(b.UniqueId);
			if (inA && !inB) {
				// aが編成されていればaを後ろへ.
				return 1;
			}
			if (inB && !inA) {
				// bが編成されていればbを後ろへ.
				return -1;
			}
			// レベルの低いものを前へ.
			return a.Level.CompareTo(b.Level);
		}

		public override string ToString()
		{
			// Throws when Data is null.
			return Data.Name + ", Lv=" + Level;
		}
	}
}
