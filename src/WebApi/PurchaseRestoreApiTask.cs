/*
 * Initializes purchasing if needed, restores pending purchases, then reloads the player with
 * Player.Flags.None. Input is blocked throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// 購入の復元: 課金システムを初期化し (まだなら)、未完了の購入を復元してから、宝石の数を取り直す
    /// </summary>
    public class PurchaseRestoreApiTask : AppWebApiTask
    {
        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            // IsPurchaseInitialized is read when the first step runs. When it is already true,
            // that step returns null instead of CoLinkPurchaseInit.
            return RunSteps(new Func<WebApiBase>[] {
                () => LinkManager.IsPurchaseInitialized ? null : new CoLinkPurchaseInit(),
                () => new CoLinkPurchaseRestore(),
                () => new Player(Player.Flags.None, true),
            });
        }
    }
}
