namespace UiScene
{
    /// <summary>ビュー</summary>
	public class NumOfSelectedAsHelpMenuView : StatusNotificationAfterLoginView
	{
        /// <summary>コンストラクタ</summary>
		public NumOfSelectedAsHelpMenuView ()
		{
		}
    }
}
