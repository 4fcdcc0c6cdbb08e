/*
 * Sets up chat in two steps. FirebaseToken fetches a token and starts the chat manager with the
 * Firebase host and that token. CoFirebaseWait then polls the manager each frame until it is
 * authenticated, reports an error, or about ten seconds pass. On success the global and promotion
 * chats open, plus the team chat when the player has joined a team. A failed wait becomes
 * FirebaseAuthFailed only when the dynamic config requires Firebase and the app config enables it;
 * otherwise the call ends without that error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WebApi
{
    /// <summary>
    /// FirebaseToken API
    /// </summary>
    public class FirebaseToken : AppWebApi
    {
        public class Response
        {
            public string token;
            public int    expires_at;
        }
        
        public FirebaseToken() : base(ApiId.FirebaseToken, false)
        {
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                var res = JsonMapper.ToObject<Response>( bodyJson );
                Machikoro.ChatManager.Instance.Init( Machikoro.MachikoroClient.ViewModel.HostFirebase, res.token );
            }
            catch (System.Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// Firebase 認証待ち API
    /// *認証が完了した場合は、チャットを開く
    /// *10秒で認証が完了しなかった場合は、エラー表示
    /// </summary>
    public class CoFirebaseWait : AppWebApi
    {
        public CoFirebaseWait() : base( ApiId.CoFirebaseWait, false )
        {
        }
        
        public override IEnumerator PostProcessRoutine()
        {
            // Seconds waited so far, summed from frame deltas. The test is a strict 10f <, so the
            // timeout fires on the first frame after more than 10 seconds have passed.
            float timeoutCounter = 0f;
            while ( true )
            {
                if ( 10f < timeoutCounter )
                {
                    // Recording the timeout as a chat error lets the IsError checks below treat it
                    // like any other auth failure.
                    Machikoro.ChatManager.Instance.SaveError( "timeout" );
                    break;
                }
                if ( Machikoro.ChatManager.Instance.IsError ) break;
                if ( Machikoro.ChatManager.Instance.IsAuthed ) break;

                timeoutCounter += Time.deltaTime;
                yield return null;
            }

            if ( Machikoro.ChatManager.Instance.IsAuthed && !Machikoro.ChatManager.Instance.IsError )
            {
                // 認証成功
                Machikoro.ChatManager.Instance.OpenGlobalChat();
                Machikoro.ChatManager.Instance.OpenPromotionChat();
                if ( Machikoro.MachikoroClient.ViewModel.IsJoinedTeam ) Machikoro.ChatManager.Instance.OpenTeamChat();
            }

            //認証失敗
            if ( DynamicConfig.FirebaseRequired && AppConfig.IsFirebaseEnabled && Machikoro.ChatManager.Instance.IsError )
            {
                Error = WebApiErrorCode.FirebaseAuthFailed;
            }
        }

        protected override void AfterConnectionProcess()
        {
            UIManager.Instance.SetUIEnableState(EUITag.All, true);
        }
    }
}
