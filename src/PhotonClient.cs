/*
 * Wraps a Photon LoadBalancingClient for a networked card battle. It creates, finds and joins
 * rooms in a default lobby or an SQL-filtered lobby, stores room and player state as Photon custom
 * properties, and relays battle, chat and player-state commands as raised events. Typed getters
 * and setters turn enum members into property keys and cast the stored objects, so each key must
 * be written and read with the same type. Incoming events go through OnEvent, which checks that
 * the sender's actor number owns the claimed player index before decoding. Battle commands that
 * arrive before a BattleContext is attached are queued until SetBattleContext, and each create or
 * join method first calls PreJoinRoom to drop state left from an earlier room.
 */
using Machikoro;
using Machikoro.Battle;
using ExitGames.Client.Photon.LoadBalancing;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

public static partial class PhotonPropertyEnumExtention {
    /// <summary>
    /// Looks up the enum member named by ToString and returns its name, so for a defined value the
    /// result equals ToString. A value with no named member formats as a number, GetMember returns
    /// an empty array and the [0] index throws IndexOutOfRangeException.
    /// </summary>
    public static string ToPropertyName(this Enum self) {
        var entityType = self.GetType();
        var memberInfo = entityType.GetMember(self.ToString())[0];
        return memberInfo.Name;

    }
}

/// <summary>
/// Every room and player key below comes from the enum member names, and the matchmaking methods,
/// property accessors and event handlers all share the one CurrentRoom and LocalPlayer of the base
/// client.
/// </summary>
public class PhotonClient : LoadBalancingClient {

    //---------------------------------------------------
    // PhotonClient內定義的Enum

    public enum PlayerProperty {
        /// <summary>
        /// Member names are the player custom property keys, through ToPropertyName or ToString, so
        /// renaming a member changes the key that every client in the room must use.
        /// </summary>
        None,
        PlayerId,
        PartnerId,
        PlayerIndex,
        AvatarId,
        PlayerSettings,
    }

    /// <summary>ルーム内にセットするカスタムプロパティーキー値</summary>
    public enum RoomProperty {
        /// <summary>
        /// Member names are the room custom property keys, so renaming a member changes the key
        /// seen by other clients and by the SQL filter strings.
        /// </summary>
        None,
        SearchPartnerId,
        SearchKey,
        MasterName,
        MasterAvatarId,
        MatchingTimeOutTime,
        RoomError,
        RandomSeed,
        RandomReward,
        NpcList,
        State,
        PlayerSettings,
        BattleSetting,
        /// <summary>
        /// C0 to C7 are the property names Photon's SQL lobby can filter on. CreateRoom fills them
        /// as the SQL key (C0), team leader ids (C1, C3), their keys (C2, C4), quest id (C5), team
        /// id (C6) and passcode (C7).
        /// </summary>
        C0,
        C1,
        C2,
        C3,
        C4,
        C5,
        C6,
        C7,
        BattleModel,
        BattleCommandHistory,
        /// <summary>
        /// Each ColorCard key holds the index of the player who owns that card, or
        /// InvalidPlayerIndex while it is free; CreateRoom starts all four at -1.
        /// </summary>
        ColorCard1,
        ColorCard2,
        ColorCard3,
        ColorCard4,
    }

    /// <summary>
    /// Values 0 to 11, cast to byte, are the keys of the hashtable sent with event code 1; the
    /// Option keys are present only when the option is nonzero.
    /// </summary>
    public enum EventBattleCommandIndex {
        CommandType,
        ClientIndex,
        PlayerIndex,
        Round,
        ContinuousTurnCount,
        Option0,
        Option1,
        Option2,
        Option3,
        Option4,
        Option5,
        Option6,
    }

    /// <summary>
    /// Byte keys of the hashtable sent with event code 3; the first three values equal those of
    /// EventBattleCommandIndex.
    /// </summary>
    public enum EventPlayerStateCommandIndex {
        CommandType,
        ClientIndex,
        PlayerIndex,
        Option0,
        Option1,
        Option2,
    }

    //---------------------------------------------------
    // PhotonClient内で使うConst定数定義

    public const string InvalidPasscode = "invalid";
    public const ulong InvalidTeamId = 0;
    public const int InvalidDeckIndex = -1;
    /// <summary>
    /// Also the free marker for colour cards and the value GetPlayerIntProperty returns for any
    /// missing int key.
    /// </summary>
    public const int InvalidPlayerIndex = -1;

    /// <summary>マッチング対象部屋を絞り込む条件式のフォーマット</summary>
    private const string RandomMatchingSqlFilterFormat = "C0 >= {0} AND C0 <= {1} AND C5 = {2} AND C6 = {3} AND C7 = \"{4}\"";

    /// <summary>再会ラリー相手の部屋を絞り込む条件式のフォーマット</summary>
    private const string ReunionPartnerSqlFormat = "(C1 = {0} AND C2 = {1}) OR (C3 = {0} AND C4 = {1})";

    /// <summary>Option</summary>
    /// <see cref="ExitGames.Client.Photon.LoadBalancing.RaiseEventOptions"/>
    public static RaiseEventOptions OptionsReceiveAll = new RaiseEventOptions() { Receivers = ReceiverGroup.All };
    /// <summary>
    /// All three option sets send to ReceiverGroup.All, which includes the sender, so a client's
    /// own battle, chat and state events also come back through OnEvent and are handled like remote
    /// ones.
    /// </summary>
    public static RaiseEventOptions OptionsChatMessage = new RaiseEventOptions() { Receivers = ReceiverGroup.All, CachingOption = EventCaching.DoNotCache };
    public static RaiseEventOptions OptionsPlayerStateCommand = new RaiseEventOptions() { Receivers = ReceiverGroup.All, CachingOption = EventCaching.DoNotCache };

    /// <summary>ロビー定義</summary>
    private readonly TypedLobby DefaultLobby = TypedLobby.Default;
    /// <summary>
    /// CreateRoom puts rooms with a nonzero sqlKey here, and JoinRoom's filtered path and
    /// ReunionPartnerRoom search here, so only rooms created in this lobby can match their SQL
    /// filters.
    /// </summary>
    private readonly TypedLobby SqlLobby = new TypedLobby("SqlLobby", LobbyType.SqlLobby);

    /// <summary>
    /// Null until SetBattleContext attaches a context; PreJoinRoom and Reset drop it, and while it
    /// is null incoming battle commands are queued or dropped.
    /// </summary>
    private Machikoro.Battle.BattleContext game;
    /// <summary>
    /// Invoked after each decoded player-state command has been pushed to the BattleContext queue.
    /// </summary>
    public Action<PlayerStateCommand> OnPlayerStateCommandAction;
    /// <summary>
    /// Holds battle commands received while no BattleContext is attached, in arrival order, until
    /// SetBattleContext drains them.
    /// </summary>
    private Queue<Machikoro.Battle.BattleCommand> battleCommandStoreQueue = new Queue<Machikoro.Battle.BattleCommand>();

    /// <summary>
    /// The client always connects over UDP.
    /// </summary>
    public PhotonClient() : base(ExitGames.Client.Photon.ConnectionProtocol.Udp) {
    }

    //---------------------------------------------------
    // データ

    /// <summary>駆逐用passcode</summary>
    public string RoomPasscode {
        // JoinRoom matches this C7 value exactly, both as an expected property and in the SQL
        // filter.
        get { return GetRoomStrProperty(PhotonClient.RoomProperty.C7); }
        set { SetRoomStrProperty(PhotonClient.RoomProperty.C7, value); }
    }

    /// <summary>駆逐用チームID</summary>
    public ulong RoomTeamId {
        // Only CreateRoom writes C6, and it stores a long, which is why this reads through the
        // long accessor.
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.C6); }
    }

    /// <summary>再会ラリー相手の検索ID</summary>
    public ulong RoomSearchPartnerId {
        // This key is not among CreateRoom's lobby-listed properties, so it is visible only to
        // clients inside the room.
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.SearchPartnerId); }
        set { SetRoomUlongProperty(PhotonClient.RoomProperty.SearchPartnerId, value); }
    }

    /// <summary>再会ラリー相手の検索キー</summary>
    public ulong RoomSearchKey {
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.SearchKey); }
        set { SetRoomUlongProperty(PhotonClient.RoomProperty.SearchKey, value); }
    }

    /// <summary>チーム0のリーダーID</summary>
    public ulong RoomTeamALeaderPlayerId {
        // A nonzero value switches SetupRoomPlayers from join-order seating to team seating.
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.C1); }
        set { SetRoomUlongProperty(PhotonClient.RoomProperty.C1, value); }
    }

    /// <summary>チーム1のリーダーID</summary>
    public ulong RoomTeamBLeaderPlayerId {
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.C3); }
        set { SetRoomUlongProperty(PhotonClient.RoomProperty.C3, value); }
    }

    /// <summary>チーム0の再会KEY</summary>
    public ulong RoomTeamAKey {
        // Paired with C1 in the reunion filter, which matches a room on both values together.
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.C2); }
        set { SetRoomUlongProperty(PhotonClient.RoomProperty.C2, value); }
    }

    /// <summary>チーム1の再会KEY</summary>
    public ulong RoomTeamBKey {
        get { return GetRoomUlongProperty(PhotonClient.RoomProperty.C4); }
        set { SetRoomUlongProperty(PhotonClient.RoomProperty.C4, value); }
    }

    /// <summary>クエストID</summary>
    public int RoomQuestId {
        // CreateRoom stores C5 as an int, so it must be read through the int accessor.
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.C5); }
    }

    /// <summary>部屋作成者の名前</summary>
    public string RoomMasterName {
        // Listed in the lobby properties, so room lists can show the creator's name without
        // joining.
        get { return GetRoomStrProperty(PhotonClient.RoomProperty.MasterName); }
        set { SetRoomStrProperty(PhotonClient.RoomProperty.MasterName, value); }
    }

    /// <summary>部屋作成者のアバターID</summary>
    public int RoomMasterAvatarId {
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.MasterAvatarId); }
        set { SetRoomIntProperty(PhotonClient.RoomProperty.MasterAvatarId, value); }
    }

    /// <summary>マッチング待ち タイムアウトする時間(UnixTime)</summary>
    public long RoomMatchingTimeOutTime {
        // Reads 0 when absent, which makes IsMatching false.
        get { return GetRoomLongProperty(PhotonClient.RoomProperty.MatchingTimeOutTime); }
        set { SetRoomLongProperty(PhotonClient.RoomProperty.MatchingTimeOutTime, value); }
    }

    /// <summary>部屋作成者 エラー番号の設定</summary>
    public WebApiErrorCode RoomError {
        // 設定値はマスタークライアントだけが参照可能
        get { return (WebApiErrorCode)GetRoomIntProperty(PhotonClient.RoomProperty.RoomError); }
        // On a non-master client the setter writes nothing and raises no error.
        set { if (LocalPlayer.IsMasterClient) SetRoomIntProperty(PhotonClient.RoomProperty.RoomError, (int)value); }
    }

    /// <summary>ランダムシード値</summary>
    public int RoomRandomSeed {
        // 設定値はマスタークライアントだけが参照可能
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.RandomSeed); }
        // As with RoomError, only the master client's writes are sent.
        set { if (LocalPlayer.IsMasterClient) SetRoomIntProperty(PhotonClient.RoomProperty.RandomSeed, value); }
    }

    /// <summary>報酬対象情報</summary>
    public Machikoro.Battle.BattleReward[] RoomRewards {
        // Stored as plain JSON without encryption; any exception thrown while parsing is swallowed
        // and null is returned.
        get {
            string json = GetRoomStrProperty(PhotonClient.RoomProperty.RandomReward);
            try {
                Machikoro.Battle.BattleReward[] rewards = LitJson.JsonMapper.ToObject<Machikoro.Battle.BattleReward[]>(json);
                return rewards;
            }
            catch (Exception) { }
            return null;
        }
        set {
            // Non-master writes are silently ignored.
            if (LocalPlayer.IsMasterClient) {
                string json = LitJson.JsonMapper.ToJson(value);
                SetRoomStrProperty(PhotonClient.RoomProperty.RandomReward, json);
            }
        }
    }

    /// <summary>ランダムに抽選されたNpc list</summary>
    public int[] RoomNpcList {
        // 設定値はマスタークライアントだけが参照可能
        get { return GetRoomIntArrayProperty(PhotonClient.RoomProperty.NpcList); }
        // Stored as a raw int array rather than JSON, so it is neither encrypted nor parsed.
        set { if (LocalPlayer.IsMasterClient) SetRoomIntArrayProperty(PhotonClient.RoomProperty.NpcList, value); }
    }

    /// <summary>対戦状態</summary>
    public GameState RoomState {
        // 設定値はマスタークライアントだけが参照可能
        get { return (GameState)GetRoomIntProperty(PhotonClient.RoomProperty.State); }
        // Stored as the int value of GameState and cast back on read.
        set { if (LocalPlayer.IsMasterClient) SetRoomIntProperty(PhotonClient.RoomProperty.State, (int)value); }
    }

    /// <summary>プレイヤー設定情報</summary>
    public BattlePlayerSettings[] RoomPlayerSettings {
        get {
            string json = GetRoomStrProperty(PhotonClient.RoomProperty.PlayerSettings);
            // The empty placeholder written by CreateRoom decrypts to empty text, which reads as
            // null: no settings until the master writes them.
            if (json == null) {
                return null;
            }
            // Only a non-null stored string is decrypted, and the plain text is then parsed as a
            // JSON array.
            json = Crypt.DecryptString(json);
            return LitJson.JsonMapper.ToObject<BattlePlayerSettings[]>(json);
        }
        set {
            string json = LitJson.JsonMapper.ToJson(value);
            // Only a non-null value is encrypted; for null, the serializer's output is stored as
            // it is.
            if (value != null) {
                json = Crypt.EncryptString(json);
            }
            SetRoomStrProperty(PhotonClient.RoomProperty.PlayerSettings, json);
        }
    }

    /// <summary>バトルモデル情報</summary>
    public BattleModel RoomBattleModel {
        // Same encrypted JSON pattern as RoomPlayerSettings, for a single BattleModel object.
        get {
            string json = GetRoomStrProperty(PhotonClient.RoomProperty.BattleModel);
            if (json == null) {
                return null;
            }
            json = Crypt.DecryptString(json);
            return LitJson.JsonMapper.ToObject<BattleModel>(json);
        }
        set {
            string json = LitJson.JsonMapper.ToJson(value);
            if (value != null) {
                json = Crypt.EncryptString(json);
            }
            SetRoomStrProperty(PhotonClient.RoomProperty.BattleModel, json);
        }
    }

    /// <summary>部屋全体に対するバトルコマンドの蓄積ヒストリー</summary>
    public int[] RoomBattleCommandHistry {
        // Same encrypted JSON pattern, holding the whole command history as one int array.
        get {
            string json = GetRoomStrProperty(PhotonClient.RoomProperty.BattleCommandHistory);
            if (json == null) {
                return null;
            }
            json = Crypt.DecryptString(json);
            return LitJson.JsonMapper.ToObject<int[]>(json);
        }
        set {
            string json = LitJson.JsonMapper.ToJson(value);
            if (value != null) {
                json = Crypt.EncryptString(json);
            }
            SetRoomStrProperty(PhotonClient.RoomProperty.BattleCommandHistory, json);
        }
    }

    /// <summary>sql filter参照値設定</summary>
    public int RoomSqlKey {
        // JoinRoom's SQL filter accepts a room only when this C0 value lies between sqlFilterMin
        // and sqlFilterMax inclusive.
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.C0); }
        set { if (LocalPlayer.IsMasterClient) SetRoomIntProperty(PhotonClient.RoomProperty.C0, value); }
    }

    /// <summary>
    /// An absent key reads as 0, which the colour card checks treat as player index 0, so they
    /// depend on CreateRoom's initial -1 values.
    /// </summary>
    public int RoomColorCard1 {
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.ColorCard1); }
    }

    public int RoomColorCard2 {
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.ColorCard2); }
    }

    public int RoomColorCard3 {
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.ColorCard3); }
    }

    public int RoomColorCard4 {
        get { return GetRoomIntProperty(PhotonClient.RoomProperty.ColorCard4); }
    }

    /// <summary>
    /// Claims a card by compare-and-set from free (-1) to playerIndex. For example, cardIndex 2
    /// selects ColorCard3; if it reads -1 and playerIndex is 1, 1 is sent with -1 expected. A true
    /// result means the claim was already held or the request was sent, not that the server
    /// accepted it.
    /// </summary>
    public bool RequestColorCard(int playerIndex, int cardIndex) {
        bool result = false;
        PhotonClient.RoomProperty type = PhotonClient.RoomProperty.ColorCard1;
        switch(cardIndex) {
        case 0:
            type = PhotonClient.RoomProperty.ColorCard1;
            break;
        case 1:
            type = PhotonClient.RoomProperty.ColorCard2;
            break;
        case 2:
            type = PhotonClient.RoomProperty.ColorCard3;
            break;
        case 3:
            type = PhotonClient.RoomProperty.ColorCard4;
            break;
        default:
            return false;
        }
        // Returns false without sending when the local copy already shows another owner.
        result = SetRoomIntProperty(type, playerIndex, PhotonClient.InvalidPlayerIndex);
        return result;
    }

    /// <summary>
    /// Compares the local copy of the owner; a cardIndex outside 0 to 3 gives false.
    /// </summary>
    public bool IsOwnColorCard(int playerIndex, int cardIndex) {
        switch(cardIndex) {
        case 0:
            return RoomColorCard1 == playerIndex;
        case 1:
            return RoomColorCard2 == playerIndex;
        case 2:
            return RoomColorCard3 == playerIndex;
        case 3:
            return RoomColorCard4 == playerIndex;
        default:
            return false;
        }
    }

    /// <summary>
    /// A cardIndex outside 0 to 3 gives InvalidPlayerIndex.
    /// </summary>
    public int GetColorCardOwnedPlayerIndex(int cardIndex) {
        switch(cardIndex) {
        case 0:
            return RoomColorCard1;
        case 1:
            return RoomColorCard2;
        case 2:
            return RoomColorCard3;
        case 3:
            return RoomColorCard4;
        default:
            return PhotonClient.InvalidPlayerIndex;
        }
    }

    /// <summary>
    /// A cardIndex outside 0 to 3 gives false, so an invalid index never looks free.
    /// </summary>
    public bool IsFreeColorCard(int cardIndex) {
        switch (cardIndex) {
        case 0:
            return RoomColorCard1 == PhotonClient.InvalidPlayerIndex;
        case 1:
            return RoomColorCard2 == PhotonClient.InvalidPlayerIndex;
        case 2:
            return RoomColorCard3 == PhotonClient.InvalidPlayerIndex;
        case 3:
            return RoomColorCard4 == PhotonClient.InvalidPlayerIndex;
        default:
            return false;
        }
    }

    /// <summary>
    /// CustomRoomプロパティ値の設定/取得を行うメソッド群
    /// </summary>
    public object GetRoomObjProperty(PhotonClient.RoomProperty prop) {
        // Returns null both when there is no room and when the key is missing, so callers cannot
        // tell those apart from a stored null.
        Room room = CurrentRoom;
        if (room != null) {
            ExitGames.Client.Photon.Hashtable prop2 = room.CustomProperties;
            object value;
            if (prop2.TryGetValue(prop.ToPropertyName(), out value)) {
                return value;
            }
        }
        return null;
    }
    public bool SetRoomObjProperty(PhotonClient.RoomProperty prop, object value) {
        Room room = CurrentRoom;
        if (room == null) {
            return false;
        }
        ExitGames.Client.Photon.Hashtable properties = room.CustomProperties;
        // すぐにプロパティを書きたいので、ローカルオブジェクトのプロパティーをすぐに書き換える
        properties[prop.ToString()] = value;
        // The same key and value then go to the server, which passes them on to the other clients
        // in the room.
        room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
            { prop.ToPropertyName(), value }
                    });
        // Returns true once the request is made; a later server rejection does not change this
        // result.
        return true;
    }
    /// <summary>
    /// Check-and-set write: the server applies value only if the property still equals
    /// expectedValue. This overload does not write the local table itself.
    /// </summary>
    public bool SetRoomObjProperty(PhotonClient.RoomProperty prop, object value, object expectedValue) {
        Room room = CurrentRoom;
        if (room == null) {
            return false;
        }
        room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
                {prop.ToPropertyName(), value }
            }, new ExitGames.Client.Photon.Hashtable() {
                { prop.ToString(), expectedValue }
            });
        return true;
    }
    /// <summary>
    /// The stored object is cast directly, so a non-string value under this key throws
    /// InvalidCastException.
    /// </summary>
    public string GetRoomStrProperty(PhotonClient.RoomProperty prop) {
        object value = GetRoomObjProperty(prop);
        if (value == null) {
            return null;
        }
        return (string)value;
    }
    public bool SetRoomStrProperty(PhotonClient.RoomProperty prop, string value) {
        string prevValue = GetRoomStrProperty(prop);
        // Equal values skip the send and report success; with no current room, writing null also
        // reports true because the missing value reads as null.
        if (prevValue == value) {
            return true;
        }
        return SetRoomObjProperty(prop, value);
    }
    /// <summary>
    /// Unboxing needs the exact stored type, so a key stored as long, such as C1 to C4 or C6,
    /// throws here. An absent key reads as 0.
    /// </summary>
    public int GetRoomIntProperty(PhotonClient.RoomProperty prop) {
        object value = GetRoomObjProperty(prop);
        if (value == null) {
            return 0;
        }
        return (int)value;
    }
    public bool SetRoomIntProperty(PhotonClient.RoomProperty prop, int value) {
        int prevValue = GetRoomIntProperty(prop);
        if (prevValue == value) {
            return true;
        }
        return SetRoomObjProperty(prop, value);
    }
    /// <summary>
    /// Example: the value reads -1, value is 2 and expectedValue is -1, so the check-and-set is
    /// sent. If it already reads 2, the result is true with no send; if it reads 0, the result is
    /// false.
    /// </summary>
    public bool SetRoomIntProperty(PhotonClient.RoomProperty prop, int value, int expectedValue) {
        int prevValue = GetRoomIntProperty(prop);
        if (prevValue == value) {
            return true;
        }
        if (prevValue != expectedValue) {
            return false;
        }
        return SetRoomObjProperty(prop, value, expectedValue);
    }
    /// <summary>
    /// The value is stored as a long and reinterpreted in the default unchecked context, so
    /// ulong.MaxValue is stored as -1 and reads back as ulong.MaxValue.
    /// </summary>
    public ulong GetRoomUlongProperty(PhotonClient.RoomProperty prop) {
        return (ulong)GetRoomLongProperty(prop);
    }
    public bool SetRoomUlongProperty(PhotonClient.RoomProperty prop, ulong value) {
        return SetRoomLongProperty(prop, (long)value);
    }
    public long GetRoomLongProperty(PhotonClient.RoomProperty prop) {
        object value = GetRoomObjProperty(prop);
        if (value == null) {
            return 0;
        }
        return (long)value;
    }
    public bool SetRoomLongProperty(PhotonClient.RoomProperty prop, long value) {
        long prevValue = GetRoomLongProperty(prop);
        if (prevValue == value) {
            return true;
        }
        return SetRoomObjProperty(prop, value);
    }
    /// <summary>
    /// Returns null when absent; the setter always sends, with no comparison against the previous
    /// array.
    /// </summary>
    public int[] GetRoomIntArrayProperty(PhotonClient.RoomProperty prop) {
        object value = GetRoomObjProperty(prop);
        return (int[])value;
    }
    public bool SetRoomIntArrayProperty(PhotonClient.RoomProperty prop, int[] value) {
        return SetRoomObjProperty(prop, value);
    }
    /// <summary>
    /// Stored as int 1 or 0; any positive stored value reads as true and an absent key reads as
    /// false.
    /// </summary>
    public bool GetRoomBoolProperty(PhotonClient.RoomProperty prop) {
        return (GetRoomIntProperty(prop) > 0);
    }
    public bool SetRoomBoolProperty(PhotonClient.RoomProperty prop, bool value) {
        return SetRoomIntProperty(prop, (value? 1 : 0));
    }



    //---------------------------------------------------
    // プレイヤーに付随するカスタムプロパティーへのアクセスマクロ

    /// <summary>プレイヤーアバターID</summary>
    public int AvatarId {
        // A missing AvatarId reads as InvalidPlayerIndex (-1), because it goes through the int
        // getter's fallback.
        get { return GetPlayerIntProperty(LocalPlayer, PhotonClient.PlayerProperty.AvatarId); }
        set { SetPlayerIntProperty(LocalPlayer, PhotonClient.PlayerProperty.AvatarId, value); }
    }

    /// <summary>PhotonID</summary>
    public int PhotonId {
        // The Photon actor number, which ValidateActorNr compares with the sender of incoming
        // events.
        get { return LocalPlayer.ID; }
    }

    /// <summary>プレイヤーID</summary>
    public ulong PlayerId {
        get { return GetPlayerUlongProperty(LocalPlayer, PhotonClient.PlayerProperty.PlayerId); }
        set { SetPlayerUlongProperty(LocalPlayer, PhotonClient.PlayerProperty.PlayerId, value); }
    }

    /// <summary>パートナーID</summary>
    public ulong PartnerId {
        get { return GetPlayerUlongProperty(LocalPlayer, PhotonClient.PlayerProperty.PartnerId); }
        set { SetPlayerUlongProperty(LocalPlayer, PhotonClient.PlayerProperty.PartnerId, value); }
    }

    /// <summary>クライアントID</summary>
    public int ClientIndex {
        // Always equal to PlayerIndex; the two names read the same property.
        get { return PlayerIndex; }
    }

    /// <summary>プレイヤーインデックス</summary>
    public int PlayerIndex {
        // Reads -1 until a value has been set, for example by SetupPlayer or SetupRoomPlayers.
        get { return GetPlayerIntProperty(LocalPlayer, PhotonClient.PlayerProperty.PlayerIndex); }
        set { SetPlayerIntProperty(LocalPlayer, PhotonClient.PlayerProperty.PlayerIndex, value); }
    }

    /// <summary>初期化が終わったかどうか</summary>
    public bool IsReady {
        // True as soon as any PlayerSettings string is stored, encrypted or not.
        get { return IsPlayerReady(LocalPlayer); }
    }

    /// <summary>プレイヤー設定情報のJson文字列を設定/取得する</summary>
    /// <see cref="IsReady"/>は取得成功した時点でtrueを返す
    public string PlayerSettings {
        // Returns null for both a missing and an empty value, and otherwise returns the decrypted
        // JSON text.
        get {
            string json = GetPlayerStrProperty(LocalPlayer, PhotonClient.PlayerProperty.PlayerSettings);
            if(string.IsNullOrEmpty(json)) {

                return null;
            }
            json = Crypt.DecryptString(json);
            return json;
        }
        set {
            string json = value;
            // Null or empty input is stored without encryption, and a null value makes IsReady
            // false.
            if(string.IsNullOrEmpty(json) == false) {
                json = Crypt.EncryptString(json);
            }
            SetPlayerStrProperty(LocalPlayer, PhotonClient.PlayerProperty.PlayerSettings, json);
        }
    }

    /// <summary>player.IDをキーにしたそれぞれのプレイヤーカスタムプロパティアクセスメソッド</summary>
    public ulong GetPlayerId(Player player) {
        // Reads 0 when the player has no PlayerId, through the long getter's fallback.
        var index = PhotonClient.PlayerProperty.PlayerId;
        return GetPlayerUlongProperty(player, index);
    }

    /// <summary>player.IDをキーにしたそれぞれのプレイヤーカスタムプロパティアクセスメソッド</summary>
    public int GetPlayerIndex(Player player) {
        var index = PhotonClient.PlayerProperty.PlayerIndex;
        return GetPlayerIntProperty(player, index);
    }

    /// <summary>player.IDをキーにしたそれぞれのプレイヤーカスタムプロパティアクセスメソッド</summary>
    public int GetPlayerAvatarId(Player player) {
        var index = PhotonClient.PlayerProperty.AvatarId;
        return GetPlayerIntProperty(player, index);
    }
    /// <summary>自分の初期化が終わったかどうか</summary>
    public bool IsLocalPlayerReady() {
        return IsPlayerReady(LocalPlayer);
    }

    /// <summary>player.IDをキーにしたそれぞれのプレイヤーカスタムプロパティアクセスメソッド</summary>
    public bool IsPlayerReady(Player player) {
        // Any non-null string counts as ready, including an empty one.
        var key = PhotonClient.PlayerProperty.PlayerSettings;
        var value = GetPlayerStrProperty(player, key);
        return (value != null);
    }

    /// <summary>player.IDをキーにしたそれぞれのプレイヤーカスタムプロパティアクセスメソッド</summary>
    public string GetPlayerSettings(Player player) {
        // Unlike the PlayerSettings property, null or empty values are returned as stored instead
        // of being turned into null.
        var key = PhotonClient.PlayerProperty.PlayerSettings;
        string json = GetPlayerStrProperty(player, key);
        if (!string.IsNullOrEmpty(json)) {
            json = Crypt.DecryptString(json);
        }
        return json;
    }

    /// <summary>それぞれのプレイヤーカスタムプロパティアクセスメソッド</summary>
    public string GetPlayerStrProperty(Player player, PhotonClient.PlayerProperty prop) {
        // The stored object is cast directly, so a non-string value under this key throws
        // InvalidCastException.
        ExitGames.Client.Photon.Hashtable customValues = player.CustomProperties;
        object value;
        if (customValues.TryGetValue(prop.ToPropertyName(), out value)) {
            string result = (string)value;
            return result;
        }
        return null;
    }
    public bool SetPlayerStrProperty(Player player, PhotonClient.PlayerProperty prop, string value) {
        ExitGames.Client.Photon.Hashtable customValues = player.CustomProperties;
        object prevValue;
        // Sends only when the key is missing or the value differs, and returns true in every case.
        // The local table is not written here.
        if (customValues.TryGetValue(prop.ToPropertyName(), out prevValue) == false || (string)prevValue != value) {
            player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
                { prop.ToString(), value }
            });
        }
        return true;
    }
    public int GetPlayerIntProperty(Player player, PhotonClient.PlayerProperty prop) {
        ExitGames.Client.Photon.Hashtable customValues = player.CustomProperties;
        object value;
        if (customValues.TryGetValue(prop.ToPropertyName(), out value)) {
            // Unboxing needs an int; a value stored under the key as another type throws
            // InvalidCastException.
            int result = (int)value;
            return result;
        }
        // The same -1 fallback applies to every int key, including AvatarId.
        return PhotonClient.InvalidPlayerIndex;
    }
    public bool SetPlayerIntProperty(Player player, PhotonClient.PlayerProperty prop, int value) {
        ExitGames.Client.Photon.Hashtable customValues = player.CustomProperties;
        object prevValue;
        if (customValues.TryGetValue(prop.ToPropertyName(), out prevValue) == false || (int)prevValue != value) {
            player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
                { prop.ToString(), value }
            });
        }
        return true;
    }
    public long GetPlayerLongProperty(Player player, PhotonClient.PlayerProperty prop) {
        ExitGames.Client.Photon.Hashtable customValues = player.CustomProperties;
        object value;
        if (customValues.TryGetValue(prop.ToPropertyName(), out value)) {
            long result = (long)value;
            return result;
        }
        // Missing long keys read as 0.
        return 0;
    }
    public bool SetPlayerLongProperty(Player player, PhotonClient.PlayerProperty prop, long value) {
        ExitGames.Client.Photon.Hashtable customValues = player.CustomProperties;
        object prevValue;
        if (customValues.TryGetValue(prop.ToPropertyName(), out prevValue) == false || (long)prevValue != value) {
            player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {
                { prop.ToString(), value }
            });
        }
        return true;
    }
    public ulong GetPlayerUlongProperty(Player player, PhotonClient.PlayerProperty prop) {
        // Reinterprets the stored long in the default unchecked context, mirroring the setter's
        // cast.
        return (ulong)GetPlayerLongProperty(player, prop);
    }
    public bool SetPlayerUlongProperty(Player player, PhotonClient.PlayerProperty prop, ulong value) {
        return SetPlayerLongProperty(player, prop, (long)value);
    }
    public bool GetPlayerBoolProperty(Player player, PhotonClient.PlayerProperty prop) {
        return (GetPlayerIntProperty(player, prop) > 0);
    }
    public bool SetPlayerBoolProperty(Player player, PhotonClient.PlayerProperty prop, bool value) {
        // Stored as 1 or 0 in the int property.
        return SetPlayerIntProperty(player, prop, (value ? 1 : 0));
    }

    //---------------------------------------------------
    // 通信処理開始

    /// <summary>ロビーに入る</summary>
    public void Initialize() {
        // Only selects the lobby; it neither connects nor joins.
        CurrentLobby = DefaultLobby;
    }

    /// <summary>ロビーに入る</summary>
    public void InitializeForRejoin(QuestCategory questCategory) {
        // Friend and raid battles use the default lobby, and every other category uses the SQL
        // lobby.
        if (questCategory.IsFriendBattle() || questCategory.IsRaidBattle()) {
            CurrentLobby = DefaultLobby;
        } else {
            CurrentLobby = SqlLobby;
        }
    }

    /// <summary>プレイヤーに関する情報を設定する</summary>
    public void ConnectPhotonServer(string masterServerAddress, string appId, string appVersion, string playerName, ulong userId) {
        // These fields are read by Connect, so they must all be set before it runs.
        MasterServerAddress = masterServerAddress;
        AppId = appId;
        AppVersion = appVersion;
        NickName = playerName;
        // The numeric user id goes to Photon as its decimal string.
        UserId = userId.ToString();
        Connect();
    }

    /// <summary>遅延した入室前の初期化設定</summary>
    public void SetupPlayer(int playerIndex) {
        // Copies name, id and avatar from the shared player view model into the local player's
        // properties.
        PlayerInfoViewModel state = MachikoroClient.ViewModel.PlayerInfo;
        NickName = state.Name;
        PlayerId = state.PlayerId;
        PartnerId = 0;
        AvatarId = state.AvatarImageId;
        PlayerIndex = playerIndex;
        // Clearing the settings makes IsReady false until the settings are written again.
        PlayerSettings = null;
    }




    //---------------------------------------------------
    // 送受信

    // リファレンス
    // https://doc.photonengine.com/ja-jp/pun/v2/gameplay/rpcsandraiseevent
    // https://doc.photonengine.com/ja-jp/pun/v2/gameplay/web-extensions/rpc#custom_events (raiseEvent を使ってRPC)

    public bool IsJoinedLobby {
        // True only in the JoinedLobby state, which CreateRoom and both JoinRoom overloads
        // require.
        get { return (State == ClientState.JoinedLobby); }
    }

    public bool IsJoinedRoom {
        // True only in the Joined state, which LeaveRoom requires.
        get { return (State == ClientState.Joined); }
    }

    /// <summary>
    /// Called at the start of each create and join method, so commands and errors from a previous
    /// room cannot reach the next battle.
    /// </summary>
    private void PreJoinRoom() {
        game = null; // ゲームを直接参照するのを止める
        // Clearing the local settings makes IsReady false for the new room.
        PlayerSettings = null;

        // The player-state queue is static on BattleContext, so it is cleared here as well as the
        // instance queue.
        BattleContext.ClearPlayerStateCommandQueue();
        battleCommandStoreQueue.Clear();
        LastErrorCode = 0;
        // RejoinRoom sets the flag again after this reset, so the call order there matters.
        rejoinRoom = false;
    }

    public string ErrorMessageToShow { get; set; }

    public bool IsMatching {
        get {
            // True while a timeout time is set; an absent value reads 0 and gives false.
            return RoomMatchingTimeOutTime > 0;
        }
    }

    /// <summary>マッチング制限時間 残り秒数</summary>
    public int MatchingRamainingTime {
        // Example: timeout 1000 and server time 970 give 30 seconds. Once the server time passes
        // the timeout the result is negative.
        get {
            // 素早い反応のために時刻開始の管理はクライアントで行う(サーバから取得する時刻は最小1秒単位のため早めに開始しないと遅れる)
            // ただし、ラグによる誤差はある
            return (int)(RoomMatchingTimeOutTime - MachikoroClient.ServerUnixTime);   // サーバから取得した時刻を使う(OS時刻からの差分で処理)
        }
    }
    /// <summary>
    /// While true, battle commands that arrive with no BattleContext are dropped instead of queued.
    /// </summary>
    private bool rejoinRoom = false;


    //---------------------------------------------------
    /// <summary>部屋作成</summary>
    public bool CreateRoom(bool isOpened, string passcode, ulong teamId, int questId, int maxPlayers, int sqlKey = 0) {
        // Fails without sending anything unless the client is in a lobby.
        if (IsJoinedLobby == false) {
            return false;
        }
        PreJoinRoom();

        // A null room name lets the Photon server assign a unique name.
        string roomName = null;
        // プレイヤー名取得
        var playerInfoViewModel = MachikoroClient.ViewModel.PlayerInfo;
        string masterPlayerName = playerInfoViewModel.Name;
        int masterPlayerAvatarId = playerInfoViewModel.AvatarImageId;

        string MasterName = PhotonClient.RoomProperty.MasterName.ToString();
        string MasterAvatarId = PhotonClient.RoomProperty.MasterAvatarId.ToString();

        // Matchmaking filters can only use properties listed for the lobby, so C0 to C7 must be
        // listed here for JoinRoom and ReunionPartnerRoom to find the room.
        string[] propertiesListedInLobby = new string[] {
            // SqlFilterは最大5つしか取れないので16進で3桁(12ビット)使用可能、MatchingTimeOutは取得項目から削除 -> 変わりにMasterNameを入れる
            MasterName, MasterAvatarId, PhotonClient.RoomProperty.C0.ToString(), PhotonClient.RoomProperty.C1.ToString(), PhotonClient.RoomProperty.C2.ToString(), PhotonClient.RoomProperty.C3.ToString(), PhotonClient.RoomProperty.C4.ToString(), PhotonClient.RoomProperty.C5.ToString(), PhotonClient.RoomProperty.C6.ToString(), PhotonClient.RoomProperty.C7.ToString(),
        };

        // マスタープレイヤー
        string PlayerSettings = PhotonClient.RoomProperty.PlayerSettings.ToString();
        string BattleSetting = PhotonClient.RoomProperty.BattleSetting.ToString();
        string BattleModel = PhotonClient.RoomProperty.BattleModel.ToString();
        string BattleCommandHistory = PhotonClient.RoomProperty.BattleCommandHistory.ToString();

        string C0 = PhotonClient.RoomProperty.C0.ToString();
        string C1 = PhotonClient.RoomProperty.C1.ToString();
        string C2 = PhotonClient.RoomProperty.C2.ToString();
        string C3 = PhotonClient.RoomProperty.C3.ToString();
        string C4 = PhotonClient.RoomProperty.C4.ToString();
        string C5 = PhotonClient.RoomProperty.C5.ToString();
        string C6 = PhotonClient.RoomProperty.C6.ToString();
        string C7 = PhotonClient.RoomProperty.C7.ToString();

        string ColorCard1 = PhotonClient.RoomProperty.ColorCard1.ToString();
        string ColorCard2 = PhotonClient.RoomProperty.ColorCard2.ToString();
        string ColorCard3 = PhotonClient.RoomProperty.ColorCard3.ToString();
        string ColorCard4 = PhotonClient.RoomProperty.ColorCard4.ToString();

        // The stored types fix how each key must be read: C1 to C4 and C6 are longs, C0, C5 and
        // the colour cards are ints, and the settings, model and history start as empty strings.
        var roomProp = new ExitGames.Client.Photon.Hashtable() {
                { MasterName, masterPlayerName },
                { MasterAvatarId, masterPlayerAvatarId },
                { PlayerSettings, string.Empty },
                { BattleSetting, string.Empty },
                { BattleModel, string.Empty },
                { BattleCommandHistory, string.Empty },
                { C0, sqlKey },
                { C1, 0L },
                { C2, 0L },
                { C3, 0L },
                { C4, 0L },
                { C5, questId },
                { C6, (long)teamId },
                { C7, passcode },
                { ColorCard1, PhotonClient.InvalidPlayerIndex },
                { ColorCard2, PhotonClient.InvalidPlayerIndex },
                { ColorCard3, PhotonClient.InvalidPlayerIndex },
                { ColorCard4, PhotonClient.InvalidPlayerIndex },
            };
        // MaxPlayers is cast to byte, so maxPlayers must be between 0 and 255.
        var options = new RoomOptions() {
            IsVisible = isOpened,
            IsOpen = isOpened,
            CheckUserOnJoin = true,
            CleanupCacheOnLeave = true,
            MaxPlayers = (byte)maxPlayers,
            // マスターが入室した時点で初期値が作られるプロパティ群。マスターのバージョンにかかわらず先に定義できる。
            CustomRoomProperties = roomProp,
            //部屋一覧に表示する際のプロパティ群  参加プレイヤー人数は部屋条件の一つスとして指定できるため、Customプロパティに入れる必要はなし
            CustomRoomPropertiesForLobby = propertiesListedInLobby
        };
        // A nonzero sqlKey places the room in the SQL lobby so that its C0 can be range-filtered;
        // otherwise the room goes to the default lobby, though C0 is still written.
        if (sqlKey != 0) {
            return OpCreateRoom(roomName, options, SqlLobby);
        }
        else {
            return OpCreateRoom(roomName, options, DefaultLobby);
        }
    }

    //---------------------------------------------------
    /// <summary>入室</summary>
    public bool JoinRoom(string passcode, ulong teamId, int questId, int maxPlayers, int sqlFilterMin = 0, int sqlFilterMax = 0) {
        // Fails without sending anything unless the client is in a lobby.
        if (IsJoinedLobby == false) {
            return false;
        }
        PreJoinRoom();

        string C5 = PhotonClient.RoomProperty.C5.ToString();
        string C6 = PhotonClient.RoomProperty.C6.ToString();
        string C7 = PhotonClient.RoomProperty.C7.ToString();

        var customRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // The passcode is matched only when one is given, the team id always, and the quest id
        // only when it is positive.
        if (string.IsNullOrEmpty(passcode) == false) {
            customRoomProperties[C7] = passcode;
        }
        customRoomProperties[C6] = (long)teamId;
        if (questId > 0) {
            customRoomProperties[C5] = questId;
        }
        // The SQL path is used only when both bounds are positive; otherwise matching relies on
        // the expected properties in the default lobby.
        if (sqlFilterMin > 0 && sqlFilterMax > 0) {
            // Double quotes are doubled so the passcode stays inside the quoted SQL literal; a
            // null passcode formats as an empty string.
            string escapedPasscode = (passcode == null) ? null : passcode.Replace("\"", "\"\"");
            // Example: min 1, max 3, quest 10, team 0, passcode a give: C0 >= 1 AND C0 <= 3 AND C5
            // = 10 AND C6 = 0 AND C7 = "a".
            string filterSql = string.Format(RandomMatchingSqlFilterFormat, sqlFilterMin, sqlFilterMax, questId, teamId, escapedPasscode);
            return OpJoinRandomRoom(customRoomProperties, (byte)maxPlayers, MatchmakingMode.FillRoom, SqlLobby, filterSql);
        }
        else {
            // An empty filter means only the expected properties and the player limit decide the
            // match.
            return OpJoinRandomRoom(customRoomProperties, (byte)maxPlayers, MatchmakingMode.FillRoom, DefaultLobby, string.Empty);
        }
    }
    /// <summary>部屋名を指定して入室</summary>
    public bool JoinRoom(string roomName) {
        // Joins a known room by name, with no property matching.
        if (!IsJoinedLobby) {
            return false;
        }
        PreJoinRoom();
        return OpJoinRoom(roomName);
    }

    /// <summary>再会ラリー用のマッチング</summary>
    public bool ReunionPartnerRoom(ulong searchPartnerId, ulong searchKey) {
        // Unlike the other join methods, this one does not check for the lobby state first.
        PreJoinRoom();

        string C7 = PhotonClient.RoomProperty.C7.ToString();

        var customRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // Fixes C7 to the "doubles" passcode, so only rooms created with that passcode can match.
        customRoomProperties[C7] = "doubles";
        // Matches a room where either team's leader id and key pair equals the search pair,
        // meaning C1/C2 or C3/C4, whatever its size (team A's room has two seats when its partner comes).
        string filterSql = string.Format(ReunionPartnerSqlFormat, searchPartnerId, searchKey);
        // Example: partner id 5 and key 9 give (C1 = 5 AND C2 = 9) OR (C3 = 5 AND C4 = 9). An
        // expectedMaxPlayers of 0 places no limit on room size.
        return OpJoinRandomRoom(customRoomProperties, 0, MatchmakingMode.FillRoom, SqlLobby, filterSql);
    }

    //---------------------------------------------------
    /// <summary>再入室を指定して入室</summary>
    public bool RejoinRoom(string roomName, int actorNumber) {
        // PreJoinRoom clears rejoinRoom, so the flag must be set after it.
        PreJoinRoom();
        rejoinRoom = true;
        // Rejoins by room name only, through the same operation as a normal named join.
        return OpJoinRoom(roomName);
    }

    //---------------------------------------------------
    /// <summary>部屋から抜ける</summary>
    public bool LeaveRoom() {
        // Returns false without sending when not in a room.
        if (IsJoinedRoom == false) {
            return false;
        }
        OpLeaveRoom();
        return true;
    }

    //---------------------------------------------------
    /// <summary>Playerの部屋に対する属性を設定する</summary>
    // 本当は最後の部屋設定が終わってから処理したい
    public bool SetupRoomPlayers() {
        // Closes the room and writes a PlayerIndex into every player's properties; returns false
        // when the local player is in no room.
        Room room = LocalPlayer.RoomReference;
        if (room != null) {
            // この部屋を参照できなくなる
            room.IsOpen = false;

            // Team seating is chosen only when a team A leader id is set in C1.
            bool isTeamPlay = (RoomTeamALeaderPlayerId != 0);
            if (isTeamPlay == false) {
                // 通常のルーム入室は部屋に入った順番
                int index = 0;
                // Indices follow the enumeration order of room.Players, starting at 0.
                foreach (Player player in room.Players.Values) {
                    SetPlayerIntProperty(player, PhotonClient.PlayerProperty.PlayerIndex, index);
                    index++;
                }
            }
            else {
                foreach (Player player in room.Players.Values) {
                    ulong playerId = GetPlayerUlongProperty(player, PhotonClient.PlayerProperty.PlayerId);
                    ulong partnerId = GetPlayerUlongProperty(player, PhotonClient.PlayerProperty.PartnerId);
                    int playerIndex = PhotonClient.InvalidPlayerIndex;
                    // Own ids are checked before partner ids: the A leader gets 0, the B leader 1,
                    // the A leader's partner 2 and the B leader's partner 3. Example: a player
                    // whose PartnerId equals C3 gets 3.
                    if (playerId == RoomTeamALeaderPlayerId) {
                        playerIndex = 0;
                    }
                    else if (playerId == RoomTeamBLeaderPlayerId) {
                        playerIndex = 1;
                    }
                    else if (partnerId == RoomTeamALeaderPlayerId) {
                        playerIndex = 2;
                    }
                    else if (RoomTeamBLeaderPlayerId == partnerId) {
                        playerIndex = 3;
                    }
                    // A player matching none of the four rules is given InvalidPlayerIndex.
                    SetPlayerIntProperty(player, PhotonClient.PlayerProperty.PlayerIndex, playerIndex);
                }
            }
            return true;
        }
        return false;
    }

    //--------------------------------------------------------------------------------------------------
    // コマンド送受信


    //---------------------------------------------------
    /// <summary>BattleContext</summary>
    public Machikoro.Battle.BattleContext Game {
        get { return game; }
    }
    /// <summary>BattleContextの権利を渡す</summary>
    public void SetBattleContext(Machikoro.Battle.BattleContext battleContext) {
        // A null context only detaches the current one and leaves queued commands in place for the
        // next non-null call.
        game = battleContext;
        if(battleContext == null) {
            return;
        }
        
        // Queued commands are pushed in the order they arrived, before any newer event can reach
        // the context.
        while(battleCommandStoreQueue.Count > 0) {
            game.PushCommand(battleCommandStoreQueue.Dequeue());
        }
    }

    /// <summary>BattleControllerの情報をリセットする</summary>
    public void Reset() {
        // すごく大事！
        SetBattleContext(null);
        // The stored battle command queue and the rejoin flag are not cleared here, only by
        // PreJoinRoom.
        BattleContext.ClearPlayerStateCommandQueue();
        LastErrorCode = 0;
    }


    //---------------------------------------------------
    /// <summary>バトルコマンドの実行依頼を相手に送る(Opエラーになったときキュー等で再送処理を行う想定)</summary>
    public void EventBattleCommand(Machikoro.Battle.BattleCommand command) {
        // Packs a battle command into the event hashtable under byte keys and broadcasts it to
        // every client, this one included.
        EngineBehaviour.TraceLog();

        // OnEvent sends code 1 to OnBattleCommand, so the code must match on both sides.
        byte evCode = 1;
        ExitGames.Client.Photon.Hashtable evData = new ExitGames.Client.Photon.Hashtable();
        evData[(byte)EventBattleCommandIndex.CommandType] = (int)command.Type;
        evData[(byte)EventBattleCommandIndex.ClientIndex] = command.ClientIndex;
        evData[(byte)EventBattleCommandIndex.PlayerIndex] = command.PlayerIndex;
        evData[(byte)EventBattleCommandIndex.Round] = command.Round;
        evData[(byte)EventBattleCommandIndex.ContinuousTurnCount] = command.ContinuousTurnCount;
        // Zero options are omitted to keep the event small; the receiver reads a missing option as
        // 0, so zeros round-trip.
        if(command.option0 != 0) {
            evData[(byte)EventBattleCommandIndex.Option0] = (int)command.option0;
        }
        if (command.option1 != 0) {
            evData[(byte)EventBattleCommandIndex.Option1] = (int)command.option1;
        }
        if (command.option2 != 0) {
            evData[(byte)EventBattleCommandIndex.Option2] = (int)command.option2;
        }
        if (command.option3 != 0) {
            evData[(byte)EventBattleCommandIndex.Option3] = (int)command.option3;
        }
        if (command.option4 != 0) {
            evData[(byte)EventBattleCommandIndex.Option4] = (int)command.option4;
        }
        if (command.option5 != 0) {
            evData[(byte)EventBattleCommandIndex.Option5] = (int)command.option5;
        }
        if (command.option6 != 0) {
            evData[(byte)EventBattleCommandIndex.Option6] = (int)command.option6;
        }
        // Sent reliably, so Photon retransmits it until it is delivered.
        OpRaiseEvent(evCode, evData, true, OptionsReceiveAll);
    }

    /// <summary>バトルコマンドを受け取ったときの処理</summary>
    private void OnBattleCommand(ExitGames.Client.Photon.Hashtable evData) {
        EngineBehaviour.TraceLog();

        // Values are narrowed in the default unchecked context, so an option outside the short
        // range wraps; for example, 40000 becomes -25536.
        sbyte type = (sbyte)(int)evData[(byte)EventBattleCommandIndex.CommandType];
        sbyte clientIndex = (sbyte)(int)evData[(byte)EventBattleCommandIndex.ClientIndex];
        sbyte playerIndex = (sbyte)(int)evData[(byte)EventBattleCommandIndex.PlayerIndex];
        short round = (short)(int)evData[(byte)EventBattleCommandIndex.Round];
        sbyte continuousTurnCount = (sbyte)(int)evData[(byte)EventBattleCommandIndex.ContinuousTurnCount];
        short option0 = 0;
        short option1 = 0;
        short option2 = 0;
        short option3 = 0;
        short option4 = 0;
        short option5 = 0;
        short option6 = 0;
        // A missing option key means the sender omitted a zero, so 0 stays.
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option0)) {
            option0 = (short)(int)evData[(byte)EventBattleCommandIndex.Option0];
        }
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option1)) {
            option1 = (short)(int)evData[(byte)EventBattleCommandIndex.Option1];
        }
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option2)) {
            option2 = (short)(int)evData[(byte)EventBattleCommandIndex.Option2];
        }
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option3)) {
            option3 = (short)(int)evData[(byte)EventBattleCommandIndex.Option3];
        }
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option4)) {
            option4 = (short)(int)evData[(byte)EventBattleCommandIndex.Option4];
        }
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option5)) {
            option5 = (short)(int)evData[(byte)EventBattleCommandIndex.Option5];
        }
        if (evData.ContainsKey((byte)EventBattleCommandIndex.Option6)) {
            option6 = (short)(int)evData[(byte)EventBattleCommandIndex.Option6];
        }
        var command = Machikoro.Battle.BattleCommand.NetworkCommand(
            type, clientIndex, playerIndex, round, continuousTurnCount,
            option0, option1, option2, option3, option4, option5, option6);
        // With no context, the command is queued for SetBattleContext, unless this client is
        // rejoining, in which case it is dropped.
        if (Game != null) {
            Game.PushCommand(command);
        }
        else if (!rejoinRoom) {
            battleCommandStoreQueue.Enqueue(command);
        }
    }

    //---------------------------------------------------
    /// <summary>チャット</summary>
    public void SendChatMessage(int player, int stampId) {
        EngineBehaviour.TraceLog();

        // Keys 0 and 1 carry the player and the stamp id; OnEvent checks key 0 before this handler
        // runs.
        byte evCode = 2;
        ExitGames.Client.Photon.Hashtable evData = new ExitGames.Client.Photon.Hashtable();
        evData[(byte)0] = player;
        evData[(byte)1] = stampId;
        OpRaiseEvent(evCode, evData, true, OptionsChatMessage);
    }

    /// <summary>チャットを受け取ったときの処理</summary>
    private void OnChatMessage(ExitGames.Client.Photon.Hashtable evData) {
        EngineBehaviour.TraceLog();

        // Values pass through short, so a stamp id of 70000 would arrive as 4464.
        int playerIndex = (short)(int)evData[(byte)0];
        int stampId = (short)(int)evData[(byte)1];
        // Chat arriving with no BattleContext is discarded, not queued.
        if (Game != null) {
            Game.PushChatMessage(playerIndex, stampId);
        }
    }

    //---------------------------------------------------
    /// <summary>プレイヤー状態の更新コマンドの実行依頼を相手に送る(Opエラーになったときキュー等で再送処理を行う想定)</summary>
    public void EventPlayerStateCommand(PlayerStateCommand command) {
        // OnEvent sends code 3 to OnPlayerStateCommand; zero options are omitted as in
        // EventBattleCommand.
        byte evCode = 3;
        ExitGames.Client.Photon.Hashtable evData = new ExitGames.Client.Photon.Hashtable();
        evData[(byte)EventPlayerStateCommandIndex.CommandType] = (int)command.Type;
        evData[(byte)EventPlayerStateCommandIndex.ClientIndex] = command.ClientIndex;
        evData[(byte)EventPlayerStateCommandIndex.PlayerIndex] = command.PlayerIndex;
        if (command.option0 != 0) {
            evData[(byte)EventPlayerStateCommandIndex.Option0] = (int)command.option0;
        }
        if (command.option1 != 0) {
            evData[(byte)EventPlayerStateCommandIndex.Option1] = (int)command.option1;
        }
        if (command.option2 != 0) {
            evData[(byte)EventPlayerStateCommandIndex.Option2] = (int)command.option2;
        }
        OpRaiseEvent(evCode, evData, true, OptionsPlayerStateCommand);
    }

    /// <summary>プレイヤー状態の更新コマンドを受け取ったときの処理</summary>
    private void OnPlayerStateCommand(ExitGames.Client.Photon.Hashtable evData) {
        // These keys come from EventBattleCommandIndex, whose first three values equal those
        // written by EventPlayerStateCommand, so the reads match.
        sbyte type = (sbyte)(int)evData[(byte)EventBattleCommandIndex.CommandType];
        sbyte clientIndex = (sbyte)(int)evData[(byte)EventBattleCommandIndex.ClientIndex];
        sbyte playerIndex = (sbyte)(int)evData[(byte)EventBattleCommandIndex.PlayerIndex];
        short option0 = 0;
        short option1 = 0;
        short option2 = 0;
        if (evData.ContainsKey((byte)EventPlayerStateCommandIndex.Option0)) {
            option0 = (short)(int)evData[(byte)EventPlayerStateCommandIndex.Option0];
        }
        if (evData.ContainsKey((byte)EventPlayerStateCommandIndex.Option1)) {
            option1 = (short)(int)evData[(byte)EventPlayerStateCommandIndex.Option1];
        }
        if (evData.ContainsKey((byte)EventPlayerStateCommandIndex.Option2)) {
            option2 = (short)(int)evData[(byte)EventPlayerStateCommandIndex.Option2];
        }
        var command = PlayerStateCommand.NetworkCommand(type, clientIndex, playerIndex, option0, option1, option2);

        // Pushed to the static BattleContext queue even when no context is attached, then handed
        // to the optional callback.
        BattleContext.PushPlayerStateCommand(command);
        if (OnPlayerStateCommandAction != null) {
            OnPlayerStateCommandAction(command);
        }
    }

    //---------------------------------------------------
    //通信イベント

    /// <summary>データ受信要求に従って呼び出される</summary>
    public override void OnEvent(ExitGames.Client.Photon.EventData eventData) {
        // The base client handles its own processing first, and custom events are decoded after
        // it.
        base.OnEvent(eventData);

        ExitGames.Client.Photon.Hashtable evData = null;
        if (eventData.Parameters.ContainsKey((byte)0xF5)) {  //*** 0xF5 (CustomEventContent) 
            evData = eventData.Parameters[(byte)0xF5] as ExitGames.Client.Photon.Hashtable;
        }

        switch (eventData.Code) {
            case 1:
                // 0xFE is Photon's actor-number parameter, identifying the sending client. Events
                // with codes 1 to 3 must carry content, or the index read on the null evData
                // throws.
                int sender1 = (int)eventData.Parameters[(byte)0xFE];
                sbyte playerIndex1 = (sbyte)(int)evData[(byte)EventBattleCommandIndex.PlayerIndex];
                if (ValidateActorNr(sender1, playerIndex1) == false) {
                    return;
                }
                OnBattleCommand(evData);
                break;
            case 2:
                int sender2 = (int)eventData.Parameters[(byte)0xFE];
                int playerIndex2 = (int)evData[(byte)0];
                // The chat index is an unchecked int, so values outside the sbyte range are
                // rejected before the narrowing cast.
                if (playerIndex2 < sbyte.MinValue || playerIndex2 > sbyte.MaxValue) {
                    return;
                }
                if (ValidateActorNr(sender2, (sbyte)playerIndex2) == false) {
                    return;
                }
                OnChatMessage(evData);
                break;
            case 3:
                int sender3 = (int)eventData.Parameters[(byte)0xFE];
                sbyte playerIndex3 = (sbyte)(int)evData[(byte)EventPlayerStateCommandIndex.PlayerIndex];
                if (ValidateActorNr(sender3, playerIndex3) == false) {
                    return;
                }
                OnPlayerStateCommand(evData);
                break;
            // Other event codes get only the base handling above.
            default:
                break;
        }
    }

    /// <summary>
    /// Accepts an event only if some player in the room has both the sender's actor number and the
    /// claimed PlayerIndex. With no current room, every event is accepted.
    /// </summary>
    private bool ValidateActorNr(int actorNr, sbyte playerIndex) {
        if (CurrentRoom == null) {
            return true;
        }
        foreach (var player in CurrentRoom.Players.Values) {
            // Example: actor 2 claiming index 1 passes only if the player with ID 2 has
            // PlayerIndex 1. A player without an index reads -1, so a claimed -1 matches that
            // player.
            if(playerIndex == GetPlayerIndex(player) && actorNr == player.ID) {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Keys are the decimal string of index, unlike the byte keys used by the event methods above.
    /// </summary>
    private void addValue(ref ExitGames.Client.Photon.Hashtable evData, int index, object value) {
        evData.Add(index.ToString(), value);
    }

    /// <summary>
    /// Holds the last nonzero operation return code; only PreJoinRoom and Reset set it back to 0.
    /// </summary>
    public int LastErrorCode { get; private set; }
    /// <summary>リクエストに対するマスターからのレスポンスを受けて呼び出される</summary>
    public override void OnOperationResponse(ExitGames.Client.Photon.OperationResponse operationResponse) {
        base.OnOperationResponse(operationResponse);
        // Successful responses leave the stored code untouched, so an older error stays until it
        // is reset.
        if (0 != operationResponse.ReturnCode) {
            // エラー回復処理はそれぞれのOpで実行
            LastErrorCode = operationResponse.ReturnCode;
        }
    }

    /// <summary>デバック出力に呼ばれる</summary>
    public override void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message) {
        // Passes debug output straight to the base client.
        base.DebugReturn(level, message);
    }

    /// <summary>ログアウト準備</summary>
    public void DisconnectProcess() {
        // Calls SendAcks(false) on the shared PhotonManager before disconnecting.
        EngineSingleton<PhotonManager>.Instance.SendAcks(false);
        Disconnect();
    }

    // ゲーム実行の進行状態
    public enum GameState {
        /// <summary>
        /// Stored in the State room property as its int value, which only the master client can
        /// write.
        /// </summary>
        None,
        SetupPlayerSettings,
        RaidSetupDone,
    }
}
