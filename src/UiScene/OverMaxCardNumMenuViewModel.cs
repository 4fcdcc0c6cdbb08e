using UI;

namespace UiScene
{
    /// <summary>ビューモデルクラス</summary>
    public class OverMaxCardNumMenuViewModel : UiSceneViewModel
    {
        /// <summary>コンストラクタ</summary>
		public OverMaxCardNumMenuViewModel()
        {
        }

        /// <summary>情報の設定</summary>
        public void Setup()
        {
        }
    }
}
