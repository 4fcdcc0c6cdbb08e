using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// WebViewで著作権を表示する
    /// </summary>
    public class EtcMenuCopyrightViewModel : UiSceneViewModelWebViewBase
    {
        /// <summary>
        /// WebView読み込みセットアップ
        /// </summary>
        public override void Setup()
        {
            // タイトル表示する言語の取得
            string title = ResourceManager.CommonTextTable.GetText("EtcMenuCopyright");
            // Url表示する言語の取得
            string url = ResourceManager.UrlTextTable.GetText("COPYRIGHT_URL");
            // WebView読み込みセットアップ
            Setup(url, title, false);
        }
    }//public class
}//namespace
