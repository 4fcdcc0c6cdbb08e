/*
 * Clears one mission and then reloads the whole player with Player.Flags.All, so rewards from the
 * clear show up. The input block plane stays up during both calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// ミッションをクリアし、報酬で変わったプレイヤーの持ち物を取り直す
    /// </summary>
    public class MissionClearApiTask : AppWebApiTask
    {
        public MissionClearApiTask(int missionId)
        {
            this.MissionId = missionId;
        }

        public int MissionId { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            // The Player step follows the clear, so it reads the player after the server has
            // applied the mission's rewards.
            return RunSteps(new Func<WebApiBase>[] {
                () => new MissionsMissionIdClear(MissionId),
                () => new Player(Player.Flags.All, true),
            });
        }
    }
}
