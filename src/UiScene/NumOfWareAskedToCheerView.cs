using Machikoro;
using UI;
using WebApi;
using UnityEngine;
using UnityEngine.UI;

namespace UiScene
{
    /// <summary>ビュー</summary>
	public class NumOfWareAskedToCheerView : StatusNotificationAfterLoginView
	{
        /// <summary>コンストラクタ</summary>
		public NumOfWareAskedToCheerView ()
		{
		}
    }
}
