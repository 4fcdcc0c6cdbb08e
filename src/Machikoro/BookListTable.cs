/*
 * Holds the catalogue listing split into building, landmark and avatar lists; each BookListItem
 * has an id, an open flag and card data.
 */
using System.Collections.Generic;

namespace Machikoro {
	// 図鑑リスト表示用データ
	public class BookListItem {
		// BookDataにするとマルチスレッドでインスタンス生成できない
		public int id;
		public bool open;
		public CardData cardData;	// IDがこの種別と同じCardDataの場合有効
	}

	public class BookListTable {
		public List<BookListItem> buildList;
		public List<BookListItem> landmarkList;
		public List<BookListItem> avatarList;
	}
}
