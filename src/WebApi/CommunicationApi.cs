/*
 * Matchmaking and room calls that run entirely through the PhotonRoom singleton instead of a
 * request body. Each class stores its arguments at construction. Its PostProcessRoutine waits on
 * the matching PhotonRoom coroutine and then copies PhotonRoom's LastError into Error. LastError
 * is shared by every call on the singleton, so each routine reads it right after its own awaited
 * coroutine. Where a room needs a player count, the count is derived from the quest's battle mode
 * before it is passed to PhotonRoom: at construction for ranking matches, and inside the routine
 * for friend rooms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Machikoro;
namespace WebApi
{
    //------------------------------------
    //ランダム戦の強さランキングに入る場合アクセスする。
	/// <summary>
	/// 【Neo専用API】ランダムマッチ
	/// ランキング戦にランダムでルーム参加
	/// </summary>
    //------------------------------------
    public class CoJoinRandomRankingRoom : AppWebApi//<< 強さランキング
    {
		/// <summary>
		/// 【Neo専用API】ランダムマッチ
		/// ランキング戦にランダムでルーム参加
		/// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="questId">クエストID</param>
        /// <param name="deckIndex">デッキのどの位置にいるか</param>
        /// <param name="diceId">DiceID</param>
		/// <param name="items">Item</param>
        /// <param name="helper">フレンド</param>
        /// <param name="npcIdList">NPCのIDリスト</param>
        /// <param name="filterLevel">Levelのマッチング制限の方法</param>
        /// <param name="filterMargin">Levelのマッチング制限の範囲</param>
        public CoJoinRandomRankingRoom( string appId, string region, int questId, int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper, int[] npcIdList, int filterLevel, int filterMargin ) :
            base( ApiId.CoJoinRandomRankingRoom, false )
        {
            // The quest is looked up in the constructor, so QuestDatabase must already hold
            // questId when this object is created.
            QuestData questData = ResourceManager.QuestDatabase.GetQuest( questId );
            BattleMode battleMode = questData.BattleMode;//対戦モード
            int playerCount = BattleUtils.GetPlayerCount( battleMode );//対戦モードからプレイ人数を判断する
            // Team battles replace the count from GetPlayerCount with 2. For any team mode,
            // PhotonRoom is therefore asked for a two-player room whatever GetPlayerCount
            // returned.
            if( BattleUtils.IsTeamBattle( battleMode ) )
            {
                playerCount = 2;
            }
            AppId = appId;
            Region = region;
            QuestId = questId;
            DeckIndex = deckIndex;
            DiceId = diceId;
            Items = items;
            Helper = helper;
            NpcIdList = npcIdList;
            // PlayerCount is the only stored value that is derived rather than copied straight
            // from a parameter.
            PlayerCount = playerCount;
            FilterLevel = filterLevel;
            FilterMargin = filterMargin;
        }
        public string AppId { get; private set; }
        public string Region { get; private set; }
        public int QuestId { get; private set; }
        public int DeckIndex { get; private set; }
        public int DiceId { get; private set; }
        /// <summary>
        /// Items and Helper hold the caller's references. Changes made to that list or view model
        /// before the routine runs are what PhotonRoom receives.
        /// </summary>
        public List<int> Items { get; private set; }
        public PlayerListItemViewModel Helper { get; private set; }
        public int[] NpcIdList { get; private set; }
        public int PlayerCount { get; private set; }
        public int FilterLevel { get; private set; }
        public int FilterMargin { get; private set; }
        public override IEnumerator PostProcessRoutine()
        {
            // PhotonRoom takes its arguments in a different order from the constructor:
            // PlayerCount sits between QuestId and DeckIndex.
            yield return EngineSingleton<PhotonRoom>.Instance.JoinRandomRankingRoom( AppId, Region, QuestId, PlayerCount, DeckIndex, DiceId, Items, Helper, NpcIdList, FilterLevel, FilterMargin );
            // LastError is copied after the join coroutine has finished, so Error reflects this
            // join and not an earlier room call.
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    /// <summary>
    /// 【Neo専用API】ランダムマッチ
    /// フレンドルームを作る
    /// </summary>
    //------------------------------------
	public class CoFriendRoomMake : AppWebApi
    {
        /// <summary>
        /// 【Neo専用API】ランダムマッチ
        /// フレンドルームを作る
        /// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="questId">クエストID</param>
        /// <param name="passcode">passcodeパスワード</param>
        /// <param name="teamId">teamId</param>
        /// <param name="doublesPartnerMatching">パートナー対戦かどうか</param>
        public CoFriendRoomMake( string appId, string region, int questId, string passcode, ulong teamId, bool doublesPartnerMatching) :
            base( ApiId.CoMakeFriendRoom, false )
		{
            // Unlike the ranking room, this constructor only stores values. The quest is looked up
            // when the routine runs, not when the object is built.
            AppId = appId;
            Region = region;
            QuestId = questId;
            Passcode = passcode;
            TeamId = teamId;
            DoublesPartnerMatching = doublesPartnerMatching;
		}
        public string AppId { get; private set; }
        public string Region { get; private set; }
        public int QuestId { get; private set; }
        public string Passcode { get; private set; }
        public ulong TeamId { get; private set; }
        public bool DoublesPartnerMatching { get; private set; }
		/// <summary>
		/// 通信後処理(以上)
		/// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            var questData = ResourceManager.QuestDatabase.GetQuest( QuestId );
            // The quest's own PlayerCount is the starting value. The two checks below may then
            // replace it.
            int playerCount = questData.PlayerCount;

            // フレンドマッチpartner対戦の場合
            if( DoublesPartnerMatching )
            {
                // A partner match sets the count to 2. A raid mode checked next can still change
                // it.
                playerCount = 2;
            }

            // ボスラッシュ（レイド戦）かどうかの判断
            if ( BattleUtils.IsRaidBattle( questData.BattleMode ) )
            {
                // 2人レイド戦は固定で2人
                if ( questData.BattleMode == BattleMode.TwoPlayersRaid )
                {
                    // The raid modes are checked after the partner flag and override it. For
                    // example, a partner match on ThreePlayersRaid ends with 3. A raid mode other
                    // than these two keeps the earlier count.
                    playerCount = 2;
                }
                else if ( questData.BattleMode == BattleMode.ThreePlayersRaid )
                {
                    // 3人レイド戦は固定で3人
                    playerCount = 3;
                }
            }

            // The passcode, team id and derived count go to PhotonRoom. DoublesPartnerMatching
            // itself is not passed on; it only affects the count.
            yield return EngineSingleton<PhotonRoom>.Instance.MakeFriendRoom( AppId, Region, Passcode, TeamId, QuestId, playerCount );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    /// <summary>
	/// 【Neo専用API】パスコード認証
    /// ルームを検索する
    /// </summary>
    //------------------------------------
    public class CoSearchFriendRoom : AppWebApi
    {
        /// <summary>
        /// 【Neo専用API】パスコード認証
        /// ルームを検索する
        /// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="passcode">passcodeパスワード</param>
        /// <param name="teamId">teamId</param>
        public CoSearchFriendRoom( string appId, string region, string passcode, ulong teamId) :
            base( ApiId.CoSearchFriendRoom, false )
		{
            AppId = appId;
            Region = region;
            Passcode = passcode;
            TeamId = teamId;
		}
        public string AppId { get; private set; }
        public string Region { get; private set; }
        /// <summary>
        /// Passcode and TeamId have public setters, unlike AppId and Region. They can be changed
        /// after construction, and the routine sends whatever they hold when it runs.
        /// </summary>
        public string Passcode { get; set; }
        public ulong TeamId { get; set; }
        /// <summary>
        /// 通信後処理(以上)
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // No search result is kept on this object. Only LastError is copied, so any room data
            // found stays with PhotonRoom.
            yield return EngineSingleton<PhotonRoom>.Instance.SearchFriendRoom( AppId, Region, Passcode, TeamId );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    /// <summary>
    /// 【Neo専用API】パスコード認証
    /// ルームに参加する
    /// </summary>
    //------------------------------------
    public class CoJoinFriendRoom : AppWebApi
    {
        /// <summary>
        /// 【Neo専用API】パスコード認証
        /// ルームに参加する
        /// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="roomName">ルーム名</param>
        public CoJoinFriendRoom( string appId, string region, string roomName ) :
            base( ApiId.CoJoinFriendRoom, false )
        {
            AppId = appId;
            Region = region;
            this.RoomName = roomName;
        }

        public string AppId { get; private set; }
        public string Region { get; private set; }
        public string RoomName { get; private set; }
        /// <summary>
        /// 通信後処理(以上)
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // The room is joined by name, so no quest, team id or player count is involved.
            yield return EngineSingleton<PhotonRoom>.Instance.JoinFriendRoom( AppId, Region, RoomName );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    /// <summary>
    /// 【Neo専用API】協力戦
    /// チームに参加する
    /// </summary>
    //------------------------------------
    public class CoJoinPartnerRoom : AppWebApi
    {
        /// <summary>
        /// 【Neo専用API】協力戦
        /// チームに参加する
        /// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="questId">questId</param>
        /// <param name="teamId">teamId</param>
        public CoJoinPartnerRoom( string appId, string region, int questId, ulong teamId ) :
            base( ApiId.CoJoinPartnerRoom, false )
        {
            AppId = appId;
            Region = region;
            QuestId = questId;
            TeamId = teamId;
        }
        public string AppId { get; private set; }
        public string Region { get; private set; }
        public int QuestId { get; private set; }
        public ulong TeamId { get; private set; }
        /// <summary>
        /// 通信後処理(以上)
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // The partner room is looked up by quest and team id, and the outcome again comes only
            // from LastError.
            yield return EngineSingleton<PhotonRoom>.Instance.JoinPartnerRoom( AppId, Region, QuestId, TeamId );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    /// <summary>
    /// 【Neo専用API】レイド戦のチーム作成API
	/// 募集バトルのルーム作成
    /// </summary>
    //------------------------------------
    public class CoMakeRandomRaidRoom : AppWebApi
    {
        /// <summary>
        /// 【Neo専用API】レイド戦のチーム作成API
        /// 募集バトルのルーム作成
        /// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="questId">questId</param>
        /// <param name="teamId">teamId</param>
        public CoMakeRandomRaidRoom( string appId, string region, int questId, ulong teamId )
        : base( ApiId.CoMakeRandomRaidRoom, false )
        {
            AppId = appId;
            Region = region;
            QuestId = questId;
            TeamId = teamId;
        }
        public string AppId { get; private set; }
        public string Region { get; private set; }
        public int QuestId { get; private set; }
        public ulong TeamId { get; private set; }
        /// <summary>
        /// 通信後処理(以上)
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // The raid recruiting room is created from quest and team id alone. Unlike
            // CoFriendRoomMake, no player count is derived here.
            yield return EngineSingleton<PhotonRoom>.Instance.MakeRandomRaidRoom( AppId, Region, QuestId, TeamId );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    /// <summary>
    /// 【Neo専用API】
    /// 戦に参加する
    /// </summary>
    //------------------------------------
    public class CoJoinRandomRaidRoom : AppWebApi
    {
        /// <summary>
        /// 【Neo専用API】　
        /// 戦に参加する
        /// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="questId">questId</param>
        /// <param name="teamId">teamId</param>
        public CoJoinRandomRaidRoom( string appId, string region, int questId, ulong teamId )
        : base( ApiId.CoJoinRandomRaidRoom, false )
        {
            AppId = appId;
            Region = region;
            QuestId = questId;
            TeamId = teamId;
        }
        public string AppId { get; private set; }
        public string Region { get; private set; }
        public int QuestId { get; private set; }
        public ulong TeamId { get; private set; }
        /// <summary>
        /// 通信後処理(以上)
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // The four values stored by the constructor are passed to JoinRandomRaidRoom
            // unchanged, mirroring CoMakeRandomRaidRoom.
            yield return EngineSingleton<PhotonRoom>.Instance.JoinRandomRaidRoom( AppId, Region, QuestId, TeamId );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
	/// <summary>
	/// 【Neo専用API】リユニオンマッチ
	/// パートナーと同じルームへの再参加
	/// </summary>
    //------------------------------------
    public class CoReunionPartnerRoom : AppWebApi
    {
		/// <summary>
		/// 【Neo専用API】リユニオンマッチ
		/// パートナーと同じルームへの再参加
		/// </summary>
        /// <param name="appId">Photon AppID</param>
        /// <param name="region">リージョン</param>
        /// <param name="questId">クエストID</param>
        /// <param name="deckIndex">デッキのどの位置にいるか</param>
        /// <param name="diceId">DiceID</param>
		/// <param name="items">Item</param>
        /// <param name="helper">フレンド</param>
        /// <param name="partnerId">partnerId</param>
        /// <param name="roomKey">room key</param>
        public CoReunionPartnerRoom( string appId , string region , int questId , int deckIndex , int diceId , List<int> items , PlayerListItemViewModel helper , ulong partnerId , ulong roomKey ) :
            base( ApiId.CoReunionPartnerRoom, false )
        {
            AppId = appId;
            Region = region;
            QuestId = questId;
            DeckIndex = deckIndex;
            DiceId = diceId;
            Items = items;
            Helper = helper;
            PartnerId = partnerId;
            RoomKey = roomKey;
        }
        public string AppId { get; private set; }
        public string Region { get; private set; }
        public int QuestId { get; private set; }
        public int DeckIndex { get; private set; }
        public int DiceId { get; private set; }
        public List<int> Items { get; private set; }
        public PlayerListItemViewModel Helper { get; private set; }
        public ulong PartnerId { get; private set; }
        public ulong RoomKey { get; private set; }
        public override IEnumerator PostProcessRoutine()
        {
            // All nine stored values are passed through unchanged. No player count is derived for
            // this rejoin.
            yield return EngineSingleton<PhotonRoom>.Instance.ReunionPartnerRoom( AppId, Region, QuestId, DeckIndex, DiceId, Items, Helper, PartnerId, RoomKey );
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
    //------------------------------------
    //対戦に参加する
    //他プレイヤーがどのようなデッキやスキルをもっているかなど
    //プレイヤー設定を同期する
    //------------------------------------
    public class CoSyncPlayerSettings : AppWebApi
    {
		/// <summary>
		/// 同期
		/// プレイヤー設定をサーバーと同期します。
		/// </summary>
        public CoSyncPlayerSettings() :
            base( ApiId.CoSyncPlayerSettings, false  )
		{
		}
		/// <summary>
		/// 通信後処理(以上)
		/// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // No arguments are stored. SyncPlayerSettings is awaited and its LastError copied,
            // like the other room calls.
            yield return EngineSingleton<PhotonRoom>.Instance.SyncPlayerSettings();
            this.Error = EngineSingleton<PhotonRoom>.Instance.LastError;
            yield break;
        }
    }
}
