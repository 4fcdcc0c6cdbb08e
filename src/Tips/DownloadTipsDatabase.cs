/*
 * Collects download tips and sets each tip's Text from the DownloadTipsMessage table, keyed by the
 * tip's id string. RegisterTipses appends rather than replaces, so repeated calls accumulate tips,
 * and each call refreshes the text of the whole list.
 */
using System.Collections.Generic;

namespace Tips
{
	public class DownloadTipsDatabase
	{
		public List<DownloadTipsData> DataList { get; private set; }

		public DownloadTipsDatabase()
		{
			DataList = new List<DownloadTipsData>();
		}

		public bool RegisterTipses( DownloadTipsData[] list )
		{
			foreach( var data in list ) {
				DataList.Add( data );
			}
			UpdateText();
			return true;
		}

		public void UpdateText()
		{
			var messageTextTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.DownloadTipsMessage );
			for( int i = 0; i < DataList.Count; ++i ) {
				DataList[i].Text = messageTextTable.GetText( DataList[i].Id.ToString() );
			}
		}
	}
}
