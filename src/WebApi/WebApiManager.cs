using UnityEngine;
using System;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace WebApi
{
    public partial class WebApiManager : EngineSingleton<WebApiManager>
    {
        public const string ClientVersionHeader = "Client-Version";
        public const string AssetsVersionHeader = "Assets-Version";

        private string resolverServerAddress_;
        private string apiServerAddress
        {
            get { return Machikoro.MachikoroClient.ViewModel.HostAp; }
        }

        private string resolverServerAddress
        {
            get { return resolverServerAddress_; }
            set { resolverServerAddress_ = value; }
        }

        public float timeOutSeconds { get; private set; }

        private string token { get; set; }
        private WebApiBase webApi { get; set; }
        private WebApiTask webApiTask { get; set; }

        private Dictionary<string, string> headers;

        public static WebApiBase WebApi { get { return EngineSingleton<WebApiManager>.Instance.webApi; } }
        public static WebApiTask WebApiTask { get { return EngineSingleton<WebApiManager>.Instance.webApiTask; } }
        public static bool IsLogIn { get { return (!string.IsNullOrEmpty(EngineSingleton<WebApiManager>.Instance.token)); } }
        public static string Token { get { return EngineSingleton<WebApiManager>.Instance.token; } }

        public static void Setup(string serverAddress, float timeOutTime)
        {
            EngineSingleton<WebApiManager>.Instance.setup(serverAddress, timeOutTime);
        }

        public static void Clear()
        {
            EngineSingleton<WebApiManager>.Instance.clear();
        }

        public static void OnToken(Token tokenApi, string token)
        {
            // サーバー時刻を受信
            long serverReceiveTime = tokenApi.ResponseTime;
            // ローカルの時刻を取る
            long localReceivedtime = Machikoro.MachikoroClient.LocalUnixTime;
            // ズレを記録
            Machikoro.MachikoroClient.ServerUnixTimeOffset = serverReceiveTime - localReceivedtime;
            // トークンを保存
            EngineSingleton<WebApiManager>.Instance.token = token;
        }

        public static void Start(WebApiBase webApi)
        {
            EngineSingleton<WebApiManager>.Instance.webApi = null;
            EngineSingleton<WebApiManager>.Instance.webApiTask = null;
            // ここではサーバーに通信しない。コルーチンを起動させて次のフレームで通信する。
            EngineSingleton<WebApiManager>.Instance.Post(webApi);
        }

        public static void StartTask(WebApiTask webApiTask)
        {
            EngineSingleton<WebApiManager>.Instance.webApi = null;
            EngineSingleton<WebApiManager>.Instance.webApiTask = webApiTask;
            webApiTask.PreStartTask();
            // ここではサーバーに通信しない。コルーチンを起動させて次のフレームで通信する。
            EngineSingleton<WebApiManager>.Instance.StartCoroutine(webApiTask.TaskCoroutine());
        }

        private void Awake()
        {
            headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json; charset=utf-8");
            headers.Add(ClientVersionHeader, string.Empty);
            headers.Add(AssetsVersionHeader, string.Empty);
        }

        private void setup(string resolverServerAddress, float timeOutTime)
        {
            this.resolverServerAddress = resolverServerAddress;
            this.timeOutSeconds = timeOutTime;
            this.token = null;

            clear();
        }

        private void clear()
        {
            webApi = null;
        }

        public Coroutine Post(WebApiBase webApi)
        {
            this.webApi = webApi;

            // A client-only call (Co*, Dummy) does its work on the client, as a task's step does.
            var appApi = webApi as AppWebApi;
            IEnumerator coroutine = appApi != null && AppWebApi.IsClientOnly(webApi.ApiId) ? appApi.ExecClientOnly() : ExecWebApi(webApi);
            return StartCoroutine(coroutine);
        }

        public static void AddGetParam(ref string param, string key, string value)
        {
            string q = string.IsNullOrEmpty(param) ? "?" : "&";
            string k = WWW.EscapeURL(key);
            string v = WWW.EscapeURL(value);
            param = string.Format("{0}{1}{2}={3}", param, q, k, v);
        }

        public IEnumerator ExecWebApi(WebApiBase webApi, Action callback = null)
        {
            webApi.PreConnectionProcess();

            string targetServerAddress,
                urlQueryParameter = string.Empty,
                postParameter = string.Empty;
            long sendTime;
            byte[] postByteArray = null;
            JsonData jsonDataParam = null;
            string clientVersion, assetsVersion, pfCookie, wwwText = null, wwwError = null;
            WebApiErrorCode errorCode;
            {
                // webapi.SendTicketは生成時に利用される
                if (webApi.IsWebApi)
                {
                    targetServerAddress = webApi.IsResolverApi ? resolverServerAddress : apiServerAddress;
                    sendTime = Machikoro.MachikoroClient.ServerUnixTime;
                }
                else
                {
                    targetServerAddress = string.Empty;
                    sendTime = 0;
                }

                clientVersion = BuildConfig.VersionId;
                assetsVersion = Machikoro.MachikoroClient.AssetsVersion;
                pfCookie = Machikoro.PlatformCookieClient.CookieHeader;
                errorCode = WebApiErrorCode.WwwError;

                if (webApi.IsPostApi)
                {
                    jsonDataParam = new JsonData();
                    webApi.AddPostParam(ref jsonDataParam);
                    string json = webApi.GetPostJson();
#if UNITY_EDITOR
                    // MEMO:JSONにシリアライズした後だと純粋に文字列としか見なされず、
                    // パラメータが無い場合にもごみデータが追加されてしまうため、ここで区別する
                    if (string.IsNullOrEmpty(json))
                    {
                        postParameter = (jsonDataParam != null) ? jsonDataParam.ToJson() : string.Empty;
                    }
#else
                    postParameter = (jsonDataParam != null) ? jsonDataParam.ToJson() : string.Empty;
#endif

                    if (string.IsNullOrEmpty(json) == false)
                    {
                        byte[] tmp = System.Text.Encoding.UTF8.GetBytes(json);

                        // +1は終端のヌルコード\0の分。
                        postByteArray = new byte[tmp.Length + 1];
                        for (int i = 0; i < tmp.Length; ++i)
                        {
                            postByteArray[i] = tmp[i];
                        }
                        postByteArray[tmp.Length] = 0x0;
                    }
                }
                else
                {
                    webApi.AddGetParam(ref urlQueryParameter);
                }

                string str = webApi.ApiUrl;
                if (!string.IsNullOrEmpty(resolverServerAddress))
                {
                    str = str.Replace("{RESOLVER_SERVER}", resolverServerAddress);
                }
                if (!string.IsNullOrEmpty(apiServerAddress))
                {
                    str = str.Replace("{ASSETS_HOME}", apiServerAddress);
                }
                if (!string.IsNullOrEmpty(assetsVersion))
                {
                    str = str.Replace("{ASSETS_VERSION}", assetsVersion);
                }

                string url = null;
                if (webApi.IsPostApi)
                {
                    url = string.Format(str, string.Empty);
                }
                else
                {
                    url = string.Format(str, targetServerAddress + urlQueryParameter);
                }

                //--------------------
                // テキストデータ(JSON)の送受信
                //--------------------

                headers[ClientVersionHeader] = clientVersion;
                headers[AssetsVersionHeader] = assetsVersion;
                if (pfCookie != null)
                {
                    if (headers.ContainsKey("Cookie") == false)
                    {
                        headers.Add("Cookie", pfCookie);
                    }
                    else
                    {
                        headers["Cookie"] = pfCookie;
                    }
                }

                WWW www;
                if (webApi.IsPostApi)
                {
#if UNITY_EDITOR
                    LogPrintPostParam(jsonDataParam);
#endif

                    if (postByteArray == null || postByteArray.Length == 0)
                    {
                        postByteArray = new byte[] { 0x0 };
                    }

                    www = new WWW(url, postByteArray, headers);
                }
                else
                {
                    www = new WWW(url, null, headers);
                }

                if (www != null)
                {
                    float timeOutTime = Time.realtimeSinceStartup + timeOutSeconds;
                    yield return Utils.WaitForRealSeconds(() => {
                        if (www.isDone)
                        {
                            return true;
                        }
                        if (Time.realtimeSinceStartup > timeOutTime)
                        {
                            errorCode = WebApiErrorCode.TimeOut;
                            return true;
                        }
                        return false;
                    });

                    if (errorCode == WebApiErrorCode.TimeOut)
                    {
                        wwwText = null;
                    }
                    else if (www.error == null)
                    {
                        errorCode = WebApiErrorCode.OK;
                        wwwText = www.text;
                        pfCookie = www.responseHeaders.ContainsKey("SET-COOKIE") ? www.responseHeaders["SET-COOKIE"] : null;
                        Machikoro.PlatformCookieClient.OnSetCookie(pfCookie);
                    }
                    else
                    {
                        errorCode = WebApiErrorCode.WwwError;
                        wwwText = www.text;
                        wwwError = www.error;
                    }

                    www.Dispose();
                }
                else
                {
                    errorCode = WebApiErrorCode.WwwError;
                }
            }

            bool result = false;
            {
                if (errorCode == WebApiErrorCode.OK)
                try
                {
                    JsonData jsonData = JsonMapper.ToObject(wwwText);
                }
                catch (Exception )
                {
                    #if DEBUG
                    Debug.Log("通信結果が不正です(JSONパース失敗)\n");
                    #endif
                    Debug.Log(wwwText);  
                    errorCode = WebApiErrorCode.JsonParseError;
                }

                // 通信が成功したなら、通信してきたデータを処理させる。
                result = webApi.OnReceived(errorCode, wwwText, wwwError, clientVersion);
            }
            // A received call's follow-up (a team made is fetched again ...) runs before it is finished.
            IEnumerator postProcess = result ? webApi.PostProcessRoutine() : null;
            if (postProcess != null)
            {
                yield return StartCoroutine(postProcess);
            }

            webApi.OnFinished();

            if (callback != null)
            {
                callback();
            }
        }

        string createNonApiResponse(WebApiErrorCode code, string param = null)
        {
            // JSON作成
            string ticket = "null";
            long serverTime = Machikoro.MachikoroClient.ServerUnixTime;
            DateTime utcTime = Machikoro.MachikoroClient.UnixTimeToDateTime(serverTime);
            DateTime localTime = utcTime.ToLocalTime();
            string time = string.Format("\"{0}\"", localTime.ToString("yyyy-MM-dd'T'HH:mm:sszzz"));

            string addParam = string.Empty;
            string optParam = string.Empty;
            if (param != null)
            {
                addParam = ",\"body\":";
                optParam = param;
            }
            string json = string.Format("{{\"status\":\"{0}\",\"ticket\":{1},\"time\":{2}{3}{4}}}", code.ToString(), ticket, time, addParam, optParam);
            return json;
        }

        public Coroutine DebugWebApi(WebApiBase webApi, Action callback = null)
        {
            return StartCoroutine(ExecWebApi(webApi, callback));
        }

        public Coroutine DebugWebApiTask(WebApiTask webApiTask, Action callback = null)
        {
            return StartCoroutine(webApiTask.DebugWebApiTask(callback));
        }
    }
}
