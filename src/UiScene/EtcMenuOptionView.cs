/*
 * Drives the option screen through the scene lifecycle. Init fetches the menu UI and fills the
 * option accesser. FadeIn opens the list and title and waits for the open animation before showing
 * the header. FadeOut writes the volume bars and saves the options before closing. Both fades
 * return false while they still need frames and true when done. Switch buttons write into the game
 * options at once through ApplySwitch, but volume bars are read only on the way out, so a bar
 * change reaches the options and the AudioManager only when the screen closes.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// Option screen: lists the options, applies each switch as it is pressed and the volume bars
    /// when the screen closes, then saves the options.
    /// </summary>
    public class EtcMenuOptionView : HomeMenuWithBgViewBase
    {
        EtcMenuOptionViewModel viewModel;

        /// <summary>
        /// Fetched in Init. Every later step goes through it.
        /// </summary>
        EtcMenuUi ETCMenu;

        public EtcMenuOptionView()
        {
        }

        protected override bool Init(bool isFirstFrame)
        {
            viewModel = GetViewModel<EtcMenuOptionViewModel>();

            ETCMenu = EngineSingleton<UIManager>.Instance.GetETCMenuUi();

            // The list rows are built from the accesser, so it is filled from the current options
            // before the menu shows.
            OptionDataAccesser.Instance.Setup();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();

            // The first frame starts the open animations and returns false, so the scene waits.
            if (isFirstFrame)
            {
                ETCMenu.OptionMenuRoot.ShowMenu();
                ETCMenu.OptionMenuRoot.UpdateList();
                ETCMenu.OptionMenuRoot.StartOpenAnimation();

                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("EtcMenuOption"));
                    commonUi.TitleMenuRoot.ShowMenu(false, false);
                }

                return false;
            }

            // The header is shown only after the list has finished opening.
            if (ETCMenu.OptionMenuRoot.IsPlayingAnim())
            {
                return false;
            }

            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalUi != null)
            {
                globalUi.HeaderMenuRoot.ShowMenu(false);
                globalUi.PlayerStatus.SetVisiblePlayerIcon(false);
            }

            return true;
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

            if (isFirstFrame)
            {
                // Volumes are applied before saving, so the saved options hold the bars' last
                // values.
                ApplyVolumes();
                EngineSingleton<MachikoroClient>.Instance.SaveGameOption();

                ETCMenu.OptionMenuRoot.StartClostAnimation();

                if (globalUi != null)
                {
                    globalUi.HeaderMenuRoot.HideMenu();
                }
                if (commonUi != null)
                {
                    commonUi.TitleMenuRoot.HideMenu();
                }

                return false;
            }

            // If the common UI is missing, the list is hidden on the second frame without waiting
            // for its animation.
            if (commonUi != null && (!commonUi.TitleMenuRoot.IsClosed() || ETCMenu.OptionMenuRoot.IsPlayingAnim()))
            {
                return false;
            }

            ETCMenu.OptionMenuRoot.HideMenu();

            return true;
        }

        public override void Uninit()
        {
            // Hides the list, header and title directly, with no waiting step.
            if (ETCMenu.OptionMenuRoot != null) { ETCMenu.OptionMenuRoot.HideMenu(); }

            GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
            if (globalUi != null)
            {
                globalUi.HeaderMenuRoot.HideMenu();
            }

            CommonMenuUi commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
            if (commonUi != null)
            {
                commonUi.TitleMenuRoot.HideMenu(true);
            }
        }

        public override bool OnButtonClicked(ButtonBase buttonPressed)
        {
            // The base handler gets the first chance. Only buttons it leaves are handled here.
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
            case EButtonID.Option_On:
            case EButtonID.Option_Off:
            case EButtonID.Option_Switch:
                {
                    // The pressed part sits inside an OptionListButton row, which supplies the
                    // list item and the switch id.
                    OptionListButton button = buttonPressed.GetComponentInParent<OptionListButton>();
                    if (button == null)
                    {
                        return false;
                    }
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    // Only Option_On counts as on; Option_Off and Option_Switch both pass false.
                    // Quality ignores the flag and uses the switch id instead.
                    ApplySwitch(button.GetListId(), buttonPressed.ButtonID == EButtonID.Option_On, button.ButtonId);
                    // Marks the pressed row as selected in the list.
                    ETCMenu.OptionMenuRoot.SetSelectButton(button);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes a pressed switch into the game options.
        /// </summary>
        static void ApplySwitch(EOptionItem item, bool isOn, int switchId)
        {
            // Items not handled here, such as the volume rows, are ignored.
            switch (item)
            {
            case EOptionItem.ChatDenial:
                MachikoroClient.GameOption.DeniesChat = isOn;
                break;
            case EOptionItem.PushNotification:
                MachikoroClient.GameOption.IsNotificationEnabled = isOn;
                break;
            case EOptionItem.Quality:
                MachikoroClient.GameOption.SetQualityId(switchId);
                break;
            }
        }

        /// <summary>
        /// Reads the volume bars into the game options and the audio mixer.
        /// </summary>
        void ApplyVolumes()
        {
            OptionListButtonRoot[] rows = ETCMenu.OptionMenuRoot.GetOptionButtonList();
            if (rows == null)
            {
                return;
            }
            for (int i = 0; i < rows.Length; ++i)
            {
                // Rows that are not bars are skipped, and so are bars with no first bar script.
                if (rows[i] == null || rows[i].OptionType != OptionData.OptionStateType.Bar)
                {
                    continue;
                }
                OptionListBar bar = rows[i].GetBarScript(0);
                if (bar == null)
                {
                    continue;
                }
                // The same rate goes to the saved option and to the AudioManager, so the two
                // agree. Bar rows for other items are ignored.
                float rate = bar.GetBar();
                switch (rows[i].GetDataIndex())
                {
                case EOptionItem.BGM:
                    MachikoroClient.GameOption.MusicVolume = rate;
                    AudioManager.MusicVolume = rate;
                    break;
                case EOptionItem.SE:
                    MachikoroClient.GameOption.SoundVolume = rate;
                    AudioManager.SoundVolume = rate;
                    break;
                case EOptionItem.Voice:
                    MachikoroClient.GameOption.VoiceVolume = rate;
                    AudioManager.VoiceVolume = rate;
                    break;
                }
            }
        }
    }
}
