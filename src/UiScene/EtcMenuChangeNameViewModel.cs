/*
 * Supplies the rename screen's prefill name and length limits, each read from MachikoroClient on
 * every access rather than stored; Setup does nothing.
 */
using Machikoro;

namespace UiScene
{
    public class EtcMenuChangeNameViewModel : UiSceneViewModel
    {
        public string DefaultPlayerName { get { return MachikoroClient.ViewModel.PlayerInfo.Name; } }

        public int NameMaxLength {
            get {
                return MachikoroClient.GameConfig.MaxNameLength;
            }
        }
        public int NameMinLength {
            get {
                return MachikoroClient.GameConfig.MinNameLength;
            }
        }

        public EtcMenuChangeNameViewModel()
        {
        }

        public void Setup()
        {
        }
    }
}
