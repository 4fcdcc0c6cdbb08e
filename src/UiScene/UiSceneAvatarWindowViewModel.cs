using Machikoro;

namespace UiScene
	{
	/// <summary>
	/// アバター情報を参照するViewModel.
	/// </summary>
	public class UiSceneAvatarWindowViewModel : UiSceneViewModel
		{
		public UiSceneAvatarWindowViewModel()
			{
			}



		/// <summary>
		/// アバター.
		/// </summary>
		public AvatarData avatar
			{
			get;
			private set;
			}


		/// <summary>
		/// 状態を設定します.
		/// </summary>
		/// <param name="avatar">アバター情報.</param>
		public void Setup (AvatarData avatar)
			{
			// Only the reference is stored.
			this.avatar = avatar;
			}
		}
	}
