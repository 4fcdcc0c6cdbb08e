/*
 * Keeps a product in the town deck list only when its item ID converts to a town background ID
 * that has a deck background icon.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class ShopTownList : ShopProductList
	{
		// 表示可能か
		protected override bool CanAddData( ShopProductViewModel product )
		{
			// itemIDから数値にしつつフラグ情報とる
			int fid = product.MainItem.ItemId;                                              // 装飾アイテムのアイテムID
			int town_id = FlagTypeUtils.FlagIdToId(FlagType.TownBg, fid);                  // アイテムIDが正しく TownBgアイテムIDになってるかチェック、数字だけ取り出す
			return ResourceManager.GetDeckBgIcon( town_id ) != null;
		}
		
    } // class ShopTownList
} // namespace UI
