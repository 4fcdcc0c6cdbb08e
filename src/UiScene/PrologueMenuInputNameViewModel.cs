/*
 * Exposes a default player name and the minimum and maximum name lengths, each read from the
 * client's player info or game config on every access, while Setup does nothing.
 */
namespace UiScene
{
    public class PrologueMenuInputNameViewModel : UiSceneViewModel
    {
        public string DefaultPlayerName { 
            get 
            {
                return Machikoro.MachikoroClient.ViewModel.PlayerInfo.Name;
            }
        }
        public int NameMaxLength
        {
            get
            {
                return Machikoro.MachikoroClient.GameConfig.MaxNameLength;
            }
        }

        public int NameMinLength
        {
            get
            {
                return Machikoro.MachikoroClient.GameConfig.MinNameLength;
            }
        }

        public void Setup()
        {
        }
    }
}
