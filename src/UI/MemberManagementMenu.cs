/*
 * Sets up a member action menu from the viewer's and the target's team status. ButtonList[0] is a
 * shared top button whose ButtonID, label and interactable state change with each case. Every
 * later button is shown only to the leader. A leader gets a sub-leader toggle, and anyone else
 * gets a kick entry that is disabled when the target is the leader.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;


namespace UI
{
    public class MemberManagementMenu : EngineBehaviour
    {
        public ButtonBase[] ButtonList;

        public UnityEngine.UI.Text TopButtonName;

        private TeamMemberStatus MyStatus { get; set; }
        private TeamMemberStatus TargetStatus { get; set; }

        public void ShowMenu(TeamMemberStatus myStatus, TeamMemberStatus targetStatus)
        {
            this.gameObject.SetActive(true);

            MyStatus = myStatus;
            TargetStatus = targetStatus;

            bool IsLeader;
            if (MyStatus == TeamMemberStatus.Leader)
            {
                IsLeader = true;
            }
            else
            {
                IsLeader = false;
            }

            // The loop starts at 1 because the top button at index 0 is configured separately
            // below.
            for (int i = 1; i < ButtonList.Length; i++)
            {
                ButtonList[i].gameObject.SetActive(IsLeader);

            }

            // Re-enabled on every call so that a disable from an earlier call on the leader does
            // not carry over.
            if (ButtonList[0] != null)
            {
                ButtonList[0].interactable = true;
            }

            if (IsLeader)
            {
                // Example: a leader targeting a sub-leader gets Member_ChangeMember with the
                // "TeamCancelSubLeader" label; any other target gets Member_ChangeSubLeader with
                // "TeamDecideSubLeader".
                if (TargetStatus == TeamMemberStatus.SubLeader)
                {
                    if (ButtonList[0] != null)
                    {
                        ButtonList[0].ButtonID = EButtonID.Member_ChangeMember;
                    }

                    if (TopButtonName != null)
                    {
                        TopButtonName.text = ResourceManager.CommonTextTable.GetText("TeamCancelSubLeader");
                    }
                }
                else
                {
                    if (ButtonList[0] != null)
                    {
                        ButtonList[0].ButtonID = EButtonID.Member_ChangeSubLeader;
                    }

                    if (TopButtonName != null)
                    {
                        TopButtonName.text = ResourceManager.CommonTextTable.GetText("TeamDecideSubLeader");

                    }
                }
            }
            else
            {
                // Every status other than Leader reaches this branch, sub-leaders included.
                if (ButtonList[0] != null)
                {
                    ButtonList[0].gameObject.SetActive(true);
                    ButtonList[0].ButtonID = EButtonID.Member_Kick;

                }

                if (TopButtonName != null)
                {
                    TopButtonName.text = ResourceManager.CommonTextTable.GetText("TeamExcusion");
                }
                // The kick button stays visible but is not clickable when the target is the
                // leader.
                if (TargetStatus == TeamMemberStatus.Leader)
                {
                    if (ButtonList[0] != null)
                    {
                        ButtonList[0].interactable = false;
                    }
                }
            }
        }

        public void HideMenu()
        {
            this.gameObject.SetActive(false);
        }
    }
}
