using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// WebViewでお問い合わせを表示する
    /// </summary>
    public class EtcMenuInquiryViewModel : UiSceneViewModelWebViewBase
    {

        /// <summary>
        /// WebView読み込みセットアップ
        /// </summary>
        public override void Setup()
        {
            // タイトル表示する言語の取得
            string title = ResourceManager.CommonTextTable.GetText("EtcMenuInquiey");
            // Url表示する言語の取得
            string url = ResourceManager.UrlTextTable.GetText("INQUIRY_URL");
            // WebView読み込みセットアップ
            Setup(url, title, true);
        }
    }//public class
}//namespace
