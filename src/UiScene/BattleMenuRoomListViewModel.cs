/*
 * Holds the state of the friend-room list screen: the passcode and previous quest group from
 * Setup, the filtered search results, and the room chosen for joining. UpdateRoomList rebuilds
 * SearchRoomList from PhotonRoom's SearchRoomResult. The two ApiTask methods build web API tasks
 * from Passcode, plus RoomName for joining, and keep the latest task in a property.
 */
using System.Collections.Generic;
using Machikoro;

namespace UiScene
{

    //----------------------------------------------------
    /// <summary>
    /// ローカル対戦の合流選択のビューモデル
    /// </summary>
    public class BattleMenuRoomListViewModel : UiSceneViewModel
    {

        //----------------------------------------------------
        //ゲッタ
        public QuestGroup PrevSelectQuestGroup { get; private set; }
        public string Passcode { get; private set; }
        public string RoomName { get; private set; }
        public bool IsRankingBattleUnlocked
        {
            get
            {
                TutorialManager tutorialManager = EngineSingleton<TutorialManager>.Instance;
                // Ranking rooms count as unlocked only when no tutorial is playing and the
                // tutorial manager reports ranking battles as unlocked; this is evaluated again on
                // every read.
                return !tutorialManager.IsPlaying && tutorialManager.IsRankingBattleUnlocked;
            }
        }
        public List<PhotonRoom.SearchRoomInfo> SearchRoomList { get; private set; }

        //----------------------------------------------------
        //外部操作メソッド
        public void Setup(QuestGroup prevQuestGroup, string password)
        {
            PrevSelectQuestGroup = prevQuestGroup;
            Passcode             = password;
        }

        //----------------------------------------------------
        //外部操作メソッド
        public void UpdateRoomList()
        {
            // The list is created on the first call and cleared, not replaced, on later calls.
            if (SearchRoomList == null)
            {
                SearchRoomList = new List<PhotonRoom.SearchRoomInfo>();
            }

            SearchRoomList.Clear();

            //search roomの結果をフィルター処理
            List<PhotonRoom.SearchRoomInfo> roomList = EngineSingleton<PhotonRoom>.Instance.SearchRoomResult;
            // Entries keep their search order. Null entries, entries with an unknown quest ID, and
            // locked ranking rooms are dropped; for example, five results with one null and one
            // locked ranking room give three rows.
            for (int i = 0; i < roomList.Count; i++)
            {
                if (roomList[i] == null)
                {
                    continue;
                }

                QuestData data = ResourceManager.QuestDatabase.GetQuest(roomList[i].QuestId);
                if (data == null)
                {
                    continue;
                }

                //ランキングバトルはチュートリアル後に解禁されているかチェック
                if (!IsRankingBattleUnlocked && QuestTypeUtil.IsRankingBattle(data.QuestGroup))
                {
                    continue;
                }

                SearchRoomList.Add(roomList[i]);
            }
        }

        public void SelectRoom(string roomName)
        {
            RoomName = roomName;
        }


        public WebApi.SearchFriendRoomTask SearchFriendRoomTask { get; private set; }

        public WebApi.SearchFriendRoomTask ApiTaskSearchFriendRoom()
        {

            ulong playerID = 0;
            SearchFriendRoomTask = new WebApi.SearchFriendRoomTask(Passcode, playerID);
            return SearchFriendRoomTask;
        }


        public WebApi.JoinFriendRoomTask JoinFriendRoomTask { get; private set; }


        //フレンド対戦のジョインルーム
        public WebApi.JoinFriendRoomTask ApiTaskJoinFriendRoom()
        {
            ulong playerID = 0;

            // RoomName is null until SelectRoom has been called, and the task is built with
            // whatever value it holds.
            JoinFriendRoomTask = new WebApi.JoinFriendRoomTask(Passcode, playerID, RoomName);
            return JoinFriendRoomTask;

        }

    }

}
