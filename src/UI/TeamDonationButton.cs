/*
 * One donation amount button: SetValue shows the amount and enables the button only when the
 * player can afford it.
 */
namespace UI
{
    public class TeamDonationButton : EngineBehaviour
    {
        public UnityEngine.UI.Text ValueText;
        public ButtonBase Button;

        public int Value { get; private set; }

        /// <summary>
        /// 寄付可能額設定
        /// </summary>
        /// <param name="value"></param>
        /// <param name="teamBuilding">  ここがNullなら寄付 </param>
        public void SetValue(int value, Machikoro.TeamCardViewModel teamBuilding)
        {
            Value = value;
            ValueText.text = "" + Value;

            // Donation compares against the player's gold, and upgrading against the team's
            // available points. For example, 300 gold with a value of 500 disables the button.
            bool enable = Machikoro.MachikoroClient.ViewModel.PlayerInfo.Gold >= Value;
            if ( teamBuilding != null ) {
                enable = Machikoro.MachikoroClient.ViewModel.MyTeam.AvailableTeamPoint >= Value;
            }
            Button.interactable = !enable;
            Button.interactable = enable;
        }

        /// <summary>
        /// ボタン有効無効を切り替える
        /// </summary>
        /// <param name="set"></param>
        public void SetEnabled(bool set)
        {
            Button.interactable = !set;
            Button.interactable = set;
        }
    }
}
