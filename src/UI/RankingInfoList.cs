/*
 * Shows a player or team ranking in a list of reused rows, with the viewer's own entry in a
 * separate pinned row. The public Setup picks one of four rankings from the client view model by
 * list type and passes it to a player overload or a team overload. Each overload finds the
 * viewer's rank index, rebuilds itemParamList from the rankers, resizes the list and draws rows
 * from the top. It shows an info message in place of the list when there are no rows or the viewer
 * has not played. UpdateObjects then reads itemParamList by data index as the rows scroll.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Machikoro;

using State			= Machikoro.RankingState;

namespace UI
{
	/// <summary>
	/// 表示リスト
	/// </summary>
	public class RankingInfoList : BasicList
	{
		/// <summary>
		/// Setup resets this to Wait; IsEnd and IsDecided test for End and Selected.
		/// </summary>
		private enum Mode
		{
			Wait = 0,
			Selected,
			RequestMail,
			End,
		}
		public enum ESceneType
		{
			Home,
			TeamSearch,
			TeamMain,
			Profile,
			Result,
		}

		private Mode selectMode;
		private ESceneType sceneType;
		/// <summary>
		/// UsesRankingClass reads this when row parameters are built, so Setup assigns it before
		/// ResetItemParamList runs.
		/// </summary>
		private RankingInfoListType listType;

		[SerializeField] private RankingInfoListButtonRoot playerData;
		[SerializeField] private Text rankingInfomation;
		
		private RankingInfoListButtonRoot[]		buttonScriptList;			//! ボタンのスクリプトリスト
		private RankingInfoListButton.ButtonParam myItemParam;	// 自分の情報

		/// <summary>
		/// Element i is built from Rankers[i], and UpdateObjects shows it for data index i.
		/// </summary>
		private List <RankingInfoListButton.ButtonParam> itemParamList = new List<RankingInfoListButton.ButtonParam>();	// 各アイテムの情報

		public bool IsEnd()
		{
			return selectMode == Mode.End;
		}
		public bool IsDecided()
		{
			return selectMode == Mode.Selected;
		}

		public void Setup( ESceneType sType, RankingInfoListType lType )
		{
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			switch (lType)
			{
				case RankingInfoListType.Individual:
					Setup(sType, lType, vm.RankingIndividual);
					break;
				case RankingInfoListType.IndividualLast:
					Setup(sType, lType, vm.RankingIndividualLast);
					break;
				case RankingInfoListType.Team:
					Setup(sType, lType, vm.RankingTeam);
					break;
				case RankingInfoListType.TeamLast:
					Setup(sType, lType, vm.RankingTeamLast);
					break;
			}
		}
		
		private void Setup( ESceneType sType, RankingInfoListType lType, PlayerRankingViewModel listModel  )
		{
			// The mode and types are reset before the null check, so a null model changes only
			// these fields and leaves the rows as they were.
			selectMode		= Mode.Wait;
			sceneType		= sType;
			listType		= lType;
			AllowInput		= true;

			if ( listModel == null ) {
				return;
			}

			if(playerData!=null)
			{
				bool isShowPlayerData = (listModel.MyPlayer!=null);
				bool usesRankingClass = listType.UsesRankingClass(); 
				playerData.gameObject.SetActive(isShowPlayerData);

				if(isShowPlayerData)
				{
					// サーバーから受け取っているリストは上位から順に入っているので
					// 自分の順位を探す
					int myRank = 0;
					// A linear search by player id over the rankers, which are ordered top first.
					// If the viewer is absent, myRank stays 0, the same as first place. For
					// example, ids 7, 3 and 9 with the viewer's id 9 give 2.
					for( int cnt=0; cnt<listModel.Rankers.Count; cnt++)
					{
						if(listModel.MyPlayer.Id==listModel.Rankers[cnt].Id)
						{
							myRank = cnt;
							break;
						}
					}
					
					PlayerListItemViewModel model = listModel.MyPlayer;
					// The last argument is the negation of UsesRankingClass for this list type.
					myItemParam = new RankingInfoListButton.ButtonParam(model, myRank, true, !usesRankingClass);
					playerData.SetRankingInfo( myItemParam );
				}
			}

			// リストの設定
			ResetItemParamList(listModel);

			int viewCount = (listModel.Rankers!=null)?listModel.Rankers.Count:0;
			ResetList( viewCount );
			CreateObjectList();
			// 最上位からオブジェクトを更新
			UpdateObjects( 0 );
			
			if(rankingInfomation!=null)
			{
				//　ゲームランキングスコアない場合あり情報テキスト表示

				bool isInfoMationMode = (viewCount<=0 || RankingStateExtension.HasPlayed(listModel.MyPlayer.Ranking.State)==false);
				// Info mode applies when there are no rows or the viewer has not played. It hides
				// both the list container and its scroll bar.
				rankingInfomation.gameObject.SetActive(isInfoMationMode);
				
				if(isInfoMationMode)
				{
					MachikoroViewModel vm = MachikoroClient.ViewModel;
					bool hasRanking = vm.HasRanking;
					// This is true when the viewer has not played yet, and it selects the no-entry
					// message.
					bool isPlayed = (RankingStateExtension.HasPlayed(listModel.MyPlayer.Ranking.State)==false);
					
					// The messages are checked in order: no ranking held, then not played yet.
					// Otherwise the viewer has played but there are no rows to show.
					if(!hasRanking)
					{
						// ランキング開催中でなくリスト情報なし
						rankingInfomation.text = ResourceManager.CommonTextTable.GetText("RankingInfomationNoRanking");
					}
					else if(isPlayed)
					{
						// まだランキングにバトルで挑戦していない
						rankingInfomation.text = ResourceManager.CommonTextTable.GetText("RankingInfomationNoentry");
					}
					else
					{
						// 他にメンバーがいない
						rankingInfomation.text = ResourceManager.CommonTextTable.GetText("RankingInfomationNoOtherMember");
					}

					ListScrollBar.SetActive(false);
					ListContainer.SetActive(false);
				}
				else
				{
					ListContainer.SetActive(true);
				}


			}

			if ( buttonGroup != null )
			{
				// Clears the button group's selection after each rebuild.
				buttonGroup.UpdateSelected( null, false );
			}
		}
		
		/// <summary>
		/// The team counterpart of the player overload. It leaves AllowInput and CreateObjectList
		/// alone and treats a missing MyTeam as not played.
		/// </summary>
		private void Setup( ESceneType sType, RankingInfoListType lType, TeamRankingViewModel listModel )
		{
			selectMode		= Mode.Wait;
			sceneType		= sType;
			listType		= lType;

			if ( listModel == null ) {
				return;
			}

			if(playerData!=null)
			{
				bool isShowPlayerData = (listModel.MyTeam!=null);
				bool usesRankingClass = listType.UsesRankingClass(); 
				playerData.gameObject.SetActive(isShowPlayerData);

				if(isShowPlayerData)
				{
					// サーバーから受け取っているリストは上位から順に入っているので
					// 自分の順位を探す
					int myRank = 0;
					// The team is matched by team id, with the same default of 0 when it is not
					// among the rankers.
					for( int cnt=0; cnt<listModel.Rankers.Count; cnt++)
					{
						if(listModel.MyTeam.TeamId==listModel.Rankers[cnt].TeamId)
						{
							myRank = cnt;
							break;
						}
					}

					TeamListItemViewModel model = listModel.MyTeam;
					myItemParam = new RankingInfoListButton.ButtonParam(model, myRank, true, !usesRankingClass);
					playerData.SetRankingInfo( myItemParam );
				}
			}

			// リストの設定
			ResetItemParamList(listModel);

			int viewCount = (listModel.Rankers!=null)?listModel.Rankers.Count:0;
			ResetList( viewCount );
			// 最上位からオブジェクトを更新
			UpdateObjects( 0 );

			if(rankingInfomation!=null)
			{
				//　ゲームランキングスコアない場合あり情報テキスト表示

				bool isInfoMationMode = (viewCount<=0 || listModel.MyTeam == null || RankingStateExtension.HasPlayed(listModel.MyTeam.Ranking.State)==false);
				rankingInfomation.gameObject.SetActive(isInfoMationMode);
				
				if(isInfoMationMode)
				{
					bool isPlayed = listModel.MyTeam == null || !RankingStateExtension.HasPlayed(listModel.MyTeam.Ranking.State);
					
					// There is no ranking-held check here, so teams get only two messages: not
					// played yet, or no rows to show.
					if(isPlayed)
					{
						// まだランキングにバトルで挑戦していない
						rankingInfomation.text = ResourceManager.CommonTextTable.GetText("RankingInfomationNoentry");
					}
					else
					{
						// 他にメンバーがいない
						rankingInfomation.text = ResourceManager.CommonTextTable.GetText("RankingInfomationNoOtherMember");
					}

					ListScrollBar.SetActive(false);
					ListContainer.SetActive(false);
				}
				else
				{
					ListContainer.SetActive(true);
				}

			}

			if ( buttonGroup != null )
			{
				buttonGroup.UpdateSelected( null, false );
			}
		}

		/// <summary>
		/// Rebuilds the list from scratch. Rankers must be non-null, and each entry's list index is
		/// its position in Rankers.
		/// </summary>
		void ResetItemParamList(PlayerRankingViewModel listModel)
		{
			itemParamList.Clear();
			
			// リストに渡すためにボタン情報を作る
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			bool usesRankingClass = listType.UsesRankingClass();
			UInt64 userId				= MachikoroClient.ViewModel.PlayerInfo.PlayerId;
			
			for( int cnt=0; cnt<listModel.Rankers.Count; cnt++)
			{
				PlayerListItemViewModel model = listModel.Rankers[cnt];
				// Row highlighting comes from the model's IsMyData flag, not from the id match
				// used for the pinned row.
				bool isMyData = model.IsMyData;
				RankingInfoListButton.ButtonParam item_param = new RankingInfoListButton.ButtonParam(model, cnt, isMyData, !usesRankingClass);
				itemParamList.Add(item_param);
			}
		}

		void ResetItemParamList(TeamRankingViewModel listModel)
		{
			itemParamList.Clear();
			
			// リストに渡すためにボタン情報を作る
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			bool usesRankingClass = listType.UsesRankingClass();

			for( int cnt=0; cnt<listModel.Rankers.Count; cnt++)
			{
				TeamListItemViewModel model = listModel.Rankers[cnt];
				// A team counts as the viewer's when the viewer's status with it is a joined
				// status.
				bool isMyData = model.MyMemberStatus.IsJoinedStatus();
				RankingInfoListButton.ButtonParam item_param = new RankingInfoListButton.ButtonParam(model, cnt, isMyData, !usesRankingClass);
				itemParamList.Add(item_param);
			}
		}
		


		/// <summary>
		///  ボタンの作成を行う
		/// </summary>
		protected override void
		Awake()
		{
			base.Awake();
			// ボタンをスクリプトの作成
			buttonScriptList	= new RankingInfoListButtonRoot[ objectList.Length ];
			for(int cnt=0; cnt< buttonScriptList.Length; cnt++)
			{
				// Inactive children are searched too, so rows that are hidden at this point still
				// get their script.
				buttonScriptList[cnt] = objectList[cnt].GetComponentInChildren<RankingInfoListButtonRoot>( true );
			}
			
			// ボタンの登録
			RegisterButtons( gameObject );
		}
	

		/// <summary>
		///  更新
		/// </summary>
		protected override void
		Update()
		{
			base.Update();
			switch ( selectMode ) {
				case Mode.Wait:
					break;

				case Mode.Selected://操作とめる
					break;
				
				default:		break;
			}
		}



		protected override void
		Initialize()
		{
			base.Initialize();
		}



		/// <summary>
		///  リスト内のブロック情報を更新する
		/// </summary>
		/// <param name="topIndex">先頭に表示するリストの要素位置</param>
		protected override void
		UpdateObjects( int topIndex )
		{
			// トップインデックスからオブジェクト数化までを表示していく
			for ( int cnt=0; cnt<objectList.Length; cnt++ ) {
				// Row cnt shows entry topIndex + cnt. For example, with 6 rows and topIndex 10 the
				// rows show entries 10 to 15, and rows past the entry count are deactivated.
				int list_index	= cnt + topIndex;
				// リスト数オーバーの判定
				bool is_over	= list_index >= ObjectListNum;
				
				// オブジェクトの表示管理
				objectList[cnt].SetActive( !is_over );
				// オブジェクトが表示上にある場合、設定を反映する
				if ( !is_over && buttonScriptList.IsValidIndex(cnt) ) {
					RankingInfoListButtonRoot buttonScript	= buttonScriptList[cnt];
					// itemParamList must hold at least ObjectListNum entries, which is true when
					// ResetList was given the rankers count.
					buttonScript.SetRankingInfo(itemParamList[list_index]);
				}
			}
		}
	}
}
