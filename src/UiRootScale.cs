// The other name the engine uses for the screen id.
global using EngineScene = UiSceneId;
using UnityEngine;

/// <summary>
/// None = 0 marks an unset id. SystemConnecting is pinned to 1, and every later member counts up
/// from it implicitly, so inserting or removing one member renumbers everything after it.
/// </summary>
public enum UiSceneId
{
    /// <summary>
    /// 無効な値
    /// </summary>
    None = 0,
    /// <summary>
    /// 通信システム
    /// </summary>
    SystemConnecting = 1,
    /// <summary>
    /// WebAPI エラー
    /// </summary>
    SystemWebApiError,
    /// <summary>
    /// ローカルエラー
    /// </summary>
    SystemLocalError,
    /// <summary>
    /// データのダウンロード
    /// </summary>
    Download,
    // TipsUI出力
    TipsMenu,
    // Battle敗北時に表示するTipsUI出力
    TipsBattleLoseMenu,
    // ゲーム開始時ロゴ画面
    TitleMenuMain,
    // プロローグメニュー(メイン)
    PrologueMenuMain,
    // プロローグメニュー(入力)
    PrologueMenuInputName,
    // プロローグメニュー(OP)
    PrologueMenuOpening,
    // ホームメニュー(メイン)
    HomeMenuMain,
    // ランキング報酬一覧
    RankingRewardList,
    // カード最大数突破
    OverMaxCardNum,
    // レベルアップUI出力
    CardBoxLevelUp,
    // 合成メニュー(メイン)
    CombinerMenu,
    // 合成カード選択(LIST)
    CombinerList,
    // デッキ編集
    DeckEdit,
    // ヘルプカード選択
    HelpCardSelect,
    // プレイヤーアバター選択
    PlayerAvatarSelect,
    // ホーム 編集
    HomeEdit,
    // アバター選択(メイン)
    AvatarSelectMenuMain,
    // アバター情報
    AvatarGetInfo,
    // アバター一覧
    AvatarWindow,
    // ダイス選択(メイン)
    DiceSelectMenuMain,
    // ダイス一覧
    DiceWindow,
    // プレイヤープロフィール(プレイヤー情報編集)
    PlayerProfile,
    // ひとことコメント編集
    EditComment,
    // 悪質ユーザー通報
    ViolationReport,
    // ショップ(メイン)
    ShopMenuMain,
    // ショップ(レベルガチャ)
    ShopMenuGacha,                
        // ショップ(ダイヤモンド)
    ShopMenuDiamond,              
        // ショップ(ゴールド)             
    ShopMenuGold,                 
        // ショップ(ハート)                
    ShopMenuHeart,                
        // ショップ(スタミナ)             
    ShopMenuStamina,
    // ショップ(ボーナス設定)
    ShopMenuPassport,
    // ショップ(ボーナス設定)
    ShopMenuPassportStatus,
    // ショップ(ボーナス設定)             
    ShopMenuPassportDetail,
    // ショップ(施設増築)
    ShopMenuTown,
    // ショップ(施設増築)
    ShopMenuTicket,
    // 利用規約とプライバシーポリシー
    ShopAgreement,
    // レベルガチャ詳細表示
    ShopMenuGachaDetail,
    // レベルガチャ詳細表示
    ShopMenuBoxGachaDetail,
    // ショップコンテンツ（イベント）一覧
    ShopMenuEventContent,
    // ショップコンテンツ（イベント）詳細
    ShopMenuEventContentDetail,
    // 付加アイテムBOX
    ItemBox,
    // 付加アイテム詳細ウィンドウ
    ItemDetaileWindow,
    // PlayerTitle詳細ウィンドウ
    PlayerTitleDetailWindow,
    // 称号選択メニュー
    PlayerTitleSelectMenu,
    //メール機能
    MailMenuMain,
    /// <summary>
    /// MailMenuContent and MailMenuPresent have no comment and take the two values right after
    /// MailMenuMain.
    /// </summary>
    MailMenuContent,
    MailMenuPresent,
    // プレゼント選択
    PresentList,
    // 報酬・称号画面    
    RewardMenuMain,  
    // ミッション(メイン)
    MissionMenuMain,
    // ミッション(情報)
    MissionMenuInfo,
    // その他(コード入力)
    EtcInputCodeMenu,
    // その他(他リンク)
    EtcMenuAnother,
    // その他(設定)
    EtcMenuOption,
    // その他(クレジット)
    EtcMenuCredit, 
    // その他(著作権表記)
    EtcMenuCopyright,
    // その他(お問い合わせ)
    EtcMenuInquiry, 
    // その他(プライバシーポリシー)
    EtcMenuPolicy,
    // その他(引継ぎ)
    EtcMenuDataTakeOver,
    // その他(プレイヤー名変更)
    EtcMenuChangeName,
    // その他(図鑑選択)
    EtcMenuPictureBookSelect,
    // 図鑑
    PictureBook,
    PictureBookDetaile,
    // インフォメーション
    Infomation,
    // ヘルプボタンで出すUI
    HelpMenu,
    //ダイヤ残高を見るだけ
    DiamondBalance,
    // チーム(チーム作成)   
    TeamMenuCreateTeam,
    // チーム(メイン画面)   
    TeamMenuMain,
    // チーム(チーム設定)   
    TeamMenuTeamSetting,
    // チーム(掲示板)  
    TeamMenuBoardTop,
    // チーム(書き込み)  
    TeamMenuBoardCreate,
    // チーム(詳細情報)  
    TeamMenuBoardDetail, 
    /// <summary>
    /// The members from TeamProfile through InOtherTownMenu carry no comment. Each one is one more
    /// than the member before it.
    /// </summary>
    TeamProfile, 
    MemberManagement,
    TeamList,
    TeamMemberList,
    TeamDonation,
    TeamCardStatus,
    TeamBuildingList,
    TeamHome,
    TeamEmblemSelect,
    InOtherTownMenu,
    // バトルメイン   // BattleMenuTopから変更
    BattleMenuMain,
    //(クエスト系)
    BattleMenuQuestGroupSelect,
    /// <summary>
    /// Trailing comments do not affect numbering; this member is simply one more than
    /// BattleMenuQuestGroupSelect.
    /// </summary>
    BattleMenuQuestMapSelect,   //追加
    BattleMenuQuestSelect,
    BattleMenuQuestSelectForSingle,
    //(対戦系)
    BattleMenuFriendSubMenu,
    BattleMenuGhost,     
    BattleMenuRanking,            
    BattleMenuRoomList,     
    BattleMenuSelectMatching,    //追加      
    BattleMenuDeckSelect,  
    // バトルメニュー(報酬画面)
    BattleMenuRewardInfo,
    // バトルメニュー（クエスト：マップ）
    BattleMenuMapDetail,
    // バトルメニュー（クエスト：ボス）
    BattleMenuQeustInfoDetail,
    // バトルメニュー（クエストルーム）
    BattleMenuQuestInfo,       //追加
    BattleMenuQuestMatchingRoom,//追加
    //(パスコード入力)
    BattleMenuRoomPasscodeInput, 
    //(パスワード入力)
    BattleMenuRoomPasswordInput, 
    // ・ヘルパーセレクト選択
    BattleMenuHelperSelect, 
    //ゲーム開始時ウィンドウログインボーナス表示
    LoginBonusMenu,
    //ゲーム開始時ウィンドウログインボーナス表示
    LoginBonusDetail,
    //バトル終了ウィンドウの表示 ランキング
    RankingResult,
    //選ばれた回数
    NumOfSelectedAsHelp,
    //もみもみした回数
    NumOfWareAsledToCheer,
    //ランキング演出
    RankingResultEffect,

    /// <summary>
    /// Blank lines between members have no effect; each member is still one above the previous one.
    /// </summary>
    RankingPromotionDemotion, 

    MultiBattleResume, 

    FriendMenuMain, 

    FriendSearchMenu, 
    //バトル終了ウィンドウの表示
    BattleTopMenu,
    TermsOfService,

    InductionToReview,
    /// <summary>
    /// UnderMaintenance is the last member. Add new ids after it so that every existing value stays
    /// the same.
    /// </summary>
    UnderMaintenance,
    // グローバルメニュー
    GlobalMenu,

    // Other names callers use for the ids above.
    GLOBAL_MENU = GlobalMenu,
    TITLE_MENU_MAIN = TitleMenuMain,
    PROLOGUE_MENU_MAIN = PrologueMenuMain,
    MULTI_BATTLE_RESUME = MultiBattleResume,
    ShopMenu = ShopMenuGacha,
    RankingReward = RankingRewardList,
}

/// <summary>
/// UIシーンのレイヤー値列挙型
/// </summary>
public enum UiLayer
{
    /// <summary>
    /// 背景などの帯用
    /// </summary>
    Base = 100,
    /// <summary>
    /// 一覧などの選択ウィンドウ
    /// </summary>
    SelectionWindow = 200,
    // <summary>
    /// 一覧から1つ選択した時の詳細ウィンドウ
    /// </summary>
    DetailWindow = 300,
    /// <summary>
    /// 最前面などの上部帯用
    /// </summary>
    TopWindow = 400,
    // <summary>
    /// BuildingModelを利用した画面
    /// </summary>
    BuildingModel = 1000,
    // <summary>
    /// 必ずトップに表示する3DModel関連。強化詳細のキャラやボス出現演出など
    /// </summary>
    OverModel = 1500,
    // <summary>
    /// エラーなどの最前面UI用レイヤー値
    /// </summary>
    PopUp = 1900
}

/// <summary>
/// UI表示生成用
/// </summary>
public delegate UiSceneView ViewCreator();
