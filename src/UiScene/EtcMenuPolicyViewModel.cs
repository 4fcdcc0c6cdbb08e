using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// WebViewでプライバシーポリシーを表示する
    /// </summary>
    public class EtcMenuPolicyViewModel : UiSceneViewModelWebViewBase
    {
        /// <summary>
        /// WebView読み込みセットアップ
        /// </summary>
        public override void Setup()
        {
            // タイトル表示する言語の取得
            string title = ResourceManager.CommonTextTable.GetText("EtcMenuPolicy");
            // Url表示する言語の取得
            string url = ResourceManager.UrlTextTable.GetText("POLICY_URL");
            // WebView読み込みセットアップ
            Setup(url, title, false);
        }
    }//public class
}//namespace
