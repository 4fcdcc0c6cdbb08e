using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// WebViewでクレジットを表示する
    /// </summary>
    public class EtcMenuCreditViewModel : UiSceneViewModelWebViewBase
    {

        /// <summary>
        /// WebView読み込みセットアップ
        /// </summary>
        public override void Setup()
        {
            // タイトル表示する言語の取得
            string title = ResourceManager.CommonTextTable.GetText("EtcMenuCredit");
            // Url表示する言語の取得
            string url = ResourceManager.UrlTextTable.GetText("CREDIT_URL");
            // WebView読み込みセットアップ
            Setup(url, title, false);
        }
    }//public class
}//namespace
