/*
 * Holds how many login-bonus cards to show, copied from the client view model by Setup.
 */
using Machikoro;
using Machikoro.Model;

namespace UiScene
{
    public class LogInBonusDetailViewModel : UiSceneViewModel
    {
        public int LoginBonusCardCount { get; private set; }

        public void Setup()
        {
            LoginBonusCardCount = MachikoroClient.ViewModel.LoginBonusCount;
        }
    }
}
