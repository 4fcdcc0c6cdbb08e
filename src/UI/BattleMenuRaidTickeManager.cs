/*
 * Fills a row of raid ticket icons from view-model data, highlights the icon for the ticket a
 * quest needs, and shows that ticket's name in an info text. SetRaidTicketData fills the icons by
 * index, and SetCurrentQuestData picks the highlight from the quest database. SetTicketNum later
 * updates a single icon's count by ticket id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	バトルメニュー 救援チケットマネージャ.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuRaidTickeManager : EngineBehaviour
	{
		public Text InfoText;
		public BattleMenuRaidTicketIcon[] RaidTicketIconList;
		private List<UiScene.RaidTicketBattleMenuViewModel> viewModelList;

		// Awake
		private void Awake()
		{
		}

		public void SetActive( bool isActive )
		{
			gameObject.SetActive( isActive );
		}

		public void SetRaidTicketData( List<UiScene.RaidTicketBattleMenuViewModel> list )
		{
			viewModelList = list;

			if( viewModelList == null || RaidTicketIconList == null )
			{
				return;
			}

			// Entries are matched to icons by position. Entries past the end of the icon array are
			// skipped, and icons past the end of the list keep whatever they showed before.
			for( int i = 0; i < viewModelList.Count; i++ )
			{
				int index = i;

				if( RaidTicketIconList.Length <= index
				 || index < 0 )
				{
					continue;
				}

				RaidTicketIconList[index].SetData( viewModelList[i].ticketId, viewModelList[i].haveItemNum );
			}
		}

		public void SetCurrentQuestData( int questId )
		{
			if( RaidTicketIconList == null )
			{
				return;
			}

			QuestData quest = ResourceManager.QuestDatabase.GetQuest( questId );
			if( quest == null )
			{
				return;
			}

			string ticketNameInfo = string.Empty;

			// 対応チケットのアイコンを光らせる.
			for( int i = 0; i < RaidTicketIconList.Length; i++ )
			{
				if( RaidTicketIconList[i] == null )
				{
					continue;
				}

				// A quest with no LeaderCost selects no icon, so the info text is formatted with
				// an empty name. If several icons share the id, the name of the last one is used.
				bool isSelect = quest.LeaderCost == null ? false : RaidTicketIconList[i].TicketItemId == quest.LeaderCost.id;
				RaidTicketIconList[i].SetSelected( isSelect );

				if( isSelect )
				{
					ticketNameInfo = RaidTicketIconList[i].TicketItemName;
				}
			}

			if( InfoText != null )
			{
				InfoText.text = ResourceManager.CommonTextTable.GetFormatText( "QuestRaidTicketInfo", ticketNameInfo );
			}
		}

		public void SetTicketNum( int ticketId, int ticketNum )
		{
			if( RaidTicketIconList == null )
			{
				return;
			}

			for( int i = 0; i < RaidTicketIconList.Length; i++ )
			{
				if( RaidTicketIconList[i] == null )
				{
					continue;
				}

				// Only the first icon with a matching id is updated; an id that no icon has
				// changes nothing.
				if( RaidTicketIconList[i].TicketItemId == ticketId )
				{
					RaidTicketIconList[i].SetData( ticketId, ticketNum );
					break;
				}
			}
		}
	}
}
