/*
 * Picks one entry-player layout for a battle mode and fills it with the room's players, after
 * hiding every layout.
 */
using Machikoro;


namespace UI
{
    public class BattleMenuQuestInfoEntryCharactorInfo : EngineBehaviour
    {
        public enum EntryPlayerListType
        {
            PlayerOnly = 0,
            TwoOnTwo,
            TwoPlayer,
            ThreePlayer,
            FourPlayer,
        }


        /// <summary>
        /// Indexed by EntryPlayerListType value, so the inspector order must be PlayerOnly,
        /// TwoOnTwo, TwoPlayer, ThreePlayer, FourPlayer, and the array needs an entry at the chosen
        /// index.
        /// </summary>
        public BattleMenuQuestEntryPlayerInfoBase[] EntryPlayerInfoList;

        // 入室プレイヤーの設定
        public void SetupEntryPlayers(BattleMode battleMode, UiScene.BattleRoomViewModel.Player[] playerList)
        {
            if (EntryPlayerInfoList == null)
            {
                return;
            }

            // 正規化(本来プレイヤーの数にあわせて出すことは2人対戦だとありえないが表示を調整するため正規化しておく)
            for (int i = 0; i < EntryPlayerInfoList.Length; i++)
            {
                EntryPlayerInfoList[i].SetActive(false);
            }

            // バトルルール
            var type = EntryPlayerListType.FourPlayer;
            // TwoOnOne shares the TwoOnTwo layout, and a battle mode not listed here keeps the
            // FourPlayer default.
            switch (battleMode)
            {
                case BattleMode.TwoOnOne:
                case BattleMode.TwoOnTwo:
                    type = EntryPlayerListType.TwoOnTwo;
                    break;
                case BattleMode.OnePlayer:
                    type = EntryPlayerListType.PlayerOnly;
                    break;
                case BattleMode.TwoPlayers:
                    type = EntryPlayerListType.TwoPlayer;
                    break;
                case BattleMode.ThreePlayers:
                    type = EntryPlayerListType.ThreePlayer;
                    break;
                case BattleMode.FourPlayers:
                    type = EntryPlayerListType.FourPlayer;
                    break;
            }

            EntryPlayerInfoList[(int)type].SetActive(true);
            EntryPlayerInfoList[(int)type].SetupPlayersInfo(playerList);
        }
    }
}
