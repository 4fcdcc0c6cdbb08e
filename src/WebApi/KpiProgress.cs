/*
 * Sends a single progress code to the KPI progress endpoint, with no reply handling of its own.
 */
using LitJson;
using Machikoro;
namespace WebApi
{
    /// <summary>
    /// KPI進行APIのベース
    /// 進行状況確認
    /// </summary>
    public class KpiProgress : AppWebApi
    {
        /// <summary>
        /// KPI進行APIのベース
        /// 進行状況確認
        /// </summary>
        public KpiProgress( string progress_code ) :
            base( ApiId.KpiProgress, false )
        {
            // The code is stored unchanged and sent as progress_code.
            ProgressCode = progress_code;

        }
        /// <value>ProgressCode</value>
        public string ProgressCode { get; private set; }
        /// <summary>
        /// アクセス時に送信する追加のパラメータ編集する
        /// </summary>
        /// <param name="param">params</param>
        public override void AddPostParam( ref JsonData param )
        {
            param["progress_code"] = ProgressCode;
        }
    }
}
