/*
 * Shows a detail window for one picture book card, with a button that plays a random voice line of
 * the card's character. The caller fills the view model with Setup before creating the scene, as
 * PictureBookMenuMainView does. FadeIn opens the window with that card and waits until it reports
 * viewing; only then, in Normal, are clicks handled. FadeOut hides the window and waits until it
 * is closed.
 */
namespace UiScene
{
    using Machikoro;
    using UI;
    using UnityEngine;

    public class PictureBookDetaileWindowViewModel : UiSceneViewModel
    {
        /// <summary>
        /// This is set only through Setup, and FadeIn and PushedVoiceButton both read it, so Setup
        /// must run before the scene is created.
        /// </summary>
        public CardViewModel CardData { get; private set; }

        public void Setup(CardViewModel data)
        {
            CardData = data;
        }
    }

    public class PictureBookDetaileWindowView : HeaderMenuViewBase
    {
        PictureBookDetaileWindowViewModel viewModel;
        private EtcMenuUi ETCMenu;

        enum State
        {
            Start,
            Normal,
        }

        State currentState;
        /// <summary>
        /// This holds the channel returned by the last PlayVoice call, so the next press can stop
        /// that voice first.
        /// </summary>
        int voiceChannel;

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<PictureBookDetaileWindowViewModel>();
            this.ETCMenu = EngineSingleton<UIManager>.Instance.GetETCMenuUi();
            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            // If the menu root is missing, the scene goes back and reports fade-in as finished, so
            // it does not wait on a window that cannot open.
            if (this.ETCMenu == null || this.ETCMenu.PictureBookDetaileWindowRoot == null)
            {
                this.OnBack();
                return true;
            }

            if (isFirstFrame)
            {
                currentState = State.Start;
                this.ETCMenu.PictureBookDetaileWindowRoot.ShowMenu(viewModel.CardData);
                return false;
            }
            // Calls after the first frame return false until the window reports it is viewing.
            if (!(this.ETCMenu.PictureBookDetaileWindowRoot).IsViewing())
            {
                return false;
            }
            currentState = State.Normal;
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        protected override void Tick(bool isFirstFrame)
        {
            if (!IsTopScene)
            {
                return;
            }
            switch (currentState)
            {
                case State.Start:
                    break;
                case State.Normal:
                    break;
            }
            // The switch does no work in either state; only base.Tick runs, and only while this
            // scene is on top.
            base.Tick(isFirstFrame);
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                this.ETCMenu.PictureBookDetaileWindowRoot.HideMenu(false);
                return false;
            }
            else
            {
                // After HideMenu on the first frame, each later call waits until the window
                // reports it is closed.
                if (!this.ETCMenu.PictureBookDetaileWindowRoot.IsClosed())
                {
                    return false;
                }
            }
            return true;
        }

        public override void Uninit()
        {
            if (this.ETCMenu != null && this.ETCMenu.PictureBookDetaileWindowRoot != null)
            {
                this.ETCMenu.PictureBookDetaileWindowRoot.HideMenu(true);
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // Clicks are consumed with nothing done while the window is still opening (Start).
            // Once it is open, the base class gets the first chance at each click.
            if (currentState != State.Normal)
            {
                return true;
            }

            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Book_Avatar_Voice:
                    PushedVoiceButton();
                    return true;
                default:
                    break;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        void PushedVoiceButton()
        {
            // Nothing plays when the card has no character data or an empty voice list.
            if (viewModel.CardData.CharaData == null || viewModel.CardData.CharaData.VoiceList == null || viewModel.CardData.CharaData.VoiceList.Length <= 0)
            {
                return;
            }
            // Random.Range with int arguments excludes its maximum, so 3 voices give an index of
            // 0, 1 or 2. The previous voice is stopped first so repeated presses do not overlap.
            int rand = UnityEngine.Random.Range(0, viewModel.CardData.CharaData.VoiceList.Length);
            AudioManager.StopVoice(voiceChannel);
            voiceChannel = AudioManager.PlayVoice(viewModel.CardData.CharaData.VoiceList[rand], 1f, false);
        }
    }
}
