/*
 * Sets up in-app purchasing under a fixed item label, then waits for the CheckSettingAvailable
 * callback. A result other than AVAILABLE is mapped to a WebApiErrorCode and stored in Error.
 * Otherwise LinkManager is told purchasing is ready and Error becomes OK.
 */
using UnityEngine;
using System.Collections;

namespace WebApi
{
    // 課金システムの初期化
    public class CoLinkPurchaseInit : AppWebApi
    {
        public CoLinkPurchaseInit() : base(WebApi.ApiId.CoLinkPurchaseInit)
        {
        }

        public override IEnumerator PostProcessRoutine()
        {
            LinkSystem.Log("Before PurchaseInitialize");
            bool done = false;
            WebApiErrorCode error = WebApiErrorCode.OK;

            LinkPurchase.PurchaseInitialize("有料アイテム");

            LinkPurchase.CheckSettingAvailable((result) =>
            {
                // The callback sets done on every result, which is what releases the WaitUntil
                // below. If the callback never fires, this coroutine waits forever.
                done = true;
                if (result == LinkErrorHandle.ResultCode.AVAILABLE)
                {
                    LinkSystem.Log("CheckSettingAvailable OK");
                }
                else
                {
                    error = AppWebApi.LinkErrorCodeToWebApiErrorCode(result);
                    LinkSystem.Log("LINK PURCHASE NOT AVAILABLE. Result = " + result);
                }
            });

            // WaitUntil polls once per frame, so error is only read after the callback has written
            // it.
            yield return new WaitUntil(() => done);

            if (error != WebApiErrorCode.OK)
            {
                Error = error;
                yield break;
            }

            // 初期化完了
            Machikoro.LinkManager.OnPurchaseInitialized();

            Error = WebApiErrorCode.OK;
        }
    }
}
