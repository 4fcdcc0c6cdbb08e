/// <summary>
/// Client and server error statuses sorted into numbered bands: Busy is -1 and OK is 0, 1 to 4 are
/// system conditions, and 100 to 103 are transport failures. The band from 200 to 510 reuses the
/// standard HTTP status numbers, so an HTTP status maps to the member with the same meaning. 600 to
/// 710 are local, parse and parameter errors, 800 to 830 are LinkLib results, and 891 to 999 are
/// purchase and Photon failures. After that come thousand-based groups such as SYSTEM 1000 and
/// BATTLE 10000, whose members add 1, 2 and so on. MISSION uses 11000 to 11008, LINK uses 18000,
/// and UnknownApiStatusGroup is 99000.
/// </summary>
public enum WebApiErrorCode
{
    #region 汎用エラー用ステータス

    /// <summary>
    /// 制御されたエラー
    /// </summary>
    Busy = -1,

    //---[ 0 〜 99 ]---

    /// <summary>
    /// 正常な処理
    /// </summary>
    OK = 0,

    UnknownApiStatusGroup = 99000,

    // 可動サーバ側で可動メンテが入ることを検知した時に使う
    SystemServerMaintenance = 1, 
    // 端末起動中に次のアプリバージョンへメンテが入ることを検知した時に使う
    SystemAppVersionExpired = 2, 
    // AB側に新しいマスターが配信されそうな時に使う
    SystemAssetBundleExpired = 3,
    // 日付が変わるならストア側で検知して最適な行動を行えるようにするのがテスト工数的にベストではないだろうか
    SystemDayChanged = 4,

    #endregion

    #region 通信関連エラー

    // 100〜199：ネットワーク関連などコインフリップで500をどうにかするPreflight側のエラー
    // 200〜399：HTTPステータス
    // 400〜599：アプリケーションサーバ

    /// <summary>
    /// 一般的なエラー内容
    /// </summary>
    WwwError = 100,

    /// <summary>
    /// 通信タイムアウト時
    /// </summary>
    TimeOut = 101,

    /// <summary>
    /// リクエスト先のルートが無効
    /// </summary>
    RouteError = 102,

    /// <summary>
    /// AssetBundle情報の取得失敗
    /// </summary>
    AssetBundleInfoFailed = 103,

    #endregion

    #region 正常値

    /// <summary>
    /// 共通の成功ステータス
    /// </summary>
    HttpOk = 200,
    HttpCreated = 201,
    HttpAccepted = 202,
    HttpNonAuthoritativeInfomation = 203,
    HttpNoContent = 204,
    HttpResetContent = 205,
    HttpPartialContent = 206,
    HttpMultiStatus = 207,
    HttpAlreadyReported = 208,
    HttpImUsed = 226,

    /// <summary>
    /// 多段リダイレクションのステータス
    /// ネットワークが切り替わった事を検出する
    /// </summary>
    HttpMultipleChoices = 300,
    HttpMovedPermanently = 301,
    HttpFound = 302,
    HttpSeeOther = 303,
    HttpNotModified = 304,
    HttpUseProxy = 305,
    HttpUnused = 306,
    HttpTemporaryRedirect = 307,
    HttpPermanentRedirect = 308,

    #endregion

    #region アプリケーションで値を保存しておきたいエラーマスター

    // リクエストが詳しく間違っているとき
    HttpBadRequest = 400,
    // 認証がいきずりだよ
    HttpUnauthorized = 401,
    HttpPaymentRequired = 402,
    // HTTPステータスで保留を表現するならまずここ。ネットワーク負荷に注意
    HttpForbidden = 403,
    HttpNotFound = 404,
    HttpMethodNotAllowed = 405,

    // 処理が昔のバージョンだよ！
    HttpNotAcceptable = 406,

    // プロキシによる認証エラー
    HttpProxyAuthenticationRequired = 407,
    // タイムアウト系 WebAPIはPHPのスクリプトの完了待ちをする為、PHP側だけ詰まった感満載。
    HttpRequestTimeout = 408,
    // 処理が昔のバージョンだよ！
    HttpConflict = 409,
    HttpGone = 410,
    HttpLengthRequired = 411,
    HttpPreconditionFailed = 412,
    HttpPayloadTooLarge = 413,
    HttpUriTooLong = 414,
    HttpUnsupportedMediaType = 415,
    HttpRangeNotSatisfiable = 416,
    HttpExpectationFailed = 417,
    HttpImATeaPot = 418,
    HttpUnprocessableEntity = 422,
    HttpLocked = 423,
    HttpFailedDependency = 424,
    HttpUpgradeRequired = 426,
    ///
    /// 法的な理由によりアクセス不能です。
    ///
    HttpUnavailableForLegalReasons = 451,
    // 鯖が落ちてんぞ
    HttpInternalServerError = 500,
    HttpNotImplmented = 501,
    HttpBadGateway = 502,
    HttpServiceUnavailable = 503,
    HttpGatewayTimeout = 504,
    HttpVersionNotSupported = 505,
    HttpVariantAlsoNegotiates = 506,
    HttpInsufficientStorage = 507,
    HttpBandwidthLimitExceeded = 509,
    HttpNotExtended = 510,

    #endregion

    #region エラーの内容を追記できるもの

    /// <summary>
    /// 汎用ローカルエラー
    /// </summary>
    LocalError = 600,
    /// <summary>
    /// 通信・ドメイン・Json読み込み系で初期化できなかった時
    /// </summary>
    GeneralError = 700,
    /// <summary>
    /// Web APIレスポンスの中に本文エラーがあった場合
    /// </summary>
    WebApiError = 701,
    /// <summary>
    /// 内部のAPIに存在しない値が使われた場合
    /// </summary>
    WebApiUnknownStatus = 702,
    /// <summary>
    /// Json変換エラー
    /// </summary>
    JsonParseError = 703,
    /// <summary>
    /// 通信クエリ機構中に対応していない通信を渡してきた時
    /// </summary>
    JsonParamError = 704,
    /// <summary>
    /// 想定されていないエラー内容
    /// </summary>
    UnexcpetedError = 705,
    /// <summary>
    /// リクエストで受け取ったパラメータが無効な値として認識した
    /// </summary>
    InvalidParam = 706,
    /// <summary>
    /// 無効なカードIDが指定されていました
    /// </summary>
    InvalidCards = 707,
    /// <summary>
    /// 無効なidTokenが受け取られました
    /// </summary>
    FirebaseAuthFailed = 708,
    /// <summary>
    /// クライアント側でManerger取得に失敗してLinkAuthなのかLinkPurchaseなのか不明な場合
    /// </summary>
    MoneyPurchaseUnavailable = 709,
    WARNING_BANNED_WORD_REPLACED = 710,

    #endregion

    #region LinkLib側のエラーをそのまま持ってくる
    LinkLib_SUCCESS = 800,

    //
    //	ネットワーク・サーバー系のエラー
    //
    LinkLib_ERROR_NETWORK = 801,
    LinkLib_ERROR_SERVER = 802,

    LinkLib_ERROR_DISK = 803,

    LinkLib_CANCELED = 804,

    LinkLib_ERROR_INVALID_RESPONSE = 805,

    //
    //	LinkAuth
    //
    LinkLib_UNAVAILABLE_CLIENT_SETTING = 806,
    LinkLib_UNAVAILABLE_SERVER_SETTING = 807,
    LinkLib_AVAILABLE = 808,

    LinkLib_UNAVAILABLE_CHILD_WITHOUT_PARENT = 809,
    LinkLib_REGISTERED = 810,
    LinkLib_ERROR_NOT_FOUND = 811,

    //	ERROR_*		NetworkError
    //	CANCELED	user canceled

    //	PURCHASE_NOT_FOUND	error 

    //	もう一歩...みたいな用途につかいたい

    //	ERROR_PURCHASE_INCORRECT	main
    //	ERROR_RETRY_LIMIT_EXCEEDED	main

    LinkLib_ERROR_PURCHASE_INCORRECT = 812,
    LinkLib_ERROR_RETRY_LIMIT_EXCEEDED = 813,

    LinkLib_ERROR_GAME_SERVER_DELIVER_FAILED = 814,     /* (LinkAuth completely failed)*/

    LinkLib_ERROR_NO_NEED_TO_RESTORE = 815,

    LinkLib_ERROR_DIFFERENT_LINK_AUTH_TOKEN = 816,

    LinkLib_ERROR_PROCESS_CONFLICTED = 817,
    LinkLib_ERROR_BIRTHDATE_NOT_REGISTERED = 818,

    //
    // LinkPurchase
    //
    LinkLib_ERROR_FETCH_ITEM_FAILED = 819,

    //
    // Sentinel
    //
    LinkLib_ERROR_UNKNOWN = 820,

    LinkLib_RESTORE_FINISHED = 821,

    LinkLib_ERROR_GOOGLE_PURCHASE_FAILURE = 822,

    //-------------------------------------------
    // 2014/11/06 ver.3.3.1の機能追加
    // [LINK-411] 消費コード応答エラー通知時のコード追加
    LINK_ERROR_CONSUME_FAILURE = 823,

    LINK_ERROR_NO_LINK_AUTH_TOKEN = 824,

    // [LINK-268] 外部サーバーでのLogin処理が失敗したときに、[LinkAuth.GetLinkAuthToken()]関数が渡すエラーコード
    LINK_ERROR_LOGIN_EXTERNAL_SERVER = 825,
    // [LINK-593] メルカリ課金時、二重に購入処理をしようとした際のエラーコード
    LINK_ERROR_MULTIPLE_BUY_REQUEST_REFUSED = 826,

    // MercariのGUIが既に開いている
    LINK_ERROR_GUI_ALREADY_OPENED = 827,
    // [LINK-598] クライアントでレシートの保存準備をしてから送信してくるはずのinapp_purchase_dataが空になっている場合に返すエラーコード 
    LINK_ERROR_EMPTY_INAPP_RECEIPT = 828,
    // [LINK-598] サーバ側でレシートが取得できなかった場合に返すエラーコード
    LINK_ERROR_RECEIPT_NOT_EXIST = 829,
    // [LINK-1042] Apple課金でコード100番台以外が返ってきた場合に返すエラーコード
    LINK_ERROR_APPLE_PURCHASE_FAILURE = 830,
    #endregion


    #region サーバールームを使用したFirebase経由のマルチプレイ時に使用する為、Photonと一致させる
    //------------------------------------
    // 2016/11/23
    //------------------------------------
    // [LINK-1037] Linkライブラリ初期化のエラーメッセージ追加
    LinkPurchaseNotInitialized = 891,
    LinkPurchaseCanceled = 892,
    LinkRestoreFailed = 893,


    /// <summary>
    /// PHOTON Online
    /// </summary>
    PHOTON = 900,         // WebAPIRouting.Photon の内容に追加する。
    PHOTON_DISCONNECTED = 901,

    /// <summary>
    /// 同時刻に参加要求したプレイヤー数が間に合わなかった危なかったね。。。
    /// </summary>
    PHOTON_JOIN_LOBBY_FAILED = 902,
    /// <summary>
    /// サーバールーム作れなかっ。。。
    /// </summary>
    PHOTON_CREATE_ROOM_FAILED = 903,
    /// <summary>
    /// マッチメイクルーム入れなかった。。。
    /// </summary>
    PHOTON_JOIN_ROOM_FAILED = 904,
    /// <summary>
    /// 認証問題のログイン参加PHASE5でタイムアウト
    /// </summary>
    PHOTON_TIMEOUT_MATCHING = 905,
    #endregion

    #region 2者対戦のPhotonが失敗したエラー

    /// <summary>
    /// PHOTON（2on2）
    /// </summary>
    Photon2on2Error = 910,
    /// <summary>
    /// 2on2のホストプレイヤーが抜けました
    /// </summary>
    PHOTON_2ON2_LOST_HOST_PLAYER = 911,
    /// <summary>
    /// 2on2のチームAのメンバーが抜けました
    /// </summary>
    PHOTON_2ON2_LOST_TEAM_A_MEMBER = 912,
    /// <summary>
    /// 2on2のホストがチームリーダー決める人応答なし
    /// </summary>
    PHOTON_2ON2_TIMEOUT_TEAM_LEADER = 913,
    /// <summary>
    /// 2on2のホストが全員のマッチメイク情報収集が応答なし
    /// </summary>
    PHOTON_2ON2_TIMEOUT_MATCHING = 914,
    /// <summary>
    /// 2on2のチームBのメンバーがデッキ送信しない
    /// </summary>
    PHOTON_2ON2_TIMEOUT_TEAM_B_MEMBER = 915,
    /// <summary>
    /// 2on2のホストがクライアントのマッチメイク完了通知ないよ
    /// </summary>
    PHOTON_2ON2_TIMEOUT_ALL_PLAYERS_READY = 916,
    /// <summary>
    /// 各クライアントが応答ない
    /// </summary>
    PHOTON_2ON2_TIMEOUT_CLIENT = 917,

    #endregion

    /// <summary>
    /// PHOTONの未知のエラー
    /// </summary>
    PHOTON_UNEXPECTED_ERROR = 999,

    #region 1000 システム関連

    SYSTEM = 1000,
    SYSTEM_0001 = 1001,
    SYSTEM_0002 = 1002,
    SYSTEM_0003 = 1003,
    SYSTEM_0004 = 1004,
    SYSTEM_0005 = 1005,
    SYSTEM_0006 = 1006,
    SYSTEM_0007 = 1007,
    SYSTEM_0008 = 1008,
    SYSTEM_0009 = 1009,
    SYSTEM_0010 = 1010,
    SYSTEM_0011 = 1011,
    SYSTEM_0012 = 1012,
    SYSTEM_0013 = 1013,
    SYSTEM_0014 = 1014,

    #endregion

    #region 2000 プレイヤー関連

    PLAYER = 2000,
    PLAYER_0001 = 2001,
    PLAYER_0002 = 2002,
    PLAYER_0003 = 2003,
    PLAYER_0004 = 2004,
    PLAYER_0005 = 2005,
    PLAYER_0006 = 2006,
    PLAYER_0007 = 2007,
    PLAYER_0008 = 2008,
    PLAYER_0009 = 2009,
    PLAYER_0010 = 2010,
    PLAYER_0011 = 2011,
    PLAYER_0012 = 2012,
    PLAYER_0013 = 2013,
    PLAYER_0014 = 2014,
    PLAYER_0015 = 2015,
    PLAYER_0016 = 2016,
    PLAYER_0017 = 2017,
    PLAYER_0018 = 2018,
    PLAYER_0019 = 2019,
    PLAYER_0020 = 2020,
    PLAYER_0021 = 2021,
    PLAYER_0022 = 2022,
    PLAYER_0023 = 2023,

    #endregion

    #region 3000 カード関連

    CARD = 3000,
    CARD_0001 = 3001,
    CARD_0002 = 3002,
    CARD_0003 = 3003,
    CARD_0004 = 3004,
    CARD_0005 = 3005,
    CARD_0006 = 3006,
    CARD_0007 = 3007,
    CARD_0008 = 3008,
    CARD_0009 = 3009,
    CARD_0010 = 3010,
    CARD_0011 = 3011,
    CARD_0012 = 3012,
    CARD_0013 = 3013,
    CARD_0014 = 3014,
    CARD_0015 = 3015,
    CARD_0016 = 3016,
    CARD_0017 = 3017,
    CARD_0018 = 3018,
    CARD_0019 = 3019,
    CARD_0020 = 3020,

    #endregion

    #region 4000 ショップ関連

    SHOP = 4000,
    SHOP_0001 = 4001,
    SHOP_0002 = 4002,
    SHOP_0003 = 4003,
    SHOP_0004 = 4004,
    SHOP_0005 = 4005,
    SHOP_0006 = 4006,

    #endregion

    #region 5000 ガチャ関連

    GACHA = 5000,
    GACHA_0001 = 5001,
    GACHA_0002 = 5002,
    GACHA_0003 = 5003,
    GACHA_0004 = 5004,
    GACHA_0005 = 5005,
    GACHA_0006 = 5006,
    GACHA_0007 = 5007,
    GACHA_0008 = 5008,

    #endregion

    #region 6000 デッキ関連

    DECK = 6000,
    DECK_0001 = 6001,
    DECK_0002 = 6002,
    DECK_0003 = 6003,
    DECK_0004 = 6004,
    DECK_0005 = 6005,
    DECK_0006 = 6006,
    DECK_0007 = 6007,
    DECK_0008 = 6008,
    DECK_0009 = 6009,
    DECK_0010 = 6010,
    DECK_0011 = 6011,
    DECK_0012 = 6012,

    #endregion

    #region 7000 プレゼント関連

    PRESENT = 7000,
    PRESENT_0001 = 7001,
    PRESENT_0002 = 7002,
    PRESENT_0003 = 7003,
    PRESENT_0004 = 7004,
    PRESENT_0005 = 7005,
    PRESENT_0006 = 7006,
    PRESENT_0007 = 7007,
    PRESENT_0008 = 7008,
    PRESENT_0009 = 7009,
    PRESENT_0010 = 7010,
    PRESENT_0011 = 7011,
    PRESENT_0012 = 7012,
    PRESENT_0013 = 7013,
    PRESENT_0014 = 7014,
    PRESENT_0015 = 7015,

    #endregion

    #region 8000 チーム関連

    TEAM = 8000,
    TEAM_0001 = 8001,
    TEAM_0002 = 8002,
    TEAM_0003 = 8003,
    TEAM_0004 = 8004,
    TEAM_0005 = 8005,
    TEAM_0006 = 8006,
    TEAM_0007 = 8007,
    TEAM_0008 = 8008,
    TEAM_0009 = 8009,
    TEAM_0010 = 8010,
    TEAM_0011 = 8011,
    TEAM_0012 = 8012,
    TEAM_0013 = 8013,
    TEAM_0014 = 8014,
    TEAM_0015 = 8015,
    TEAM_0016 = 8016,
    TEAM_0017 = 8017,
    TEAM_0018 = 8018,
    TEAM_0019 = 8019,
    TEAM_0020 = 8020,
    TEAM_0021 = 8021,
    TEAM_0022 = 8022,
    TEAM_0023 = 8023,
    TEAM_0024 = 8024,
    TEAM_0025 = 8025,
    TEAM_0026 = 8026,
    TEAM_0027 = 8027,
    TEAM_0028 = 8028,
    TEAM_0029 = 8029,
    TEAM_0030 = 8030,
    TEAM_0031 = 8031,
    TEAM_0032 = 8032,
    TEAM_0033 = 8033,
    TEAM_0034 = 8034,
    TEAM_0035 = 8035,
    TEAM_0101 = 8101,
    TEAM_0102 = 8102,
    TEAM_0103 = 8103,
    TEAM_0104 = 8104,
    TEAM_0105 = 8105,

    #endregion

    #region 9000 ランキング関連

    RANKING = 9000,
    RANKING_0001 = 9001,
    RANKING_0002 = 9002,
    RANKING_0003 = 9003,

    #endregion

    #region 10000 バトル関連

    BATTLE = 10000,
    BATTLE_0001 = 10001,
    BATTLE_0002 = 10002,
    BATTLE_0003 = 10003,
    BATTLE_0004 = 10004,
    BATTLE_0005 = 10005,
    BATTLE_0006 = 10006,
    BATTLE_0007 = 10007,
    BATTLE_0008 = 10008,
    BATTLE_0009 = 10009,
    BATTLE_0010 = 10010,
    BATTLE_0011 = 10011,
    BATTLE_0012 = 10012,
    BATTLE_0013 = 10013,
    BATTLE_0014 = 10014,
    BATTLE_0015 = 10015,
    BATTLE_0016 = 10016,
    BATTLE_0017 = 10017,
    BATTLE_0018 = 10018,
    BATTLE_0019 = 10019,
    BATTLE_0020 = 10020,
    BATTLE_0021 = 10021,
    BATTLE_0022 = 10022,
    BATTLE_0023 = 10023,
    BATTLE_0024 = 10024,
    BATTLE_0025 = 10025,
    BATTLE_0026 = 10026,
    BATTLE_0027 = 10027,
    BATTLE_0028 = 10028,
    BATTLE_0029 = 10029,
    BATTLE_0030 = 10030,

    #endregion

    #region 12000 チュートリアル関連

    TUTORIAL = 12000,
    TUTORIAL_0001 = 12001,
    TUTORIAL_0002 = 12002,
    TUTORIAL_0003 = 12003,
    TUTORIAL_0004 = 12004,

    #endregion

    #region 13000 フレンド関連

    //------------------------------------
    //--- 2014/11/11
    //------------------------------------
    //[LINK-342]フレンド関連

    FRIEND = 13000,
    FRIEND_0001 = 13001,
    FRIEND_0002 = 13002,
    FRIEND_0003 = 13003,
    FRIEND_0004 = 13004,
    FRIEND_0005 = 13005,
    FRIEND_0006 = 13006,
    FRIEND_0007 = 13007,
    FRIEND_0008 = 13008,
    FRIEND_0009 = 13009,

    #endregion

    #region 14000  アイテムエラー

    //------------------------------------
    //--- 2014/11/14
    //------------------------------------
    //[LINK-394] アイテム・使用アイテム関連


    ITEM = 14000,         
    ITEM_0001 = 14001,   
    ITEM_0002 = 14002,    
    ITEM_0003 = 14003,    
    ITEM_0004 = 14004,    
    ITEM_0005 = 14005,    

    #endregion

    #region 15000 フラグ環境変数エラー

    //------------------------------------
    //--- 2014/11/15
    //------------------------------------
    //[LINK-402]フラグ・環境変数関連

    FLAG = 15000,
    FLAG_0001 = 15001,    
    FLAG_0002 = 15002,   
    FLAG_0003 = 15003,    
    FLAG_0004 = 15004,   
    FLAG_0005 = 15005,    
    FLAG_0006 = 15006,    


    #endregion

    #region 16000 タウン関連

    //------------------------------------
    //--- 2014/11/17
    //------------------------------------
    //[LINK-406]タウン関連

    TOWN = 16000,
    TOWN_0001 = 16001,    
    TOWN_0002 = 16002,   
    TOWN_0003 = 16003,    
    #endregion

    #region 17000 ミュート関連

    //------------------------------------
    //--- 2014/11/20
    //------------------------------------
    //[LINK-410]サウンド関連

    MUTE = 17000,
    MUTE_0001 = 17001,    
    MUTE_0002 = 17002,   
    MUTE_0003 = 17003,    
    MUTE_0004 = 17004,    
    MUTE_0005 = 17005,    
    MUTE_0006 = 17006,    

    #endregion

    #region 18000 ミッション系エラー

    //------------------------------------
    //--- 2014/11/09
    //------------------------------------
    //[LINK-282]ミッション関連

    MISSION = 11000,
    MISSION_0001 = 11001,   
    MISSION_0002 = 11002,    
    MISSION_0003 = 11003, 
    MISSION_0004 = 11004,    
    MISSION_0005 = 11005,    
    MISSION_0006 = 11006,  
    MISSION_0007 = 11007,    
    MISSION_0008 = 11008,     

    //------------------------------------
    //[LINK-822]广告查看任务
    LINK                    = 18000,
    LINK_0001               = 18001,
    LINK_0002               = 18002,

    #endregion

}
