/*
 * Requests a Link auth token and then saves the player under it, in two steps with input blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// 引き継ぎ設定: Link の認証トークンを取り、そのトークンでプレイヤーをサーバーに保存する
    /// </summary>
    public class SaveLinkAuthApiTask : AppWebApiTask
    {
        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            // The token is read when the second factory runs, not when this array is built.
            return RunSteps(new Func<WebApiBase>[] {
                () => new CoLinkAuthTokenRequest(),
                () => new AimingLinkSave(LinkManager.LinkAuthToken),
            });
        }
    }
}
