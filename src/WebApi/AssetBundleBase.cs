/*
 * Asset bundle preparation steps, each written as a coroutine that reports its outcome through
 * Error. CoAssetBundleInfo downloads the developer config and checks it for this application. It
 * then downloads the info data that the config points to, passes both to
 * AssetBundleManager.SetupBundleManager and reads the stored and client bundle versions.
 * CoAssetBundleSetup prepares the downloaded bundles and flags the view model when an update is
 * already needed. CoAssetBundleDownloadManifest waits for the bundle manifest, and
 * CoAssetBundleDownloadAll starts every bundle download and waits for the downloads to drain. All
 * of these steps act on the static AssetBundleManager, so they share its state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    /// <summary>
    /// アセットバンドル情報を取得する
    /// </summary>
    public class CoAssetBundleInfo : AppWebApi
    {
        /// <summary>
        /// アセットバンドル情報を取得する
        /// </summary>
        public CoAssetBundleInfo() :
            base( ApiId.CoAssetBundleInfo, false )
        {
        }

        /// <summary>
        /// レスポンスBODYを取り込む下準備
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // Developerの情報をロードする
            string url = ResourceManager.AssetBundleDeveloperConfigUrl;
            UnityEngine.WWW www = AssetBundles.AssetBundleManager.LoadInfoData( url );
            // realtimeSinceStartup ignores time scale, so the 30 second limit is wall-clock time.
            // With a start of 12.0, the loop gives up on the first frame after 42.0.
            float startTime = Time.realtimeSinceStartup;
            while ( true )
            {
                // isDone is checked before the limit. A download that completes on the frame where
                // the limit passes still counts as OK.
                if ( www.isDone )
                {
                    this.Error = WebApiErrorCode.OK;
                    break;
                }
                if ( Time.realtimeSinceStartup > startTime + 30.0f )
                {
                    // タイムアウト
                    this.Error = WebApiErrorCode.TimeOut;
                    break;
                }
                yield return null; // １フレーム待つ
            }

            // text and error are read after both ways out of the loop, including the timeout.
            string infoString = www.text;
            string error = www.error;
            // A download error fails the routine.
            if ( !string.IsNullOrEmpty( error ) )
            {
                Debug.LogError( "AssetBundleInfo Get Failed :" + error );
                Debug.LogError( "URL:" + url );
                this.Error = WebApiErrorCode.WwwError;
                www.Dispose();
                yield break;
            }
            // The request is disposed only after text and error have been copied out, because
            // infoString is still needed below.
            www.Dispose();

            // Developerのアプリ固有の情報を取得して、
            // アセットバンドル依存ファイルのダウンロードデータを取得する
            AdditionalInfoList infoList = AssetBundles.AssetBundleManager.GetAssetBundleDeveloperInfo( infoString );
            // A config that cannot be parsed fails the routine; after a timeout (nothing read)
            // Error stays TimeOut.
            if ( infoList == null )
            {
                if ( this.Error == WebApiErrorCode.OK )
                {
                    this.Error = WebApiErrorCode.AssetBundleInfoFailed;
                }
                yield break;
            }

            // The second download runs only when the parsed config passes the application check.
            // Otherwise the routine ends with AssetBundleInfoFailed.
            if ( AssetBundleManager.CheckInfoListApplication( infoList ) )
            {
                // The second request goes to the URL taken from the parsed config. It is polled
                // with its own 30 second limit, in the same way as the first.
                var nairaWww = AssetBundles.AssetBundleManager.LoadInfoData( infoList.assetBundleInfo.url );
                float startTime2 = Time.realtimeSinceStartup;
                while ( true )
                {
                    if ( nairaWww.isDone )
                    {
                        this.Error = WebApiErrorCode.OK;
                        break;
                    }
                    if ( Time.realtimeSinceStartup > startTime2 + 30.0f )
                    {
                        // タイムアウト
                        this.Error = WebApiErrorCode.TimeOut;
                        break;
                    }
                    yield return null; // １フレーム待つ
                }

                infoString = nairaWww.text;
                error = nairaWww.error;
                if ( !string.IsNullOrEmpty( error ) )
                {
                    Debug.LogError( "AssetBundleInfo Get Failed :" + error );
                    this.Error = WebApiErrorCode.WwwError;
                    nairaWww.Dispose();
                    yield break;
                }
                nairaWww.Dispose();

                // SetupBundleManager receives both the downloaded info text and the parsed config
                // list. A false result ends the routine before any version is read.
                bool isSuccess = AssetBundleManager.SetupBundleManager( infoString, infoList );

                // After a timeout (nothing read) the setup fails and Error stays TimeOut.
                if ( !isSuccess )
                {
                    // インフォシートの取得失敗
                    Debug.LogError( "infoList fail." );
                    if ( this.Error == WebApiErrorCode.OK )
                    {
                        this.Error = WebApiErrorCode.AssetBundleInfoFailed;
                    }
                    yield break;
                }
            }
            else
            {
                // インフォシートの取得失敗
                Debug.LogError( "infoList fail." );
                this.Error = WebApiErrorCode.AssetBundleInfoFailed;
                yield break;
            }

            // アセットバンドルのバージョンを取得する。
            // catch内でなにも処理を返さない場合WebApiでセットしたエラーコードがそのまま返る。
            try
            {
                // Only a thrown exception matters here, because the returned version is not kept.
                AssetBundles.AssetBundleManager.GetCurrentAssetBundleVersion();
            }
            catch ( Exception e )
            {
                Debug.LogError( e );
                // バージョン情報がない場合
                // アセットバンドル格納ディレクトリ作成・バンドルワークアレイ作成
                AssetBundlePaths.SetupBasePath();
                AssetBundles.AssetBundleManager.CreateBundleWorkers();
                yield break;
            }

            try
            {
                AssetBundles.AssetBundleManager.GetClientAppBundleVersion();

                //看板にするバンドルワークあればクリア
                AssetBundles.AssetBundleManager.ClearBillboardWork();
            }
            catch ( Exception e )
            {
                Debug.LogError( e );
                // バージョン情報がない場合
                // アセットバンドル格納ディレクトリ作成・バンドルワークアレイ作成
                AssetBundlePaths.SetupBasePath();
                AssetBundles.AssetBundleManager.CreateBundleWorkers();
                yield break;
            }
            // Error is set to OK here only after both version reads have succeeded.
            this.Error = WebApiErrorCode.OK;
        }
    }
    /// <summary>
    /// アセットバンドルのセットアップ
    /// </summary>
    public class CoAssetBundleSetup : AppWebApi
    {
        /// <summary>
        /// アセットバンドルのセットアップ
        /// </summary>
        public CoAssetBundleSetup() :
            base( ApiId.CoAssetBundleSetup, false )
        {
        }
        /// <summary>
        /// セットアップ
        /// </summary>
        public override IEnumerator PostProcessRoutine()
        {
            // アセットバンドルのセットアップ
            // アセットバンドル格納ディレクトリ作成・バンドルワークアレイ作成・既存ファイルチェック
            yield return AssetBundleManager.SetupDownloadedBundles();

            // NeedDownload is read only after SetupDownloadedBundles has finished, so it reflects
            // the state that setup left behind.
            bool isAssetBundleExpired = AssetBundleManager.NeedDownload;

            // アプリ起動時の時点すでにアセットバンドル更新が必要
            if ( isAssetBundleExpired )
            {
                //アセットバンドル更新が必要
                MachikoroClient.ViewModel.IsAssetBundleExpired = true;
                // Error carries SystemAssetBundleExpired, and the view model flag records the same
                // state for its other readers.
                this.Error = WebApiErrorCode.SystemAssetBundleExpired;
                yield break;
            }
            this.Error = WebApiErrorCode.OK;
        }
    }
    public class CoAssetBundleDownloadManifest : AppWebApi
    {

        public CoAssetBundleDownloadManifest() :
            base( ApiId.CoAssetBundleDownloadManifest, false )
        {
        }

        public override IEnumerator PostProcessRoutine()
        {
            // マニフェストのロードを開始し、完了を待つ
            AssetBundleManager.StartLoadBundleManifest();

            // The loop keeps waiting while the manager reports a manifest error or the manifest is
            // not yet loaded. It stops when loading completes or when WwwError becomes non-empty.
            while ( AssetBundleManager.IsBundleManifestError() || !AssetBundleManager.IsBundleManifestLoaded() )
            {
                if ( !string.IsNullOrEmpty( AssetBundleManager.WwwError ) )
                {
                    // ロード中にエラーが出た場合は待機を終える
                    break;
                }
                yield return null;
            }

            // Error is OK whether the loop ended by loading or by a download error. The error text
            // remains in AssetBundleManager.WwwError.
            this.Error = WebApiErrorCode.OK;
        }
    }
    public class CoAssetBundleDownloadAll : AppWebApi

    {
        public CoAssetBundleDownloadAll() :
            base( ApiId.CoAssetBundleDownloadAll, false )
        {
        }

        public override IEnumerator PostProcessRoutine()
        {
            // アセットバンドルのダウンロード開始
            AssetBundleManager.StartDownloadAllBundles();

            // ダウンロードの完了を待つ
            while ( AssetBundleManager.GetDownloadingCount() != 0 )
            {
                // When a download error appears, the routine stops waiting on the remaining count.
                // It first lets every in-flight WWW request finish, so none is still running when
                // it returns.
                if ( !string.IsNullOrEmpty( AssetBundleManager.WwwError ) )
                {
                    while ( AssetBundleManager.GetDownloadingWWWCount > 0 )
                    {
                        // ダウンロード中でエラーが残っている場合は完了を待ってから抜ける
                        yield return null;
                    }
                    break;
                }
                yield return null;
            }

            // As in the manifest step, Error is OK even after a download error, and the error text
            // remains in WwwError.
            this.Error = WebApiErrorCode.OK;
        }
    }
}
