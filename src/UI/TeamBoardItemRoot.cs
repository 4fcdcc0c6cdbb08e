/*
 * One row of the team board list, showing a title, the message count against the configured
 * maximum, and a last-update text. Awake caches the Text components from the assigned objects, so
 * SetupParam must not run before Awake. SetupParam also shows the delete and name-edit buttons
 * only when the local player is leader or sub-leader. IsButtonInItem lets the list map a pressed
 * button back to its row.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;


namespace UI
{
	public class TeamBoardItemRoot : EngineBehaviour
	{
        [SerializeField]
        private GameObject DeleteButtonObj = null;
        [SerializeField]
        private GameObject BoardNameObj = null;
        [SerializeField]
        private GameObject NameEditbuttonObj = null;
        [SerializeField]
        private GameObject MessageNumTextObj = null;
        [SerializeField]
        private GameObject UpdateTimeTextObj = null;
        [SerializeField]
        private GameObject ViewButtonObj = null;

        /// <summary>
        /// The owning list sets this to the row's array position, and Awake starts it at 0.
        /// </summary>
        public int ItemIndex { get; set; }

        private Text TextTitle;
        private Text TextMessageNum;
        private Text TextLastUpdate;

        private void Awake()
        {
            ItemIndex = 0;
            TextTitle = BoardNameObj.GetComponent<Text>();
            TextMessageNum = MessageNumTextObj.GetComponent<Text>();
            TextLastUpdate = UpdateTimeTextObj.GetComponent<Text>();
        }

        private void Update()
        {
            
        }

        public void SetupParam( string title, int messageNum, string lastUpdate )
        {
            TextTitle.text = title;
            int max = MachikoroClient.GameConfig.TeamBbsMessageMax;
            // The format key takes the message count and the maximum as its two arguments, for
            // example 3 and 20.
            TextMessageNum.text = ResourceManager.CommonTextTable.GetFormatText("TeamBoardListMessageParam", messageNum, max);
            TextLastUpdate.text = lastUpdate;

            // 削除ボタンとかの設定更新
            TeamMemberStatus status = MachikoroClient.ViewModel.MyTeam.MyMemberStatus;
            // The buttons are re-evaluated on every setup, so a change in the player's team role
            // shows on the next refresh.
            bool leaderFlag = status == TeamMemberStatus.Leader || status == TeamMemberStatus.SubLeader;
            DeleteButtonObj.SetActive(leaderFlag);
            NameEditbuttonObj.SetActive(leaderFlag);
        }

        public bool IsButtonInItem( ButtonBase button )
        {
            if( button == null ) { return false; }
            // The search starts at the button itself and walks upward, so the nearest enclosing
            // row must be this one.
            TeamBoardItemRoot parent = button.GetComponentInParent<TeamBoardItemRoot>();
            return parent == this;
        }
    }
}
