/*
 * Holds the data for the box gacha list scene: a fixed item list that the view passes to the
 * window on fade-in and after a reset, the gacha id given to Setup, and a remaining reset count.
 */
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	public class ShopMenuBoxGachaListViewModel : UiSceneViewModel
	{
		public BoxGachaListRoot.BoxGachaItemList[] DebugBoxGachaList = new BoxGachaListRoot.BoxGachaItemList[]
		{
			new BoxGachaListRoot.BoxGachaItemList( 1001, 10, 10 ),
			new BoxGachaListRoot.BoxGachaItemList( 1002, 22, 10 ),
			new BoxGachaListRoot.BoxGachaItemList( 1003, 1, 10 ),
			new BoxGachaListRoot.BoxGachaItemList( 1004, 0, 1 ),
			new BoxGachaListRoot.BoxGachaItemList( 1005, 20, 2 ),
			new BoxGachaListRoot.BoxGachaItemList( 1006, 66, 4 ),
			new BoxGachaListRoot.BoxGachaItemList( 1004, 0, 1 ),
			new BoxGachaListRoot.BoxGachaItemList( 1005, 20, 2 ),
			new BoxGachaListRoot.BoxGachaItemList( 1006, 66, 4 ),
		};

		public ShopMenuBoxGachaListViewModel()
		{
		}

		public int GachaResetNum { get; private set; }
		public int GachaId { get; private set; }

		public void Setup(int gachaId)
		{
			this.GachaId = gachaId;
			// Setup always starts the count at 1, whatever gachaId is.
			this.GachaResetNum = 1;
		}

		public void GachaCountSubtraction()
		{
			// The guard keeps the count at 0 or above, so a call at 0 leaves it at 0.
			if( this.GachaResetNum > 0 )
			{
				GachaResetNum--;
			}
		}
	}
}
