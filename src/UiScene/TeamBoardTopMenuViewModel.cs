/*
 * Holds the team board top screen's state: one BoardParam per board slot from the game config,
 * filled from the client's TeamBbs data, plus the selected slot and two flags. CallUpdate is set
 * by Setup and by the create and detail views when the list should be fetched again.
 */
using Machikoro;
using UiScene;
using UnityEngine;

namespace UiScene
{
	//--------------------------------------------------
	//クラス：チーム掲示板トップビューモデル
	//--------------------------------------------------
	public class TeamBoardTopMenuViewModel : UiSceneViewModel {
	
		public int selectBoardIndex = -1;
		public BoardParam[] boardParamList;
		public bool CallUpdate;
		public bool UpdateDisp;

		public void Setup() {
			selectBoardIndex = -1;
			ResetBoardParam();
			CallUpdate = true;
		}

		public void ResetBoardParam()
		{
			var boardNum = Machikoro.MachikoroClient.GameConfig.TeamBbsNum;
			boardParamList = new BoardParam[boardNum];
			var enableNum = Machikoro.MachikoroClient.ViewModel.TeamBbs.BbsNum;
			for (int i = 0; i < boardNum; i++) {
				// BoardParam is a struct, so fields are written straight into the array elements.
				// Slots past the number of existing boards stay disabled with default values; for
				// example 5 slots with 3 boards enable indices 0 to 2.
				boardParamList[i].enable = (i < enableNum) ? true : false;
				if (boardParamList[i].enable) {
					boardParamList[i].id = Machikoro.MachikoroClient.ViewModel.TeamBbs.Id(i);
					boardParamList[i].Title = Machikoro.MachikoroClient.ViewModel.TeamBbs.Name(i);
					boardParamList[i].messageNum = Machikoro.MachikoroClient.ViewModel.TeamBbs.MessageNum(i);
					boardParamList[i].LastUpdate = Machikoro.MachikoroClient.ViewModel.TeamBbs.LastUpdate(i);
				}
			}
		}
		public ulong GetSelectBoardId()
		{
			// Returns 0 when nothing is selected or the index is past the array end.
			if (selectBoardIndex != -1 && selectBoardIndex < boardParamList.Length) {
				return boardParamList[selectBoardIndex].id;
			}
			return 0;
		}
		public struct BoardParam {
			public bool enable;
			public ulong id;
			public string Title;
			public int messageNum;
			public long LastUpdate;
		}
	}
	
}
