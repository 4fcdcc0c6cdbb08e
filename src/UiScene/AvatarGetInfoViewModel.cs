namespace UiScene
	{
	/// <summary>
	/// アバター入手の情報表示用UiSceneViewModel.
	/// </summary>
	public class AvatarGetInfoViewModel : UiSceneViewModel
		{
		public AvatarGetInfoViewModel()
			{
			}



		/// <summary>
		/// アバター画像ID.
		/// </summary>
		public int AvatarId
			{
			// These properties have private setters, and Setup leaves them at their defaults: 0
			// and null.
			get;
			private set;
			}

		/// <summary>
		/// アバター名.
		/// </summary>
		public string AvatarName
			{
			get;
			private set;
			}

		/// <summary>
		/// 称号.
		/// </summary>
		public string Title
			{
			get;
			private set;
			}



		/// <summary>
		/// セットアップします.
		/// </summary>
		/// <param name="avatarId">アバター画像ID.</param>
		/// <param name="isGetModeTouch">アバター入手方法をタップで行うかを設定します.</param>
		public void Setup (int avatarId, bool isGetModeTouch)
			{
			}
		}
	}
