/*
 * Starts a multiplayer battle in two steps: first syncing every player's settings, then
 * registering the battle with the server through the Photon client. A raid registers through the
 * raid start request, which also sends whether the local player is the room's master client; any
 * other battle uses the multiplayer start request.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WebApi
{
    /// <summary>
    /// マルチバトルの開始: ルームのマスターが決めた全員のプレイヤー設定を同期し、
    /// その設定でサーバーにバトルを登録する(受け取ったバトルが次に始めるバトルになる)。レイドはレイドの開始(チケットを使う)で登録する
    /// </summary>
    public class BattleMultiStartTask : AppWebApiTask
    {
        /// <summary>
        /// isRaid defaults to false, so callers must ask for the raid path explicitly; the dice,
        /// items and helper id are passed to the start request unchanged.
        /// </summary>
        public BattleMultiStartTask(int diceId, List<int> items, ulong helperId, bool isRaid = false)
        {
            this.DiceId = diceId;
            this.Items = items;
            this.HelperId = helperId;
            this.IsRaid = isRaid;
        }

        public int DiceId { get; private set; }
        public List<int> Items { get; private set; }
        public ulong HelperId { get; private set; }
        public bool IsRaid { get; private set; }

        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new CoSyncPlayerSettings(),
                () => IsRaid
                    ? new BattleRaidStart(EngineSingleton<PhotonManager>.Instance.Client, DiceId, Items, HelperId, EngineSingleton<PhotonManager>.Instance.Client.LocalPlayer.IsMasterClient)
                    : new BattleMultiStart(EngineSingleton<PhotonManager>.Instance.Client, DiceId, Items, HelperId),
            });
        }
    }
}
