/*
 * Runs four steps in order: version check, Link auth token request, restore with that token, then
 * storing the restored ids on the device. The last step reads the previous step's API to get the
 * ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// 引き継ぎ: Link の認証トークンを取り、そのトークンで保存したプレイヤーを復元して端末に保存する
    /// </summary>
    public class LinkAuthRestoreApiTask : AppWebApiTask
    {
        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new VersionCheck(),
                () => new CoLinkAuthTokenRequest(),
                () => new AimingLinkRestore(LinkManager.LinkAuthToken),
                () => {
                    // The hard cast expects PrevWebApi to be the AimingLinkRestore built by the
                    // step before. Any other API makes it throw.
                    var restore = (AimingLinkRestore)PrevWebApi;
                    LinkManager.OnRestored(LinkManager.LinkAuthToken);
                    // The restored d_id and s_id go through the same OnNewGame call that
                    // LoginApiTask makes for a newly created player. The lambda returns null
                    // because it only stores state and sends nothing.
                    MachikoroClient.ViewModel.OnNewGame(restore.response.d_id, restore.response.s_id);
                    return null;
                },
            });
        }
    }
}
