/*
 * Holds no data, and Setup does nothing before the passport detail scene is created.
 */
namespace UiScene
{
    public class PassportDetailViewModel : UiSceneViewModel
    {
        public PassportDetailViewModel()
        {
        }

        public void Setup()
        {
        }
    }
}
