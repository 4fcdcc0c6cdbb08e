namespace UiScene
{
	public class ProfileButtonData
	{//!>サブボタン用のデータ

		//全体の何番目か
		public int index;

		//ボタンの種類
		public ProfileButtonType buttonType;

		// ボタンの文字列
		public string title;

	}
}
