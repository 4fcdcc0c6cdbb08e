/*
 * Declares the plain data records behind a card and the features around it: the master record
 * CardData with its battle, town, team and character sub-records, the effect pair CardEffectData
 * and CardEffectParam, level and gold tables, shop list items, and challenge, stamp and chat
 * records. Most classes are [Serializable] field bags with no logic. The few moving parts work
 * together: CardEnumTypeInfo says how many consecutive entries of each CardEffectParam array one
 * effect enum member uses, and CardEffectParamInfo's + operator moves a set of four start indices
 * past those entries. CardInfo.ToString reads a card name through ResourceManager, and
 * CardListItem folds its blocking flags into one purchasability answer.
 */
using System;
using UnityEngine;


namespace Machikoro
{
    /// <summary>
    /// マチコロのカードデータのクラス
    /// </summary>
    [Serializable]
    public class CardData
    {
        /// <summary>
        /// One master entry per card. Battle, Town, Team and CharaData are class references, so any
        /// that are not assigned stay null, and code that reads them has to check before use.
        /// </summary>
        public int              Id                  ;   //! id
        public string           Bid                 ;   //! ビジネスID
        public string           Name                ;   //! 名前
        public string           SubName             ;   //! 副名称
        public string           FullName            ;   //! フルネーム
        public CardType         Type                ;   //! 分類
        public CardCategory     Category            ;   //! カテゴリー
        /// <summary>
        /// Trends are three fixed fields rather than an array, so a card has at most three, and an
        /// unused slot holds its enum's default value 0.
        /// </summary>
        public CardTrend        Trend1              ;   //! トレンド1
        public CardTrend        Trend2              ;   //! トレンド2
        public CardTrend        Trend3              ;   //! トレンド3
        public CardRarity       Rarity              ;   //! レア度
        public LevelType        LevelType           ;   //! レベルの種類
        public LevelParamType   LevelParamType      ;   //! レベルパラメータの種類
        public int              SellPrice           ;   //! 売却基本値
        public int              MaterialExp         ;   //! 素材の時のレベル上昇経験値
        public int              TownGoldIndex       ;   //! 街作り獲得金額テーブルのインデックス
        public int              CharaAdvanceId      ;   //! キャラ限界突破ID
        public int              CharaId             ;   //! キャラID
        public int              SortKey             ;   //! ソート時のキー値
        public string           SoundId             ;   //! サウンドID（効果音を指定）

        public CardBattleData   Battle              ;   //! バトルデータ
        public CardTownData     Town                ;   //! 街作りデータ
        public CardTeamData     Team                ;   //! チームデータ
        public CardCharaData    CharaData           ;   //! キャラのデータ

        public bool             IsLocked            ;   //! カードがロックされているか

        //  デフォルトコンストラクタ
        public CardData() {
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのバトルのデータを扱うクラス
    /// </summary>
    [Serializable]
    public class CardBattleData
    {
        /// <summary>
        /// DiceValueMin and DiceValueMax are stored exactly as given; nothing in this class checks
        /// that Min does not exceed Max.
        /// </summary>
        public int                  DiceValueMin            ;   //! ダイスの目の値通知範囲（最小値）
        public int                  DiceValueMax            ;   //! ダイスの目の値通知範囲（最大値）
        public int                  Width                   ;   //! 幅
        public int                  Price                   ;   //! 価格
        public int                  EffectId                ;   //! 演出ID
        /// <summary>
        /// Effect names which enum members apply, while EffectParam supplies the numbers, types,
        /// categories and cards those members read, found through the ParamInfo_ start indices kept
        /// in CardEffectData.
        /// </summary>
        public CardEffectParam      EffectParam             ;   //! エフェクトパラメータ
        public CardEffectData       Effect                  ;   //! エフェクトデータ
        public string               HelpFormat              ;   //! ヘルプのフォーマット
        public string               DefaultHelp             ;   //! 初期状態のヘルプ
        public int                  MagicCardTriggerId      ;   //! マジックカードトリガー
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのキャラのデータを扱うクラス
    /// </summary>
    [Serializable]
    public class CardCharaData
    {
        public string               IllustratorName         ;   //! 絵の作者の名前
        public string               VoiceActorName          ;   //! ボイスの声優の名前
        public string[]             VoiceList               ;   //! ボイスリスト
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのエフェクトのパラメータデータを扱うクラス
    /// </summary>
    [Serializable]
    public class CardEffectParam
    {
        /// <summary>
        /// Income is a single value outside the slot scheme. The four arrays below are read in
        /// slots: a member's ParamCount, TypeCount, CategoryCount and CardCount say how many
        /// consecutive entries of Values, Types, Categories and Cards it takes.
        /// </summary>
        public int                  Income                  ;   //! 固定収益
        public int[]                Values                  ;   //! 値
        public CardType[]           Types                   ;   //! タイプ
        public CardCategory[]       Categories              ;   //! カテゴリー
        public int[]                Cards                   ;   //! カード
        public MapTime              MapTime                 ;   //! 時間
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードの各効果Enum列挙体に持たせる情報の管理用のクラス
    /// </summary>
    public class CardEnumTypeInfo
    {
        /// <summary>
        /// Index records the enum member's numeric value. The four counts start at 0 and are set
        /// only by object initializers, so a row built with the bare constructor takes no entries
        /// from any array.
        /// </summary>
        public int              Index           ;   // インデックス
        public int              ParamCount      ;   // 使用するパラメータの数
        public int              TypeCount       ;   // 使用するタイプの数
        public int              CategoryCount   ;   // 使用するカテゴリの数
        public int              CardCount       ;   // 使用するカードの数

        /// <summary>
        /// The id passed in is the member cast to int; CardEnumTypeExtension finds rows by array
        /// position, not by this stored value.
        /// </summary>
        public CardEnumTypeInfo(int id)
        {
            Index           = id;
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// Cardクラスの各効果のインデックスを保持する構造体
    /// </summary>
    public struct CardEffectParamInfo
    {
        /// <summary>
        /// Being a struct, its default value has every index at 0, which is the start of each
        /// CardEffectParam array.
        /// </summary>
        public int              ParamIndex  ;   // CardEffectParamクラスのValues配列へのインデックス
        public int              TypeIndex   ;   // CardEffectParamクラスのTypes配列へのインデックス
        public int              CategoryIndex;  // CardEffectParamクラスのCategories配列へのインデックス
        public int              CardIndex   ;   // CardEffectParamクラスのCards配列へのインデックス
        
        /// <summary>
        /// Returns a new struct with each index moved past rhs's entries; lhs is passed by value
        /// and left unchanged. Example: {0,0,0,0} plus the PeripheralEffect.DoubleIncome row
        /// (ParamCount 1, TypeCount 2) gives ParamIndex 1, TypeIndex 2; adding the
        /// IncomeBonusType.DoubleCard row (CardCount 1, ParamCount 1) then gives ParamIndex 2,
        /// TypeIndex 2, CategoryIndex 0, CardIndex 1.
        /// </summary>
        public static CardEffectParamInfo operator +(CardEffectParamInfo lhs, CardEnumTypeInfo rhs) {
            return new CardEffectParamInfo() {
                ParamIndex      = lhs.ParamIndex        + rhs.ParamCount    ,
                TypeIndex       = lhs.TypeIndex         + rhs.TypeCount     ,
                CategoryIndex   = lhs.CategoryIndex     + rhs.CategoryCount ,
                CardIndex       = lhs.CardIndex         + rhs.CardCount     
            };
        }
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードの効果データを扱うクラス
    /// </summary>
    [Serializable]
    public class CardEffectData
    {
        //--------------------------------------------------------------------------
        // データベースに登録されている値
        public int                      Id                      ;   //! 効果のID
        public string                   HelpFormat              ;   //! 効果の説明のフォーマット文字列
        public CardEffectIncomeType     IncomeType              ;   //! 収入の払う方向
        public CardEffectTurn           Turn                    ;   //! 効果を発動させるプレイヤーのターン
        public CardEffectCondition      Condition               ;   //! 発動条件
        public CardEffectSelectingTarget SelectingTarget         ;   //! 対象選択
        public CardEffectTarget         Receiver                ;   //! 収入の受け取り手（誰が受け取るか）
        public CardEffectTargetCondition ReceiverCondition       ;   //! 受け取り手の条件
        public CardEffectTarget         Target                  ;   //! 効果対象（何をもとに受け取るか）
        public CardEffectTargetCondition TargetCondition         ;   //! 効果対象の条件
        public CardSpecialEffect        SpecialEffect           ;   //! 特別効果
        public CardEffectIncomeBase     IncomeBase              ;   //! 固定の基本収入
        public CardEffectIncomeBonusType IncomeBonus             ;   //! ボーナスの種類
        public CardIncomeEffect         IncomeEffect            ;   //! 収入の効果
        public bool                     IgnoreBonus             ;   //! ボーナスを無視する
        public CardPostEffect           PostEffect              ;   //! 後発効果
        public CardPeripheralEffect     PeripheralEffect        ;   //! 周辺に対する効果
        public CardPeripheralEffectArea PeripheralEffectArea    ;   //! 周辺効果対象エリア
        public CardLandmarkEffect       LandmarkEffect          ;   //! ランドマーク効果
        public CardSupportEffect        SupportEffect           ;   //! サポートカードの効果
        public CardMagicEffect          MagicEffect             ;   //! マジック効果
        public CardMagicEffectArea      MagicEffectArea         ;   //! マジック効果対象エリア
        public CardTeamEffect           TeamEffect              ;   //! チーム効果

        //--------------------------------------------------------------------------
        // 生成時にキャッシュする値（ParamInfo）
        public CardEffectParamInfo      TurnParamInfo_              ;   //! 効果を発動させるプレイヤーのターン
        /// <summary>
        /// Each ParamInfo_ field matches the enum field of the same name and comment above, and
        /// holds where that member's entries start in EffectParam's arrays; a member whose row has
        /// all counts at 0 reads nothing from them.
        /// </summary>
        public CardEffectParamInfo      ConditionParamInfo_         ;   //! 発動条件
        public CardEffectParamInfo      SelectingTargetParamInfo_   ;   //! 対象選択
        public CardEffectParamInfo      ReceiverParamInfo_          ;   //! 収入の受け取り手（誰が受け取るか）
        public CardEffectParamInfo      ReceiverConditionParamInfo_ ;   //! 受け取り手の条件
        public CardEffectParamInfo      TargetParamInfo_            ;   //! 効果対象（何をもとに受け取るか）
        public CardEffectParamInfo      TargetConditionParamInfo_   ;   //! 効果対象の条件
        public CardEffectParamInfo      SpecialEffectParamInfo_     ;   //! 特別効果
        public CardEffectParamInfo      IncomeBaseParamInfo_        ;   //! 固定の基本収入
        public CardEffectParamInfo      IncomeBonusParamInfo_       ;   //! ボーナスの種類
        public CardEffectParamInfo      IncomeEffectParamInfo_      ;   //! 収入の効果
        public CardEffectParamInfo      PostEffectParamInfo_        ;   //! 後発効果
        public CardEffectParamInfo      PeripheralEffectParamInfo_  ;   //! 周辺に対する効果
        public CardEffectParamInfo      PeripheralEffectAreaParamInfo_; //! 周辺効果対象エリア
        public CardEffectParamInfo      LandmarkEffectParamInfo_    ;   //! ランドマーク効果
        public CardEffectParamInfo      SupportParamInfo_           ;   //! サポートカードの効果
        public CardEffectParamInfo      MagicEffectParamInfo_       ;   //! マジック効果
        public CardEffectParamInfo      MagicEffectAreaParamInfo_   ;   //! マジック効果対象エリア
        public CardEffectParamInfo      TeamEffectParamInfo_        ;   //! チーム効果
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードの街作りのデータを扱うクラス
    /// </summary>
    [Serializable]
    public class CardTownData
    {
        public int                  Width                   ;   //! 幅
        public int                  Depth                   ;   //! 奥行
        public int                  DeckCost                ;   //! デッキコスト
        public string               Help                    ;   //! ヘルプ
        public int                  BoostInitialIncome      ;   //! ブースト効果 : 登場時金額
        public int                  BoostTurnIncome         ;   //! ブースト効果 : 手番終了時金額
        public TownBuildingData     BuildingData            ;   //! 建物データ  
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのチームのデータを扱うクラス
    /// </summary>
    public class CardTeamData
    {
        public int                  HeartBonus              ;   //! ハートのボーナス
        public int                  StaminaBonus            ;   //! スタミナのボーナス
        public int                  GoldBonus               ;   //! 金額のボーナス
        public int                  ExpBonus                ;   //! 経験値のボーナス
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのレベル毎の経験値を扱うクラス
    /// </summary>
    [Serializable]
    public class CardLevelExpList
    {
        public int[]                Exp;   //! レベル毎の必要経験値
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのレベル毎のパラメーターを扱うクラス
    /// </summary>
    [Serializable]
    public class CardLevelTypeParam
    {
        public CardLevelParam[]     LevelParams;
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのレベルパラメーターを扱うクラス
    /// </summary>
    [Serializable]
    public class CardLevelParam
    {
        public int                  IncomeBonus;   //! 収入
        public float                SellPriceRate; //! 売却価格倍率
    }
    
    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのタウンゴールドレベル毎の値を扱うクラス
    /// </summary>
    [Serializable]
    public class CardTownGoldList
    {
        public int[]                Gold;   //! レベル毎の値
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// カード情報のクラス
    /// </summary>
    public class CardInfo
    {
        public int      Id;
        /// <summary>
        /// Level is 1 unless set, the same default the CardListItem constructor uses.
        /// </summary>
        public int      Level = 1;

        /// <summary>
        /// Looks the name up by Id in ResourceManager.CardDatabase. If the database or the lookup
        /// result is null, the name is empty, so an unknown Id at level 1 prints ", Lv=1".
        /// </summary>
        public override string ToString() {
            var data = ResourceManager.CardDatabase;
            var master = (data != null) ? data.GetCardData(Id) : null;
            var name = (master != null) ? master.Name : string.Empty;
            return name + ", Lv=" + Level;
        }
    }

    //! カードのリストアイテム
    public class CardListItem {

        /// <summary>
        /// Card has a private setter, so the wrapped view model is fixed once the item is
        /// constructed.
        /// </summary>
        public CardListItem(CardViewModel card) {
            Card = card;
        }

        /// <summary>
        /// Builds a Model.CardModel from id, cardId and level, wraps it in a CardViewModel and
        /// passes that to the first constructor; level defaults to 1.
        /// </summary>
        public CardListItem(ulong id, int cardId, int level = 1) 
            : this(new CardViewModel(new Model.CardModel(){ id = id, card_id = cardId, level = level })) {
        }

        //! 購入できない全条件の集合
        public bool UnPurchasable { get { 
                // True as soon as any one of the six blocking flags is set; an item can be bought
                // only when all six are false. Example: enough coins but Purchased set still gives
                // true.
                return (NotEnoughCoin || Purchased || Unplaceable || Unuseable || IsBlocked || BadTiming);
            } 
        }

        public CardViewModel Card { get; private set; }

        // 以下はすべて購入出来ないケース
        public bool NotEnoughCoin { get; set; }                // 所持コイン数が足りない
        public bool Purchased { get; set; }                    // すでに購入済み
        public bool Unplaceable { get; set; }                  // 建物が被ってしまう為置けない
        /// <summary>
        /// Has no setter of its own; set UnuseableType instead. Only the value None counts as
        /// usable.
        /// </summary>
        public bool Unuseable { get { return UnuseableType != ECardUnusuableType.None; } } // 使用出来ない
        public ECardUnusuableType UnuseableType { get; set; }
        public bool IsBlocked { get; set; }                    // 別のカードを使用しているのでブロック状態
        public bool BadTiming { get; set; }                    // 使用タイミングが悪い（動物病院がブロックされているとか）
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// カードのキャラ限界突破のデータを扱うクラス
    /// </summary>
    [Serializable]
    public class CardCharaAdvanceData
    {
        public float                SuccessRateA;
        public float                SuccessRateS;
        public float                SuccessRateSS;
        public Machikoro.Model.ItemModel Cost;
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// チャレンジデータクラス
    /// </summary>
    [Serializable]
    public class ChallengeData {
        public int Id;
        public string Id2;
        public string Label;
        public string Name;
        public ChallengeType ChallengeType;
        public int[] Param;
        public int CardId;
        public CardType CardType;
        public CardCategory CardCategory;
        public CardRarity CardRarity;
        public int BattleItem;
        public int Dice;
        public Machikoro.Model.ItemModelEx Reward;
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// チームチャットで使うスタンプデータクラス
    /// </summary>
    [Serializable]
    public class ChatStampData 
    {
        public int Id;
        public string Id2;
        public string Label;
        public ChatStampType Type;
        public string TextureName;
        public int SortKey;
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// チャットに表示する情報クラス
    /// </summary>
    public class TeamChatData
    {
        public ulong id;                            // チャットを一意に区別する為のID
        public int index;
        public ulong playerId;                      // 投稿者のID
        public string name;                         // 投稿者の名前
        public TeamMemberStatus MemberStatus;       // 投稿者のステータス
        public int avatarId;                        // アバターID
        public string message;                      // メッセージ
        public long time;                           // 投稿日時
        /// <summary>
        /// buttonHeight is UI sizing stored next to the message fields, not part of what was
        /// posted.
        /// </summary>
        public float buttonHeight;                  // UIのボタンのサイズ
    }
}
