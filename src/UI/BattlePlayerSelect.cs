/*
 * Lets the player pick another battle participant from up to four seat buttons. SetBattleContext
 * must come before SetupList, which shows one button per occupied seat position. ShowMenu then
 * opens the menu with the selection cleared. ButtonClicked records the picked player's index,
 * closes on Next only once someone is chosen, and on Back closes with the selection reset to -1.
 * Callers read IsMenuComplete and SelectedPlayer to get the outcome.
 */
using UnityEngine;

namespace UI
{
    public class BattlePlayerSelect : EngineInitializeBehaviour
    {
        public PlayerSelectButton[] ButtonList;

        public SelectButtonGroup ButtonGroup;

        public GameObject SingleButtons;

        public GameObject DoubleButtons;

        /// <summary>
        /// Starts true, so clicks are ignored until ShowMenu opens the menu.
        /// </summary>
        private bool menuComplete = true;
        /// <summary>
        /// -1 means no player has been chosen. It is also the result after Back.
        /// </summary>
        private int selectedPlayer = -1;

        private BattleScene battleScene;
        private Machikoro.Battle.BattleContext battleContext;

        public bool IsMenuComplete
        {
            get
            {
                return menuComplete;
            }
        }
        public int SelectedPlayer
        {
            get
            {
                return selectedPlayer;
            }
        }
        protected override void Initialize()
        {
            base.Initialize();

            RegisterButtons(this.gameObject);
        }

        public void SetBattleContext(Machikoro.Battle.BattleContext context, BattleScene scene)
        {
            this.battleContext = context;
            this.battleScene = scene;
        }

        public void SetupList()
        {
            if (battleContext == null)
            {
                return;
            }

            for (int i = 0; i < ButtonList.Length; i++)
            {
                ButtonList[i].gameObject.SetActive(false);
            }

            // Seat positions 0 to 3 map to ButtonList entries by position, so ButtonList needs at
            // least four entries. A negative player index from the scene marks an empty seat, and
            // its button stays hidden.
            for (int i = 0; i < 4; i++)
            {
                var playerIndex = this.battleScene.PosIndexToPlayerIndex(i);
                if (playerIndex < 0)
                {
                    continue;
                }

                ButtonList[i].gameObject.SetActive(true);
                ButtonList[i].SetPlayer(battleContext, this.battleContext.Players[playerIndex]);
            }
        }

        public void DisablePlayerButton(int playerIndex)
        {
            // Hides the button that holds the given player index. Buttons that were never given a
            // player are skipped.
            for (int i = 0; i < 4; i++)
            {
                if (ButtonList[i].PlayerData == null)
                {
                    continue;
                }

                if (ButtonList[i].PlayerData.PlayerIndex == playerIndex)
                {
                    ButtonList[i].gameObject.SetActive(false);
                }
            }
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            // A click the base class reports as handled is not processed further here.
            if (base.ButtonClicked(buttonPressed))
            {
                return true;
            }

            // Once the menu has completed, every click is swallowed with no effect.
            if (menuComplete)
            {
                return true;
            }

            if (buttonPressed.ButtonID == EButtonID.Common_Next)
            {
                // Next with no choice plays a different sound and keeps the menu open.
                if (selectedPlayer != -1)
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1f);
                    HideMenu();
                }
                else
                {
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1f);
                }

                return true;
            }

            if (buttonPressed.ButtonID == EButtonID.Common_Back)
            {
                selectedPlayer = -1;
                HideMenu();
                return true;
            }

            // プレイヤーを選択
            PlayerSelectButton playerSelect = buttonPressed.GetComponent<PlayerSelectButton>();
            // Any other button that carries a PlayerSelectButton becomes the current choice, and a
            // later pick replaces it.
            if (playerSelect != null)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);
                selectedPlayer = playerSelect.PlayerData.PlayerIndex;
            }

            return true;
        }

        public void ShowMenu(bool allowCancel)
        {
            menuComplete = false;
            selectedPlayer = -1;
            gameObject.SetActive(true);

            ButtonGroup.UpdateSelected(null);

            // allowCancel shows DoubleButtons instead of SingleButtons, so exactly one of the two
            // groups is active.
            SingleButtons.SetActive(!allowCancel);
            DoubleButtons.SetActive(allowCancel);
        }

        public void HideMenu()
        {
            // Setting this flag is what callers wait for. Closing through Next keeps the chosen
            // index.
            menuComplete = true;
            gameObject.SetActive(false);
        }
    }
}
