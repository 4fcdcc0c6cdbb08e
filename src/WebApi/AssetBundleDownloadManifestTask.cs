/*
 * Runs two steps in order: fetching the asset bundle info first, which readies storage and bundle
 * work, then downloading and reading the manifest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// アセットバンドルの情報を取り（保存先とバンドルワークも準備される）、マニフェストを読み込む
    /// </summary>
    public class AssetBundleDownloadManifestTask : AppWebApiTask
    {
        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new CoAssetBundleInfo(),
                () => new CoAssetBundleDownloadManifest(),
            });
        }
    }
}
