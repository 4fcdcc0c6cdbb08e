/*
 * Plays the player's login-bonus cards in turn, opening one LoginBonusMenu scene per card. FadeIn
 * opens the first card, and each Tick opens the next once the menu view model reports
 * IsMenuComplete. OnBack leaves when every card has been shown or a card's data is missing.
 * ShowCardIndex holds the index of the next card to open.
 */
using Machikoro;

namespace UiScene
{
    public class LogInBonusDetailView : UiSceneView
    {
        LogInBonusDetailViewModel viewModel;

        int HaveCardNum;

        int ShowCardIndex;

        bool isOpenWait = false;

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<LogInBonusDetailViewModel>();

            HaveCardNum = viewModel.LoginBonusCardCount;

            ShowCardIndex = 0;
            isOpenWait = false;

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                // 一枚目から順に開駒する.
                OpenLoginBnusCard(ShowCardIndex);
                ShowCardIndex++;

                return false;
            }
            
            return true;
        }



        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {

            // このVeiwModelはデータを持たない為GetById.
            var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<LogInBonusMenuViewModel>((int)UiSceneId.LoginBonusMenu);

            // カードが進んで行く度にメニューが表示される.
            if (viewModel.IsMenuComplete)
            {
                // With two cards, FadeIn opens card 0 and the next completed menu opens card 1.
                // The completion after that finds index 2 not below 2 and calls OnBack.
                if (ShowCardIndex < HaveCardNum)
                {
                    // リストの最後ではない.
                    // 次のカードを表示.
                    OpenLoginBnusCard(ShowCardIndex);
                    ShowCardIndex++;
                }
                else
                {
                    OnBack();
                }
            }
            else
            {
                // メニュー演出中.
            }
        }

        /// <summary>
        /// Setup on the menu view model resets IsMenuComplete to false, so Tick waits for the newly
        /// opened card before moving on.
        /// </summary>
        public void OpenLoginBnusCard(int showindex)
        {
            var loginBonusViewModel = MachikoroClient.ViewModel.GetLoginBonusViewModel(showindex);

            if (loginBonusViewModel == null)
            {
                OnBack();
                return;
            }

            var viewModel = UiSceneView.GetViewModel<LogInBonusMenuViewModel>((int)UiSceneId.LoginBonusMenu);
            var isFlare = false;
            // 先に並び順.
            viewModel.Setup(loginBonusViewModel.Id, false, isFlare);

            EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.LoginBonusMenu, SceneId);

            AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
        }
    }
}
