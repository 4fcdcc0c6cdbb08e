/*
 * Fills and shows the ranking reward screen from a UiSceneRankingRewardViewModel. ShowMenu stores
 * the view model and passes it to the reward list. It then fills the player and team league images
 * and placement texts, and shows the league tab group that matches the highest league. Finally it
 * refreshes the list and scrolls it. The tab selection methods read the stored view model, so
 * ShowMenu must run first.
 */
using UnityEngine;
using System.Collections;
using UiScene;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
    public class RankingRewardMenuRoot : EngineBehaviour
    {
        public RankingRewardList rewardList;


        /// <summary> プレイヤーランク </summary>
        public UnityEngine.UI.Image		PlayerRank;
        /// <summary> プレイヤー順位 </summary>
        public UnityEngine.UI.Text		PlayerPlacement;
        /// <summary> チームランク </summary>
        public UnityEngine.UI.Image		TeamRank;
        /// <summary> チーム順位 </summary>
        public UnityEngine.UI.Text		TeamPlacement;
        /// <summary>
        /// Shown instead of the team rank image when the view model reports no team.
        /// </summary>
        public GameObject				HasNotTeamText;

        /// <summary> ランキングタブ </summary>
        public ButtonTagControl[]		PlayerRankTabControl;
        /// <summary> 報酬リストタイプのタブ </summary>
        public ButtonTagControl			RewardListTypeControl;
        /// <summary> 報酬形態選択 </summary>
        public SelectButtonGroup		RewardTypeBtnGroup;
        public SelectButtonGroup		RankTypeBtnGroup;

		/// <summary> 表示中向けのビューモデル </summary>
		UiSceneRankingRewardViewModel	ViewModel;
		
		public void ShowMenu(UiSceneRankingRewardViewModel viewModel)
        {
			ViewModel = viewModel;
			
			gameObject.SetActive( true );

            // The list needs the view model before UpdateRewardList calls Refresh at the end of
            // this method.
            rewardList.SetViewModel(ViewModel);
            if( EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.RankingReward))
            {
                EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_Ranking_Rewardlist",  HelpFlags.RankingReward );
            }
            
            // プレイヤー順位
            SetRankingLeagueImage( ref PlayerRank, viewModel.PlayerRankingLeague );
            PlayerPlacement.text = MachikoroClient.RankingPlacementText( viewModel.PlayerRankingPlacement );
			
            // チーム順位
			if( TeamRank != null )
			{
				// The team image and the no-team text are always set to opposite states.
				TeamRank.gameObject.SetActive( viewModel.HasTeam );
			}
			
			if( HasNotTeamText != null )
			{
				HasNotTeamText.SetActive( !viewModel.HasTeam );
			}
			
            if( viewModel.HasTeam )
            {
                SetRankingLeagueImage( ref TeamRank, viewModel.TeamRankingLeague );
            	TeamPlacement.text = MachikoroClient.RankingPlacementText( viewModel.TeamRankingPlacement );
            }
            else
            {
            	// Without a team the placement text is cleared, so text from an earlier showing
            	// does not remain.
            	TeamPlacement.text = string.Empty;
            }
			
			// プレイヤー順位欄のテキスト処理
			int rankingRankTabIndex = GetRankingRankTabIndex( viewModel.MaxRankingLeagueType );
			if( PlayerRankTabControl != null )
			{
				for( int i = 0; i < PlayerRankTabControl.Length; i++ )
				{
					// Only the tab group at the index for MaxRankingLeagueType stays active: SS
					// shows group 1 and hides groups 0 and 2.
					PlayerRankTabControl[i].gameObject.SetActive( i == rankingRankTabIndex );
				}
			}
			
			UpdateRewardList();
        }

        public void UpdateRewardList()
        {
            rewardList.Refresh();
            // Scrolls to the view model's default placement row after the list is rebuilt; index 0
            // leaves the scroll position unchanged.
            rewardList.SetScrolPoint( ViewModel.DefaultScrollRankingPlacementIndex );
        }

		/// <summary>
		/// ランキングタブの種類選択
		/// </summary>
		/// <param name="type">タブの種類、ランキング・チーム</param>
		public void SelectRankingTypeTab( Machikoro.RankingType type )
		{
			if( RewardListTypeControl != null )
			{
				int current = (int)type - 1;	// Rankより順番に、ランキング・チーム・その他と並んでいる想定
                int before = RewardListTypeControl.GetCurrenTagId();
				
				// Tag ids start at 0, so enum value 1 selects tag 0 and value 2 selects tag 1.
				RewardListTypeControl.SetCurrentTag( current );
			}
		}
		
		/// <summary>
		/// ランキングリーグタブの種類選択
		/// </summary>
		/// <param name="league">リーグ種類、S・SS・SSS</param>
		public void SelectRankingLeagueTab( Machikoro.RankingLeagueType league )
		{
			if( ViewModel == null )
			{
				return;
			}
			
			if( PlayerRankTabControl != null )
			{
				int tabIndex = GetRankingRankTabIndex( ViewModel.MaxRankingLeagueType );
				int current = (int)league - 1;	// SSSより順番に、SSS・SS・S・その他と並んでいる想定
				
                int before = PlayerRankTabControl[tabIndex].GetCurrenTagId();
				// Only the tab group that is active for the highest league is changed; league
				// value 3 selects tag 2 in it.
				PlayerRankTabControl[tabIndex].SetCurrentTag( current );
			}
		}

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        IEnumerator Hide()
        {
            // Waits one frame before deactivating.
            yield return null;

            gameObject.SetActive(false);
        }

        public bool IsVisible()
        {
            // activeSelf reports this object's own flag, so it can be true while a parent is
            // inactive.
            return gameObject.activeSelf;
        }
        
        private void ResetTabSelect()
        {
            if( PlayerRankTabControl != null )
            {
                for( int i = 0; i < PlayerRankTabControl.Length; i++)
                {
                    // Expects each tab control object to also carry a SelectButtonGroup; every tab
                    // group and the two button groups are reset.
                    PlayerRankTabControl[i].gameObject.GetComponent<SelectButtonGroup>().Reset();
                }
            }

            RewardTypeBtnGroup.Reset();
            RankTypeBtnGroup.Reset();
        }
		
		/// <summary>
		/// リーグ種類からタブ位置を取得
		/// </summary>
		private int GetRankingRankTabIndex( Machikoro.RankingLeagueType maxRankingLeague )
		{
			int tabIndex = 0;
			switch( maxRankingLeague )
			{
				case Machikoro.RankingLeagueType.S:		tabIndex = 0;	break;
				case Machikoro.RankingLeagueType.SS:	tabIndex = 1;	break;
				case Machikoro.RankingLeagueType.SSS: 	tabIndex = 2;	break;
				// Any other league uses tab 0, the same as S.
				default: 								tabIndex = 0;	break;
			}

			return tabIndex;
		}
		
        private void SetRankingLeagueImage(ref UnityEngine.UI.Image image, Machikoro.RankingLeagueType rankingLueague)
        {
            if (image == null)
            {
                return;
            }
            // Leagues of value 0 or below leave the image's current override sprite in place.
            if ((int)rankingLueague <= 0)
            {
                return;
            }
            image.overrideSprite = ResourceManager.GetRankingLeagueImage(rankingLueague);
        }
	}
}
