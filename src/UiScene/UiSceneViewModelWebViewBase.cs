/*
 * A view model for a web-view scene that holds the URL, title and inquiry flag. The three-argument
 * Setup sets all three, while the parameterless virtual Setup does nothing here.
 */
using UnityEngine;
using WebApi;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// お知らせ[InformationWebView]
    /// </summary>
    public class UiSceneViewModelWebViewBase : UiSceneViewModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UiSceneViewModelWebViewBase()
            : base()
        {

        }

        /// <summary>
        /// 開くURL
        /// </summary>
        public string URL
        {
            get; private set;
        }

        /// <summary>
        /// ウェブビューのタイトル
        /// </summary>
        public string Title
        {
            get; private set;
        }

        /// <summary>
        /// 規約違反通報専用か否か
        /// </summary>
        public bool IsInquiry
        {
            get; private set;
        }

        public virtual void Setup()
        {
        }

        /// <summary>
        /// forInquiry defaults to false, so a call without it clears any earlier inquiry flag.
        /// </summary>
        public void Setup(string url, string title, bool forInquiry = false)
        {
            URL = url;
            Title = title;
            IsInquiry = forInquiry;
        }
    }
}
