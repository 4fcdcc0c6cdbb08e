/*
 * Holds the helper picker's inputs and results: the helper list, the chosen helper card, the
 * quest, the previous scene and the sort set applied last. Setup runs before the view fades in.
 * DataSort reorders DataList by the helper category sort that the player saved in game options.
 */
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using UI;

namespace UiScene
{
	public class BattleMenuHelperSelectViewModel : UiSceneViewModel
	{
		public List<PlayerListItemViewModel> DataList { get; set; }
		public CardModel SelectedHelperCard { get; set; }
		public ESortSet SortSet { get; private set;}
		public int QuestId { get; private set;}
		public int PrevUiSceneId { get; private set;}
		public bool UpdateDataList { get; private set; }

		public BattleMenuHelperSelectViewModel()
			: base()
		{

		}
	
		public void Setup(int prevSceneId, int questId,  bool updateDataList, PlayerListItemViewModel selectedHelper)
		{
			UpdateDataList = updateDataList;
			// The list is replaced only when a fresh fetch is asked for or no list exists yet.
			// Opening the picker again without a fetch reuses the earlier list.
			if (updateDataList || DataList == null) {
				this.DataList = new List<PlayerListItemViewModel>();
			}
			if (selectedHelper == null || selectedHelper.HelperCard == null) {
				SelectedHelperCard = null;
			} else {
				// Copies the chosen helper's card into a CardModel (unique id, card id, level and
				// total exp). The view passes this model to the list when it shows it.
				this.SelectedHelperCard = new CardModel() { id = selectedHelper.HelperCard.UniqueId, card_id = selectedHelper.HelperCard.Id, level = selectedHelper.HelperCard.Level, exp = selectedHelper.HelperCard.TotalExp };
			}
			this.PrevUiSceneId = prevSceneId;
			this.QuestId = questId;
		}

		public void DataSort()
		{
			int sortGroup = MachikoroClient.GameOption.SortGroupMem[(int)EBattleHelperSortKey.Category];
			// A saved index past the end of the category's sort sets falls back to 0. For example,
			// index 5 with three sets uses set 0.
			if (sortGroup >= SortWindow.sortGroups[(int)EBattleHelperSortKey.Category].Length) {
				sortGroup = 0;
			}
			SortSet = SortWindow.sortGroups[(int)EBattleHelperSortKey.Category][sortGroup];
			List<PlayerListItemViewModel> dataList = this.DataList;
			// The sort works through a ref parameter, so its result is written back to DataList.
			Utils.BubbleSort<PlayerListItemViewModel>(ref dataList, PlayerListItemViewModel.GetComparisons(SortSet));
			this.DataList = dataList;
		}
	}
}
