/*
 * Two calls that pass the raw reply straight to UpdatePlayerModel and return its result code
 * unchanged. Each wraps that call in its own named Profiler sample, so the two can be told apart
 * when profiling.
 */
using UnityEngine;
using UnityEngine.Profiling;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    public class LoginBonusesList : AppWebApi
    {
        public LoginBonusesList() :
            base( ApiId.LoginBonusesList, false )
        {
        }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Profiler.BeginSample( "LoginBonusesList : UpdatePlayerModel" );
            // UpdatePlayerModel does the parsing. Any parse failure comes back in its result code,
            // since this class has no catch of its own.
            var result = UpdatePlayerModel( bodyJson, false );
            // EndSample is called before the return, so the sample opened above is closed before
            // the method leaves.
            Profiler.EndSample();
            return result;
        }
    }
    public class LoginBonusesGet : AppWebApi
    {
        public LoginBonusesGet() :
            base( ApiId.LoginBonusesGet, false )
        {
        }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Profiler.BeginSample( "LoginBonusesGet : UpdatePlayerModel" );
            // Handled the same way as LoginBonusesList; only the sample name and the ApiId differ.
            var result = UpdatePlayerModel( bodyJson, false );
            Profiler.EndSample();
            return result;
        }
    }
}
