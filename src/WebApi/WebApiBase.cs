using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

namespace WebApi
{
    [Serializable]
    public class WebApiResponseBase
    {
        public string status = null;
        public string ticket = null;
        public string time = null;
        public string message = null;
        public string body_json = null;
    }

    public class WebApiBase
    {
        public const string StatusOk = "OK";

        protected WebApiBase(ApiId apiId, string apiUrlFormat, bool isPostApi, bool isWebApi, bool isNewVersion = false)
        {
            this.ApiId = apiId;
            this.ApiUrlFormat = apiUrlFormat;
            this.IsPostApi = isPostApi;
            this.IsWebApi = isWebApi;
            this.IsNewVersion = isNewVersion;
            this.SendTicket = string.Format("{0}{1}", Machikoro.MachikoroClient.ServerUnixTime, TicketCounter++ % 100);
            this.IsFinished = false;
            this.Status = null;
            this.ResponseTicket = null;
            this.ResponseTime = 0;
            this.ResponseMessage = null;
            this.Error = WebApiErrorCode.Busy;
        }

        private static int TicketCounter = 0; // 通信でサーバーに送るチケットに利用する

        public ApiId ApiId { get; private set; }
        public string ApiUrlFormat { get; private set; }
        public virtual string ApiUrl { get { return ApiUrlFormat; } }
        public virtual bool IsResolverApi { get { return false; } }
        public virtual bool HandlesLoginError { get { return false; } }

        public bool IsPostApi { get; private set; }
        public bool IsWebApi { get; private set; }
        public bool IsNewVersion { get; private set; }
        public string SendTicket { get; private set; }
        public bool IsFinished { get; private set; }
        public string Status { get; protected set; }
        public string ResponseTicket { get; protected set; }
        public long ResponseTime { get; protected set; }
        public string ResponseMessage { get; protected set; }
        public WebApiErrorCode Error { get; protected set; }		// 通信エラーの種類
        public WebApiErrorCode Warning { get; protected set; }		// 確認UIを表示すべき警告含む情報

        public bool IsSucceeded { get { return IsFinished && Error == WebApiErrorCode.OK; } }
        public bool IsFailed { get { return IsFinished && Error != WebApiErrorCode.OK; } }
        public bool IsWarning { get { return IsFinished && Warning != WebApiErrorCode.OK; } }

        // 通信開始前に呼ばれる。
        public virtual void AddPostParam(ref JsonData param)
        {
        }
        public virtual string GetPostJson() { return null; }
        // 通信開始前に呼ばれる。
        public virtual void AddGetParam(ref string param)
        {
        }

        // サーバーからのデータを受信した時に呼ばれる。
        public virtual bool OnReceived(WebApiErrorCode errorCode, string wwwText, string wwwError, string clientVersion)
        {
            WebApiResponseBase webApiResponse = null;
            if (!string.IsNullOrEmpty(wwwText))
            {
                webApiResponse = ParseResponse(wwwText);;
            }

            Error = ProcBaseResponse(webApiResponse, errorCode, wwwText, wwwError);
            if (Error == WebApiErrorCode.OK)
            {
                Error = OnSuccess(webApiResponse);
            }
            if (Error != WebApiErrorCode.OK)
            {
                Error = OnFailed(webApiResponse, Error);
            }

            AfterConnectionProcess();
            CheckSystemError(clientVersion);
            return Error == WebApiErrorCode.OK;
        }


        protected virtual WebApiResponseBase ParseResponse(string wwwText)
        {
            WebApiResponseBase webApiResponse = null;

            try
            {
                JsonData resData = JsonMapper.ToObject(wwwText);
                string resStatus = null;
                string resTicket = null;
                string resTime = null;
                string resMessage = null;
                string resBodyJson = null;
                if (resData.Keys.Contains("status"))
                {
                    resStatus = (string)resData["status"];
                }
                if (resData.Keys.Contains("ticket"))
                {
                    JsonData ticketData = resData["ticket"];
                    if (ticketData != null && ticketData.IsString)
                    {
                        resTicket = (string)ticketData;
                    }
                }
                if (resData.Keys.Contains("time"))
                {
                    JsonData timeData = resData["time"];
                    if (timeData != null && timeData.IsString)
                    {
                        resTime = (string)timeData;
                    }
                }
                if (resData.Keys.Contains("message"))
                {
                    JsonData messageData = resData["message"];
                    if (messageData != null && messageData.IsString)
                    {
                        resMessage = (string)messageData;
                    }
                }
                if (resData.Keys.Contains("body"))
                {
                    JsonData bodyData = resData["body"];
                    if (bodyData != null)
                    {
                        resBodyJson = bodyData.ToJson();
                    }
                }

                webApiResponse = new WebApiResponseBase();
                webApiResponse.status = resStatus;
                webApiResponse.ticket = resTicket;
                webApiResponse.time = resTime;
                webApiResponse.message = resMessage;
                webApiResponse.body_json = resBodyJson;
            }
            catch(Exception)
            {
                #if DEBUG
                Debug.Log("パースしているのに正しくないJSON");
                #endif
            }

            return webApiResponse;
        }

        // 初回通信の結果を専用のJSONに適用する。
        // バージョン・アセットバージョン・チケットはリトライなどに影響するのでここで共通処理させる
        protected virtual WebApiErrorCode ProcBaseResponse(WebApiResponseBase response, WebApiErrorCode errorCode, string wwwText, string wwwError)
        {
            if (errorCode == WebApiErrorCode.TimeOut)
            {
                return errorCode;
            }

            // www.errorで返ってきて、かつテキストが何もない場合はさっさと帰る
            // WebPlayerなどのセキュリティエラーの可能性
            if (string.IsNullOrEmpty(wwwText) && !string.IsNullOrEmpty(wwwError))
            {
                // MEMO:無応答はwwwErrorで返ってくる
                #if DEBUG
                Debug.Log("wwwErrorによるエラー発生があるので終了");
                #endif
                return errorCode;
            }

            if (response == null)
            {
                return WebApiErrorCode.JsonParseError;
            }

            Status = response.status;
            ResponseTicket = response.ticket;
            if(!string.IsNullOrEmpty(response.time))
            {
                ResponseTime = Machikoro.MachikoroClient.IsoTimeToUnixTime(response.time);
            }
            ResponseMessage = response.message;

            if (Status != StatusOk)
            {
                WebApiErrorCode errorCodeBase = WebApiErrorCode.WebApiError;
                if (Status == "ROUTE_ERROR")
                {
                    errorCodeBase = WebApiErrorCode.RouteError;
                }
                else if (!string.IsNullOrEmpty(Status) && Status.Length > 5)
                {
                    // 末尾4文字を切り落とす。
                    string statusPrefx = Status.Substring(0, Status.Length - 5);
                    errorCodeBase = Utils.ToEnum(statusPrefx, WebApiErrorCode.UnknownApiStatusGroup);
                    string errorNumberSuffix = Status.Substring(Status.Length - 4, 4);
                    int errNum = 0;
                    if (int.TryParse(errorNumberSuffix, out errNum))
                    {
                        errorCodeBase = errorCodeBase + errNum;
                    }
                }
                return errorCodeBase;
            }
            return errorCode;
        }

        // 成功時、JSONのクライアントビューモデルを取得し、適用させる
        protected virtual WebApiErrorCode OnSuccess(WebApiResponseBase response)
        {
            WebApiErrorCode errorCode = WebApiErrorCode.OK;
            if (IsNewVersion)
            {
                try
                {
                    errorCode = ProcResponse(response);
                }
                catch(Exception)
                {
                    errorCode = WebApiErrorCode.UnexcpetedError;
                }
            }
            else
            {
                try
                {
                    errorCode = ProcResponseBody(response.body_json);
                }
                catch(Exception)
                {
                    errorCode = WebApiErrorCode.UnexcpetedError;
                }
            }

            return errorCode;
        }

        // 失敗時処理。
        protected virtual WebApiErrorCode OnFailed(WebApiResponseBase response, WebApiErrorCode errorCode)
        {
            FailedProcess();
            return errorCode;
        }

        protected virtual void CheckSystemError(string clientVersion)
        {
        }

        // 中身の処理をする。失敗したならエラーを返す。
        protected virtual WebApiErrorCode ProcResponse(WebApiResponseBase response)
        {
            return WebApiErrorCode.OK;
        }
        protected virtual WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            return WebApiErrorCode.OK;
        }

        // 失敗時処理を行う。
        protected virtual void FailedProcess() { }

        // 通信開始前の処理。
        public virtual void PreConnectionProcess()
        {
        }

        protected virtual void AfterConnectionProcess() { }

        public virtual IEnumerator PostProcessRoutine()
        {
            return null;
        }

        // 成功失敗に限らず、終了時にプレイヤータスクを解放して良い場合に呼ぶ。
        public virtual void OnFinished()
        {
            IsFinished = true;
        }
    }

	public class WebApiTask
	{
        public WebApiTask() { }

        public WebApiErrorCode Error { get; protected set; }
        public bool IsFinished { get; protected set; }
        public bool IsSucceeded { get { return IsFinished && Error == WebApiErrorCode.OK; } }
        public bool IsFailed { get { return IsFinished && Error != WebApiErrorCode.OK; } }

        public WebApiBase CurrentWebApi { get; protected set; }
        public WebApiBase PrevWebApi { get; protected set; }
        public int CurrentState { get; protected set; }

        public virtual bool UsesInputBlockPlane { get { return false; } }

        public virtual void PreStartTask()
        {
            Error = WebApiErrorCode.OK;
            IsFinished = false;
        }

        public IEnumerator DebugWebApiTask(Action callback)
        {
            WebApiManager manager = EngineSingleton<WebApiManager>.Instance;

            yield return manager.StartCoroutine(TaskCoroutine());

            if (callback != null)
            {
                callback();
            }
        }

        public IEnumerator TaskCoroutine(WebApiManager manager)
        {
            if (UsesInputBlockPlane)
            {
                EngineSingleton<UIManager>.Instance.GetSystemUi().PreventableButtonBG.ShowMenu();
            }

            yield return manager.StartCoroutine(TaskCoroutine());

            if (UsesInputBlockPlane)
            {
                EngineSingleton<UIManager>.Instance.GetSystemUi().PreventableButtonBG.HideMenu();
            }
        }

        public virtual IEnumerator TaskCoroutine()
        {
            yield break;
        }

        protected Coroutine ExecWebApi()
        {
            if (CurrentWebApi != null)
            {
                WebApiManager manager = EngineSingleton<WebApiManager>.Instance;
                return manager.Post(CurrentWebApi);
            }

            return null;
        }

        protected bool TestApi()
        {
            if (CurrentWebApi == null || CurrentWebApi.IsSucceeded)
            {
                PrevWebApi = CurrentWebApi;
                CurrentWebApi = null;
                ++CurrentState;
                return true;
            }
            IsFinished = true;
            Error = CurrentWebApi.Error;
            return false;
        }

	}
}
