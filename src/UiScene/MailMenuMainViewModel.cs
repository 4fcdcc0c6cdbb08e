/*
 * Builds the rows for one mail tab from the client view model. Setup picks the admin present,
 * friend present or mail list and wraps each entry in a DispData. It takes the size cap from game
 * config, with the present cap used by both present tabs. It also copies the three unread counters
 * at that moment. GetDispData searches the list built by the last Setup.
 */
using DeNA.Anjin.Utilities;
using System.Collections.Generic;
using System.Linq;
using UI;

namespace UiScene
{
	public class MailMenuMainViewModel : UiSceneViewModel
	{
		public int MailGetMaxCount { get; private set; }
		public MailMenuMainView.ListState ListState { get; private set; }
		public List<MailListButtonRoot.DispData> DispDataList { get; private set; }

		public int DataCount { get; private set; }
		public int FriendPresentCounterCount { get; private set; }
		public int AdminPresentCounterCount { get; private set; }
		public int MailCounterCount { get; private set; }
		public void Setup( MailMenuMainView.ListState listState )
		{
			ListState = listState;
			var vm = Machikoro.MachikoroClient.ViewModel;
			switch( listState )
			{
			case MailMenuMainView.ListState.AdminPresent:
				DispDataList = vm.AdminPresentList.Select( a => new MailListButtonRoot.DispData( a ) ).ToList();
				MailGetMaxCount = ResourceManager.GameDatabase.GameConfig.present_box_list_size_max;
				break;
			case MailMenuMainView.ListState.FriendPresent:
				DispDataList = vm.FriendPresentList.Select( a => new MailListButtonRoot.DispData( a ) ).ToList();
				MailGetMaxCount = ResourceManager.GameDatabase.GameConfig.present_box_list_size_max;
				break;
			case MailMenuMainView.ListState.Mail:
				DispDataList = vm.MailList.Select( a => new MailListButtonRoot.DispData( a ) ).ToList();
				MailGetMaxCount = ResourceManager.GameDatabase.GameConfig.mail_list_size_max;
				break;
			}

			// DataCount and the counters are copied once, so they do not follow later changes in
			// the client view model until Setup runs again.
			DataCount = DispDataList.Count;
			FriendPresentCounterCount = vm.FriendPresentCount;
			AdminPresentCounterCount = vm.AdminPresentCount;
			MailCounterCount = vm.NewMailCount;
		}

		/// <summary>
		/// Returns the first row whose Id matches, or null when none does.
		/// </summary>
		public MailListButtonRoot.DispData GetDispData( ulong id )
		{
			return DispDataList.FirstOrDefault( a => a.Id == id );
		}
	}
}
