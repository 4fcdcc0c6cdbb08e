/*
 * Displays one ranking row for a player or a team. ButtonParam is built from a player or team list
 * item view model. It gathers rank, score, played state, team status and title into one object;
 * for teams it also holds the emblem ids and a join-icon kind based on the viewer's own team and
 * level. SetRankingInfo copies the identity fields onto the component and fills each child view,
 * finding text fields by object name in a list cached in Awake. Update refreshes the mail count
 * text while the mail icon is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;


namespace UI
{
	/// <summary>
	///  ランキング情報リストの項目表示
	/// </summary>
	public class RankingInfoListButton : EngineBehaviour
	{
		#region パラメータ

		public class ButtonParam
		{
			public UInt64	PlayerId			{ get; private set;}
			public UInt64	TeamId				{ get; private set;}
			public string	Name				{ get; private set;}
			public string	TeamName			{ get; private set;}
			public int		AvatarId			{ get; private set;}
			public int		TeamEmblemIconId	{ get; private set;}	//!< エンブレムのアイコン番号
			public int		TeamEmblemBGId		{ get; private set;}	//!< エンブレムの背景番号
			public int		TeamEmblemFrameId	{ get; private set;}	//!< エンブレムの飾り枠番号
			public int		RankingRank			{ get; private set;}
			public double	RankingPoint		{ get; private set;}
			public RankingState	RankingState	{ get; private set;}
			public TeamMemberStatus MemberStatus{ get; private set;}
			public TeamProfileJoinIcons.Kind TeamIconKind{ get; private set;}
			public int		PlayerTitleId		{ get; private set;}	// 称号ID
			public bool		HasPlayed			{ get; private set;}	// ゲームプレイ履歴の有無
			public bool		IsPlayer			{ get; private set;}	// プレイヤーか
			public bool 	IsTeam				{ get; private set;}	// チームか

			/// <summary>
			/// The zero-based position of the entry in the ranking list, not the displayed rank.
			/// </summary>
			public int ListItemIndex;		/// 選択しているリストの要素位置

			public bool		IsMyData;
			/// <summary>
			/// Callers set this to the negation of the list type's UsesRankingClass.
			/// </summary>
			public bool		IsRankIn;

			// プレイヤーランキング用
			public ButtonParam(PlayerListItemViewModel model,  int listItemIndex, bool isMyData, bool isRankIn)
			{
				IsTeam				= false;
				IsPlayer			= true;

				this.ListItemIndex	= listItemIndex;
				IsMyData			= isMyData;
				IsRankIn			= isRankIn;

				// Player rows keep team id 0 and icon kind None, and the team name comes from the
				// player's own team.
				PlayerId			= model.Id;
				TeamId				= 0;
				Name				= model.Name;
				TeamName 			= model.TeamName;
				AvatarId			= model.AvatarId;
				RankingRank			= model.Ranking.Rank;
				RankingPoint		= model.Ranking.Point;
				RankingState		= model.Ranking.State;
				HasPlayed			= RankingStateExtension.HasPlayed(RankingState);
				MemberStatus		= model.TeamMemberStatus;
				TeamIconKind		= TeamProfileJoinIcons.Kind.None;
				PlayerTitleId		= model.PlayerTitleId;
			}

			// チームランキング用
			public ButtonParam(TeamListItemViewModel model,  int listItemIndex, bool isMyData, bool isRankIn)
			{
				IsTeam				= true;
				IsPlayer			= false;

				this.ListItemIndex	= listItemIndex;
				IsMyData			= isMyData;
				IsRankIn			= isRankIn;

				PlayerId			= 0;
				TeamId				= model.TeamId;
				Name				= model.Name;
				// Team rows use the team name for both Name and TeamName and set AvatarId to 0.
				TeamName			= model.Name;
				AvatarId			= 0;
				// Without an emblem, the three emblem ids keep their default of 0.
				if(model.Emblem!=null)
				{
					TeamEmblemFrameId = model.Emblem.FrameId;
					TeamEmblemBGId 	= model.Emblem.BgId;
					TeamEmblemIconId = model.Emblem.IconId;
				}
				RankingRank			= model.Ranking.Rank;
				RankingPoint		= model.Ranking.Point;
				RankingState		= model.Ranking.State;
				HasPlayed			= RankingStateExtension.HasPlayed(RankingState);
				// MemberStatus None makes SetRankingInfo hide the team name and post texts for
				// team rows.
				MemberStatus		= TeamMemberStatus.None;
				PlayerTitleId		= -1;

                // チーム参加アイコン情報取得
		        MachikoroViewModel vm = MachikoroClient.ViewModel;

                // The join icon is None when the viewer already has a team or is below the team
                // unlock level. Otherwise the checks run in order: full team, then not recruiting,
                // then Invited for Accepted status, and CanJoin in all other cases. For example, a
                // viewer with no team and enough level looking at a recruiting team with free
                // slots gets CanJoin.
                if (vm.IsJoinedTeam)
                {
                    TeamIconKind = TeamProfileJoinIcons.Kind.None;  // アイコンを表示しない
                }
                else if (vm.PlayerInfo.Level < MachikoroClient.GameConfig.UnlockTeamLevel)
                {
                    TeamIconKind = TeamProfileJoinIcons.Kind.None;  // アイコンを表示しない
                }
				else if(model.IsFullMember)
				{
					TeamIconKind = TeamProfileJoinIcons.Kind.MemberMax;
				}
				else if(model.IsRecruiting == false)
				{
					TeamIconKind = TeamProfileJoinIcons.Kind.NoJoin;
				}
				else
				{
					switch(model.MyMemberStatus)
					{
						case TeamMemberStatus.Accepted:
							TeamIconKind = TeamProfileJoinIcons.Kind.Invited;
							break;
						default:
							TeamIconKind = TeamProfileJoinIcons.Kind.CanJoin;
							break;
					}
				}
			}
		}

		[SerializeField] private Image ImangeObj;
		[SerializeField] private TeamProfileJoinIcons JoinIcon;

		[SerializeField] private GameObject MailIcon;
		[SerializeField] private GameObject HeartIcon;
		[SerializeField] private Text MailButtonText;
		[SerializeField] private GameObject AcceptBtn;

		[SerializeField] private GameObject emblemRoot;
		[SerializeField] private GameObject emblemPrefab;
		/// <summary>
		/// Created from emblemPrefab under emblemRoot in Awake; SetRankingInfo uses it for team
		/// rows.
		/// </summary>
		private TeamEmblem emblem;
		public PlayerTitleIconBase PlayerTitle;			// 称号


		#endregion
		#region プロパティ

		private Text[]	textList;
		#endregion

		public int ListItemIndex	{ get; private set; } ///管理しているリストアイテムのインデックス
		public bool IsMyData		{ get; private set; }
		public UInt64 PlayerId		{ get; private set; }
		public UInt64 TeamId		{ get; private set; }
		public string Name			{ get; private set; }
		public int AvatarId			{ get; private set; }
		public TeamMemberStatus MemberStatus{ get; private set; }
		public bool IsPlayer		{ get; private set; }
		public bool IsTeam			{ get; private set; }

		/// <summary>
		///  作成関数
		/// </summary>
		private void Awake()
		{
			// The default search skips inactive objects, so only texts active at Awake are cached
			// for GetTextData.
			textList = gameObject.GetComponentsInChildren<Text>();// スクリプトから参照する値

			//エンブレムのインスタンス
			GameObject obj = InstantiatePrefab(emblemPrefab,emblemRoot);
			// Moves the new emblem to the anchor point of emblemRoot.
			obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			emblem = obj.GetComponent<TeamEmblem>();
		}

		void Update()
		{
			if (MailIcon != null && MailIcon.activeSelf)
			{
				MachikoroViewModel vm = MachikoroClient.ViewModel;
				int mail_count		= vm.TotalMailCount;
				MailButtonText.text = mail_count.ToString();
			}
		}

		/// <summary>
		/// ランキング情報の設定
		/// </summary>
		/// <param name="param">表示する情報</param>
		public void SetRankingInfo( ButtonParam param)
		{
			ListItemIndex		= param.ListItemIndex;
			IsMyData			= param.IsMyData;
			PlayerId			= param.PlayerId;
			TeamId				= param.TeamId;
			Name				= param.Name;
			AvatarId			= param.AvatarId;
			MemberStatus		= param.MemberStatus;
			IsPlayer			= param.IsPlayer;
			IsTeam				= param.IsTeam;
			
			if(ImangeObj!=null)
			{
				// The avatar image shows only for player rows with a positive avatar id.
				bool viewAvatar = IsPlayer && param.AvatarId>0;

				ImangeObj.gameObject.SetActive(viewAvatar);
				if(viewAvatar)
				{
					ImangeObj.overrideSprite = ResourceManager.GetAvatarBustImage(param.AvatarId);
				}

				// emblemRoot is hidden here only when ImangeObj is assigned. Team rows below use
				// ImangeObj and emblemRoot without a check, so both must be assigned.
				emblemRoot.SetActive(false);
			}

			if(IsTeam)
			{
				ImangeObj.gameObject.SetActive(false);
				emblemRoot.SetActive(true);
				emblem.UpdateData(
					param.TeamEmblemIconId, 
					param.TeamEmblemBGId, 
					param.TeamEmblemFrameId);
			}
			


			if(MailIcon!=null)
			{
				MailIcon.SetActive(false);
			}
			
			if(HeartIcon!=null)
			{
				HeartIcon.SetActive(false);
			}

			// プレイヤー名
			Text nameText = GetTextData("NameText");
			if(nameText!=null)
			{
				nameText.text = param.Name;
			}
			                    
			// 称号情報
			if(PlayerTitle != null)
			{   
				// A title id with no database entry hides the title icon; team rows pass -1.
				PlayerTitleData titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(param.PlayerTitleId);
				if(titleData != null)
				{
					PlayerTitle.gameObject.SetActive(true);
					PlayerTitle.SetInfo(titleData.Name, titleData.RarityType);
				}
				else
				{
					PlayerTitle.gameObject.SetActive(false);
				}
			}

			// 順位
			Text rankText = GetTextData("RankText");
			if(rankText!=null)
			{
				// Unplayed entries show reward-table texts in place of the rank and the score.
				if(param.HasPlayed==false)
				{
					rankText.text = ResourceManager.RewardTextTable.GetText("OutsideRangeInfo");
				}
				else
				{
					rankText.text = param.RankingRank.ToString();
				}
			}
			
			// スコア
			Text scoreText = GetTextData("ScoreText");
			if(scoreText!=null)
			{
				if(param.HasPlayed)
				{
					// The score is truncated to int and clamped to 0..99999999. For example,
					// 123456789.7 shows as 99999999 and -5 shows as 0.
					int score = Mathf.Clamp((int)param.RankingPoint, 0, 99999999 );
					scoreText.text = score.ToString();
				}
				else
				{
					scoreText.text = ResourceManager.RewardTextTable.GetText("NotRanked");
				}
			}
			
			// チーム名
			Text teamNameText = GetTextData("TeamNameText");
			if(teamNameText!=null)
			{
				// The team name shows only when the entry has a member status other than None.
				bool viewTeamName = (param.MemberStatus!=TeamMemberStatus.None);
				if(viewTeamName)
				{
					teamNameText.gameObject.SetActive(true);
					teamNameText.text = param.TeamName;
				}
				else
				{
					teamNameText.gameObject.SetActive(false);
				}
			}

			// チーム状態
			Text teamPostText = GetTextData("TeamPostText");
			if(teamPostText!=null)
			{
				// Only leader and sub-leader get a post label; any other status hides it.
				switch(param.MemberStatus)
				{
					case TeamMemberStatus.Leader:
						teamPostText.text = ResourceManager.CommonTextTable.GetText("TeamLeader");
						teamPostText.gameObject.SetActive(true);
						break;

					case TeamMemberStatus.SubLeader:
						teamPostText.text = ResourceManager.CommonTextTable.GetText("TeamSubLeader");
						teamPostText.gameObject.SetActive(true);
						break;
					
					default:
						teamPostText.gameObject.SetActive(false);
						break;
				}
			}
			
		    // チーム参加アイコン
		    if (JoinIcon != null)
		    {
		        JoinIcon.SetIcon(param.TeamIconKind);
		    }

			if(AcceptBtn!=null)
			{
				AcceptBtn.SetActive(false);
			}
		}

		/// <summary>
		/// Returns the first cached text whose object name contains the key. Matching is by
		/// substring, so the key NameText also matches an object named TeamNameText, and child
		/// order decides which one is found.
		/// </summary>
		private Text GetTextData(string objName)
		{
			if(textList==null)
			{
				return null;
			}
			
			for(int cnt=0; cnt<textList.Length; cnt++)
			{
				if(textList[cnt].gameObject.name.Contains(objName))
				{
					return textList[cnt];
				}
			}
			
			return null;
		}

	}
}
