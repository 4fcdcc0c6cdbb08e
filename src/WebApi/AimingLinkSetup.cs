/*
 * Two coroutine steps that wrap the link library's callback-based token calls.
 * CoLinkAuthTokenRequest resets LinkManager, asks LinkAuth for a new link auth token and passes it
 * to LinkManager.OnLinkAuthToken. CoLinkRestoreAuthToken asks LinkAuth to restore a token and
 * passes it to LinkManager.OnRestored. In each, the callback sets a local done flag that a
 * WaitUntil polls, which turns the callback into a wait. A failing result code is mapped onto
 * Error through AppWebApi.LinkErrorCodeToWebApiErrorCode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Machikoro;
namespace WebApi
{
    public class CoLinkAuthTokenRequest : AppWebApi
    {
        public CoLinkAuthTokenRequest() :
            base( ApiId.CoLinkAuthTokenRequest, false )
        {
        }

        public override IEnumerator PostProcessRoutine()
        {
            // リンクシステムのリセット
            LinkManager.Reset();

            // リクエストを行い、認証トークンが帰るまで待機
            bool done = false;
            LinkErrorHandle.ResultCode resultCode = LinkErrorHandle.ResultCode.SUCCESS;
            string linkAuthTokenOrErrorDetails = null;
            // The lambda writes into captured locals. The same string holds the token on success
            // and error details on failure, so it reaches LinkManager only when resultCode is
            // SUCCESS.
            LinkAuth.OnGotLinkAuthToken onGotLinkAuthToken = ( LinkErrorHandle.ResultCode result, string tokenOrErrorDetails ) =>
            {
                LinkSystem.Log( "RequestLinkAuthToken Done" );
                resultCode = result;
                linkAuthTokenOrErrorDetails = tokenOrErrorDetails;
                done = true;
            };
            LinkAuth.RequestLinkAuthToken( onGotLinkAuthToken );
            // WaitUntil checks done once per frame, so the routine resumes only after the callback
            // has run.
            yield return new WaitUntil( () => done );
            if( resultCode != LinkErrorHandle.ResultCode.SUCCESS )
            {
                LinkSystem.Log( $"FAILED. Error = {resultCode}" );
                LinkSystem.Log( $"RequestLinkAuthToken FAILED. Error = {linkAuthTokenOrErrorDetails}" );
                // On failure the mapped code stays in Error. LinkManager is left in its reset
                // state and receives no token.
                this.Error = AppWebApi.LinkErrorCodeToWebApiErrorCode( resultCode );
                yield break;
            }

            // 認証トークンを取得後、リンクマネージャによる更新
            LinkSystem.Log( "RequestLinkAuthToken SUCCEEDED." );
            LinkManager.OnLinkAuthToken( linkAuthTokenOrErrorDetails );

            this.Error = WebApiErrorCode.OK;
            yield break;
        }
    }
    public class CoLinkRestoreAuthToken : AppWebApi
    {
        public CoLinkRestoreAuthToken() :
            base( ApiId.CoLinkAuthTokenRestore, false )
        {
        }

        public override IEnumerator PostProcessRoutine()
        {
            // 認証トークンを取得するまで待ち時間
            bool done = false;
            LinkErrorHandle.ResultCode resultCode = LinkErrorHandle.ResultCode.SUCCESS;
            string linkAuthTokenOrErrorDetails = null;
            LinkAuth.OnRestoreEndEvent onRestoreEnd = ( LinkErrorHandle.ResultCode result, string tokenOrErrorDetails ) =>
            {
                resultCode = result;
                linkAuthTokenOrErrorDetails = tokenOrErrorDetails;
                done = true;
            };
            // The restore result comes back through the same captured-local pattern as the request
            // above, with done set last.
            LinkAuth.RestoreLinkAuthToken( onRestoreEnd );
            yield return new WaitUntil( () => done );
            if( resultCode != LinkErrorHandle.ResultCode.SUCCESS )
            {
                LinkSystem.Log( $"FAILED. Error = {resultCode}" );
                LinkSystem.Log( $"RestoreLinkAuthToken FAILED. Error = {linkAuthTokenOrErrorDetails}" );

                this.Error = AppWebApi.LinkErrorCodeToWebApiErrorCode( resultCode );

                // キャンセル・不明なエラーはエラーとして扱わない
                if( Error == WebApiErrorCode.LinkLib_CANCELED || Error == WebApiErrorCode.LinkLib_ERROR_UNKNOWN )
                {
                    Error = WebApiErrorCode.OK;
                }

                yield break;
            }

            // 認証トークンを取得後、リンクマネージャによる更新
            LinkSystem.Log( "SUCCESSED." );
            LinkManager.OnRestored( linkAuthTokenOrErrorDetails );

            this.Error = WebApiErrorCode.OK;
            yield break;
        }
    }
}
