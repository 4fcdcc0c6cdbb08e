/*
 * Holds the multi battle resume screen's one choice, which Setup resets to false before each
 * opening.
 */
namespace UiScene
{
    /// <summary>マルチバトル再開画面のビューモデル</summary>
    public class MultiBattleResumeViewModel : UiSceneViewModel
    {
        /// <summary>再開するか(trueならバトルへ、falseならホームへ)</summary>
        public bool Resumes { get; set; }

        /// <summary>画面を開く前の初期化: 再開はまだ決まっていない</summary>
        public void Setup()
        {
            this.Resumes = false;
        }
    }
}
