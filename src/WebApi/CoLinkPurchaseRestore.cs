/*
 * Asks the purchase system to restore earlier purchases and logs which items succeeded or failed,
 * waiting for the callback. RESTORE_FINISHED and ERROR_NO_NEED_TO_RESTORE both count as success
 * and lead to LinkManager.OnPurchaseInitialized with Error OK. Any other result is mapped to a
 * WebApiErrorCode, stored in Error, and the routine stops.
 */
using UnityEngine;
using System.Collections;

namespace WebApi
{
    public class CoLinkPurchaseRestore : AppWebApi
    {
        public CoLinkPurchaseRestore() : base(WebApi.ApiId.CoLinkPurchaseRestore)
        {
        }

        public override IEnumerator PostProcessRoutine()
        {
            LinkSystem.Log("Before PurchaseRestore");
            bool done = false;
            WebApiErrorCode error = WebApiErrorCode.OK;

            LinkPurchase.RestoreProducts((result, detail, restoreSucceededPurchases, restoreFailedPurchase) =>
            {
                // The log stays empty for ERROR_NO_NEED_TO_RESTORE, and for RESTORE_FINISHED when
                // both lists are null or empty, so an empty line is logged then.
                string restoreLog = string.Empty;
                done = true;
                if (result == LinkErrorHandle.ResultCode.RESTORE_FINISHED)
                {
                    // A null array and a zero-length array are both skipped; each entry is
                    // appended on its own line.
                    if (restoreSucceededPurchases != null && restoreSucceededPurchases.Length > 0)
                    {
                        // 復元に成功した課金アイテムのリスト
                        restoreLog += "SUCCEEDED\n";
                        restoreLog += "restoreSucceededPurchases\n";
                        for (int i = 0; i < restoreSucceededPurchases.Length; i++)
                        {
                            restoreLog += restoreSucceededPurchases[i] + "\n";
                        }
					}
                    if (restoreFailedPurchase != null && restoreFailedPurchase.Length > 0)
                    {
                        // 復元に失敗した課金アイテムのリスト
                        // 課金時にItemIDを指定していない場合は空、指定した場合は指定したIDのみ
                        restoreLog += "restoreFailedPurchase\n";
                        for (int i = 0; i < restoreFailedPurchase.Length; i++)
                        {
                            restoreLog += restoreFailedPurchase[i] + "\n";
                        }
                    }
                }
                else if(result == LinkErrorHandle.ResultCode.ERROR_NO_NEED_TO_RESTORE)
                {
                    // リストアする必要が無いためエラー
                    // do nothing
                }
                else
                {
                    // Replaces the log text rather than appending, and the mapped code becomes
                    // Error once the wait ends.
                    restoreLog = "FAILED. Error = " + result;
                    error = AppWebApi.LinkErrorCodeToWebApiErrorCode(result);
                }
				LinkSystem.Log(restoreLog);
            });

            yield return new WaitUntil(() => done);

            // Only the failure branch sets error, so a restore that had nothing to restore also
            // goes on to mark purchasing as initialized.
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
