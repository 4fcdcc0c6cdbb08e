/*
 * Option screen view model with no state; constructor and Setup are empty.
 */
using Machikoro;

namespace UiScene
{
    public class EtcMenuOptionViewModel : UiSceneViewModel
    {
        public EtcMenuOptionViewModel()
        {
        }

        public void Setup()
        {
        }
    }
}
