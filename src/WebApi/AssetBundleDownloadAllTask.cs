/*
 * Runs a single step that downloads every asset bundle listed in the manifest, so the manifest
 * must already be loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// マニフェストにある全てのアセットバンドルをダウンロードする
    /// </summary>
    public class AssetBundleDownloadAllTask : AppWebApiTask
    {
        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new CoAssetBundleDownloadAll(),
            });
        }
    }
}
