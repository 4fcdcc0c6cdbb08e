/*
 * Fills the team profile window with name, comment, level, member count, ranking, recruiting
 * state, emblem, team buildings and member list. It also shows the request, withdraw and invite
 * controls for the current player. Awake builds the emblem and the building icon slots once.
 * UpdateList then fills everything from a TeamProfileWindowViewModel and the client's player view
 * model. It first reduces the player's relation to the team to a WindowState, and that state
 * together with the team's member status decides which buttons show and which can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class TeamProfileWindowRoot : EngineBehaviour
    {
        [SerializeField]
        TeamMemberList memberList;
        [SerializeField]
        private Text TeamName;
        [SerializeField]
        private Text TeamComment;
        [SerializeField]
        private Text TeamLevel;
        [SerializeField]
        private Text TeamMemberNum;
        [SerializeField]
        private Text TeamRankPoint;
        [SerializeField]
        private Text TeamRank;
        [SerializeField]
        private Text TeamRecruit;
        [SerializeField]
        private Text TeamStyle;

        [SerializeField]
        private GameObject EmblemRoot;
        [SerializeField]
        private GameObject EmblemPrefab;
        [SerializeField]
        private TeamProfileJoinIcons TeamRecruitIcon;
        [SerializeField]
        private PlayerStatusRank TeamStatusRank;

        [SerializeField]
        ButtonBase RequestButton;
        [SerializeField]
        ButtonBase WithdrawButton;
        [SerializeField]
        GameObject InviteObject;
        [SerializeField]
        ButtonBase PermitButton;
        [SerializeField]
        ButtonBase RejectButton;
        [SerializeField]
        ButtonBase LeaveButton;

		[SerializeField]
		Animator animator = null;

        /// <summary>
        /// The state hashes are computed once and shared by every instance, so Play does not hash
        /// the state names on each call.
        /// </summary>
        static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		[SerializeField]
        private GameObject BuildingIconPrefab = null;

        /// <summary>
        /// One building icon is instantiated under each of these slot objects, so their count sets
        /// how many buildings the window can show.
        /// </summary>
        [SerializeField]
		private GameObject[] BuildingIconList = null;
        
		private BuildingListButtonRoot[] TeamBuildings;
        private TeamEmblem emblem = null;
        

        private void Awake()
        {
            // The emblem is created only when both its root and its prefab are assigned; otherwise
            // emblem stays null and UpdateList skips it.
            if (EmblemRoot != null && EmblemPrefab != null)
            {
                var emblemObj = InstantiatePrefab(EmblemPrefab, EmblemRoot);
                emblemObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                emblem = emblemObj.GetComponent<TeamEmblem>();
            }
            CreateIcons();
        }

        private void CreateIcons()
        {
            // Runs once, with the array acting as the built flag. UpdateList calls this too, so it
            // still works if Awake has not run yet, as happens when the window has never been
            // active.
            if (TeamBuildings != null)
            {
                return;
            }
            TeamBuildings = new BuildingListButtonRoot[BuildingIconList.Length];
            for (int i = 0; i < BuildingIconList.Length; ++i)
            {
                var item = InstantiatePrefab(BuildingIconPrefab, BuildingIconList[i]);
                TeamBuildings[i] = item.GetComponentInChildren<BuildingListButtonRoot>(true);
                TeamBuildings[i].SetButtonActive(false);
            }
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }
        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

		public void StartAnimation()
		{
			if ( animator != null )
			{
				animator.Play(AnimationNameHash_In);
			}
		}
		
		public void CloseAnimation()
		{
			if ( animator != null )
			{
				animator.Play(AnimationNameHash_Out);
			}
		}
		
		public bool IsPlayingAnimation()
		{
			if ( animator != null )
			{
				// Reads layer 0 only, and a normalizedTime below 1 means the current state has not
				// finished its first pass. Without an animator this returns false, so callers do
				// not wait.
				return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
			}

			return false;
		}

        enum WindowState
        {
            Joined,
            JoinedOtherTeam,
            Requestable,
            NotRecruiting,
            FullMember,
            Invited,
            Requesting,
            LackOfLevel,
        }

        public void UpdateList(UiScene.TeamProfileWindowViewModel viewModel)
        {
            CreateIcons();
            var textTable = ResourceManager.CommonTextTable;
            var model = viewModel.Team;

            TeamName.text = model.Name;
            TeamComment.text = model.Comment;
            TeamLevel.text = string.Format("{0}", model.Level);
            TeamMemberNum.text = textTable.GetFormatText("TeamMemberConfirm", model.Members.Count, model.MemberMax);
            int point = (model.Ranking.Point < 2000000000) ? model.Ranking.Point : 2000000000;
            TeamRankPoint.text = string.Format("{0}", point);
            TeamStyle.text = model.TeamStyle.GetText();
            string outOfRank = ResourceManager.RewardTextTable.GetText("OutOfRank");
            // A rank of zero or less shows the OutOfRank text instead of a number.
            string rank = (model.Ranking.Rank > 0) ? model.Ranking.Rank.ToString() : outOfRank;
            TeamRank.text = textTable.GetFormatText("TeamRankConfirm", rank);
            if (model.IsRecruiting)
            {
                TeamRecruit.text = textTable.GetText("TeamProfileRecruitOn");
            }
            else
            {
                TeamRecruit.text = textTable.GetText("TeamProfileRecruitOff");
            }

            if (emblem != null)
            {
                emblem.UpdateData(viewModel.EmblemIconId, viewModel.EmblemBgId, viewModel.EmblemFrameId);
            }

            var player = MachikoroClient.ViewModel;
            //チームの状態
            WindowState state = WindowState.Requestable;
            // The first match wins. Being in any team outranks everything; then comes a level
            // below UnlockTeamLevel, then the team's status toward the player, then whether the
            // team recruits or is full. Example: a player below the unlock level whose status with
            // this team is Accepted gets LackOfLevel, not Invited.
            if (player.IsJoinedTeam)
            {
                if (model.MyMemberStatus.IsJoinedStatus())
                {
                    state = WindowState.Joined;
                }
                else
                {
                    state = WindowState.JoinedOtherTeam;
                }
            }
            else if (player.PlayerInfo.Level < MachikoroClient.GameConfig.UnlockTeamLevel)
            {
                state = WindowState.LackOfLevel;
            }
            else if (model.MyMemberStatus == TeamMemberStatus.Accepted)
            {
                state = WindowState.Invited;
            }
            else if (model.MyMemberStatus == TeamMemberStatus.Requesting)
            {
                state = WindowState.Requesting;
            }
            else if (!model.IsRecruiting)
            {
                state = WindowState.NotRecruiting;
            }
            else if (model.Members.Count >= model.MemberMax)
            {
                state = WindowState.FullMember;
            }
            else
            {
                state = WindowState.Requestable;
            }

            //チーム一覧アイコン更新
            TeamRecruitIcon.SetIcon(model);

            //  申請ボタン
            RequestButton.gameObject.SetActive(false);
            // These controls start hidden, and the switch below then shows at most one set of
            // them.
            WithdrawButton.gameObject.SetActive(false);
            InviteObject.gameObject.SetActive(false);
            LeaveButton.gameObject.SetActive(false);

            // None shows the request button unless the player is in another team, and it is
            // pressable only when Requestable, so a full team shows it disabled. Requesting shows
            // Withdraw. Accepted shows the invite group, with Permit pressable only in the Invited
            // state, so a player below the unlock level sees it but cannot accept. Any other
            // status leaves everything hidden, and LeaveButton is never shown here.
            switch (model.MyMemberStatus)
            {
                case TeamMemberStatus.None:
                    if (state != WindowState.JoinedOtherTeam)
                    {
                        RequestButton.gameObject.SetActive(true);
                        RequestButton.interactable = state == WindowState.Requestable;
                    }
                    break;

                case TeamMemberStatus.Requesting:
                    WithdrawButton.gameObject.SetActive(true);
                    break;

                case TeamMemberStatus.Accepted:
                    InviteObject.SetActive(true);
                    PermitButton.interactable = (state == WindowState.Invited);
                    break;
            }

            // チーム建物情報のセット
            var buildings = model.TeamCardList;
            int srcidx = 0;
            // Cards with level 0 or less are skipped without using a slot: srcidx advances and --i
            // retries the same slot. Example with levels [0, 2, 3] and three slots: slot 0 gets
            // the level-2 card, slot 1 the level-3 card, and slot 2 is hidden. A null list hides
            // every slot.
            for (int i = 0; i < TeamBuildings.Length; ++i)
            {
                if (buildings == null || srcidx >= buildings.Count)
                {
                    TeamBuildings[i].SetButtonActive(false);
                }
                else if (buildings[srcidx].Level <= 0)
                {
                    srcidx++;
                    --i;
                    continue;
                }
                else
                {
                    TeamBuildings[i].SetButtonActive(true);
                    TeamBuildings[i].SetTeamCard(buildings[srcidx]);
                    srcidx++;
                }
            }

            TeamStatusRank.SetRank(viewModel.Team.Ranking.League, viewModel.Team.Ranking.Rank);

            // Members are listed on the Member tab and sorted by TeamMember_Point.
            memberList.Reset(viewModel.MemberList, TeamMemberListRoot.ETeamTabType.Member, ESortSet.TeamMember_Point);
        }
    }
}
