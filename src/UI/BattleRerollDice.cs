/*
 * Shows a reroll prompt with cancel and decide buttons, and records the answer for a caller that
 * polls it. Play opens the prompt and sets IsPlaying. A click clears IsPlaying, and the reroll
 * button also sets Rerolls. Play(false) hides the buttons straight away but leaves IsPlaying set.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// リロール確認
    /// </summary>
    public class BattleRerollDice : EngineBehaviour
    {
        public ButtonBase CancelButton;
        public ButtonBase DecideButton;

        private bool canReroll;
        private bool isPlaying;
        private bool rerolls;

        public bool Rerolls
        {
            get
            {
                return rerolls;
            }
        }
        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
        }

        /// <summary>
        /// Play(true) shows the cancel button again, so this must follow each Play.
        /// </summary>
        public void NoCancel()
        {
            CancelButton.gameObject.SetActive(false);
        }

        public void Play(bool canReroll)
        {
            isPlaying = true;
            rerolls = false;
            this.canReroll = canReroll;
            if (!canReroll)
            {
                Close();
            }
            else
            {
                CancelButton.gameObject.SetActive(true);
                DecideButton.gameObject.SetActive(true);
            }
        }

        public void Close()
        {
            CancelButton.gameObject.SetActive(false);
            DecideButton.gameObject.SetActive(false);
        }

        public void OnReroll()
        {
            rerolls = true;
            isPlaying = false;
        }

        public void OnDecide()
        {
            isPlaying = false;
        }

        void Awake()
        {
            RegisterButton(CancelButton);
            RegisterButton(DecideButton);
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            if (base.ButtonClicked(buttonPressed))
            {
                return true;
            }

            // The cancel button ends the prompt without a reroll. Neither branch hides the
            // buttons, so Close has to be called separately.
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Battle_Cancel_Reroll:
                    OnDecide();
                    break;
                case EButtonID.Battle_Dice_Reroll:
                    OnReroll();
                    break;
                default:
                    return false;
            }

            return true;
        }
    }
}
