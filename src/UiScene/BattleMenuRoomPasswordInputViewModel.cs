/*
 * Keeps the passcode being typed for a friend room and builds the make-room and search-room tasks
 * from it. Setup stores the scene to return to, the input mode, the quest ID and an optional raid
 * difficulty. Setup sets Passcode to empty only when it is null, so a passcode typed earlier
 * survives later Setup calls. Characters are appended while the passcode is shorter than
 * PasscodeLength and removed from the end.
 */
using Machikoro;
using WebApi;

namespace UiScene
{

    //----------------------------------------------------
    /// <summary>
    /// ローカル対戦の合流選択のビューモデル
    /// </summary>
    public class BattleMenuRoomPasswordInputViewModel : UiSceneViewModel
    {
        public const int PasscodeLength = 4;
        //----------------------------------------------------
        //ゲッタ
        public int PrevSceneId { get; set; }
        private string passcode;
        public string Passcode
        {
            get { return passcode; }
            private set { passcode = value; }
        }
        public bool HasInputPasscode
        {
            // True only at exactly PasscodeLength; Setup must run first so that Passcode is not
            // null.
            get { return Passcode.Length == PasscodeLength; }
        }
        public PasscodeInputMode Mode { get; private set; }
        public int QuestId { get; private set; }
        public int DifficlutyForRaid { get; private set; }

        //----------------------------------------------------
        //外部操作メソッド
        public void Setup(int prevSceneId, PasscodeInputMode mode, int questId, int raidDifficulty = 0)
        {
            if (Passcode == null)
            {
                Passcode = string.Empty;
            }
            PrevSceneId = prevSceneId;
            Mode        = mode;
            QuestId     = questId;

            DifficlutyForRaid = raidDifficulty;
        }

        public bool AppendRoomPasscode(string s)
        {

            // Appends only while the passcode is shorter than PasscodeLength, but a
            // multi-character s is appended whole, so length 3 plus "12" gives 5. Returns false
            // whether or not anything was appended.
            if (Passcode.Length < PasscodeLength)
            {
                Passcode += s;
            }

            return false;
        }

        public void DeleteRoomPasscode()
        {
            if (Passcode.Length > 0)
            {
                // Removes the last character and does nothing when the passcode is empty.
                Passcode = Passcode.Remove(Passcode.Length - 1);
            }
        }

        public MakeFriendRoomTask MakeFriendRoomTask { get; private set; }

        //フレンド対戦なのでPlayerIDは0
        public WebApi.WebApiTask ApiTaskMakeFriendRoom()
        {
            string passcode = Passcode;
            ulong playerId = 0;

            QuestData data = ResourceManager.QuestDatabase.GetQuest(QuestId);
            // Group dropout is requested only for two-on-two quests whose category is not a friend
            // battle, so a friend two-on-two quest passes false. data is not null-checked, so
            // QuestId must name an existing quest.
            bool isGroupDropout = (data.BattleMode == BattleMode.TwoOnTwo && !data.QuestCategory.IsFriendBattle());
            MakeFriendRoomTask = new MakeFriendRoomTask(QuestId, passcode, playerId, isGroupDropout);

            return MakeFriendRoomTask;
        }

        public SearchFriendRoomTask SearchFriendRoomTask { get; private set; }

        //フレンド対戦なのでPlayerIDは0
        public WebApi.WebApiTask ApiTaskSearchFriendRoom()
        {
            string passcode = Passcode;
            ulong playerId = 0;

            SearchFriendRoomTask = new SearchFriendRoomTask(passcode, playerId);

            return SearchFriendRoomTask;
        }
    }

}
