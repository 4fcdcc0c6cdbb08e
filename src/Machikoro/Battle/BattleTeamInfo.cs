/*
 * Works out which team, team colour and slot within that team a player index belongs to, either
 * for fixed team layouts or for raid battles. Create picks its layout from the number of players
 * on team one. CreateForRaid puts every index below PlayerCount - 1 on team 0 and the rest on team
 * 1, but only when BattleUtils reports a raid mode. When no layout applies, both return -1 for
 * team and colour with slot 0.
 */
using Machikoro.Battle;

namespace Machikoro.Battle 
{
    // 1대1, 2대2, 3대1 등에 사용되는 팀 정보
    public struct BattleTeamInfo
    {
        public int TeamIndex;
        public int TeamColorIndex;
        public int TeamPlayerIndex;

        /// <summary>
        /// With teamOnePlayerNum 2, indices 0,1,2,3 give teams 0,1,0,1 and slots 0,0,1,1. With 1,
        /// index 0 is alone on team 0 and index 3 goes to team 1, slot 2. With 3, indices 0 to 2
        /// fill team 0 slots 0 to 2 and index 3 is team 1, slot 0.
        /// </summary>
        public static BattleTeamInfo Create(int teamOnePlayerNum, int playerIndex)
        {
            // Any teamOnePlayerNum other than 1, 2 or 3 matches no case and keeps these defaults.
            int resultTeamIndex = -1;
            int resultTeamColorIndex = -1;
            int resultTeamPlayerIndex = 0;

            switch (teamOnePlayerNum)
            {
                case 2:
                    resultTeamIndex = playerIndex % 2;
                    resultTeamColorIndex = resultTeamIndex;
                    resultTeamPlayerIndex = (playerIndex <= 1) ? 0 : 1;
                    break;
                case 1:
                    resultTeamIndex = (playerIndex == 0) ? 0 : 1;
                    resultTeamColorIndex = resultTeamIndex;
                    resultTeamPlayerIndex = (playerIndex == 0) ? 0 : playerIndex - 1;
                    break;
                case 3:
                    resultTeamIndex = (playerIndex < 3) ? 0 : 1;
                    resultTeamColorIndex = (playerIndex < 3) ? 0 : 1;
                    resultTeamPlayerIndex = (playerIndex == 3) ? 0 : playerIndex; 
                        break;
            }

            return new BattleTeamInfo()
            {
                TeamIndex = resultTeamIndex,
                TeamColorIndex = resultTeamColorIndex,
                TeamPlayerIndex = resultTeamPlayerIndex
            };
        }

        public static BattleTeamInfo CreateForRaid(BattleMode battleMode, int PlayerCount, int playerIndex)
        {
            // raid battle은 지정된 pve battle로 인식하기 때문에 
            // 플레이어(PlayerCount - 1번 미만)는 0팀으로
            // NPC(PlayerCount - 1번) 는 1팀으로..
            int resultTeamIndex = -1;
            int resultTeamColorIndex = -1;
            int resultTeamPlayerIndex = 0;

            // A mode that is not a raid returns the -1 defaults unchanged. With PlayerCount 4,
            // indices 0 to 2 land on team 0 in slots 0 to 2, and index 3 lands on team 1, slot 0.
            if (BattleUtils.IsRaidBattle(battleMode))
            {
                if (playerIndex < PlayerCount - 1)
                {
                    resultTeamIndex = 0;
                    resultTeamColorIndex = 0;
                    resultTeamPlayerIndex = playerIndex;
                }
                else 
                {
                    resultTeamIndex = 1;
                    resultTeamColorIndex = 1;
                    resultTeamPlayerIndex = 0;
                }

            }

            return new BattleTeamInfo()
            {
                TeamIndex = resultTeamIndex,
                TeamColorIndex = resultTeamColorIndex,
                TeamPlayerIndex = resultTeamPlayerIndex
            };
        }
    }
}
