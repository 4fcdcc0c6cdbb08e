/*
 * Shows one present entry. It passes the item type and id to the reward icon and copies the name
 * and count strings into the text fields, skipping any field that is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
/// <summary>
///  賞品リストのアイコンの表示
/// </summary>
public class PresentListMenuListIcon : EngineBehaviour
{
	public UiScene.PresentListViewModel	BaseData	{ get; private set; }		/// 管理しているデータ
	public int			TitleId						{ get; private set; }		/// 管理している称号の対応識別子
	public Text			ItemName;		/// アイテムの名前
	public Text			ItemNum;		/// アイテムの数
	public MissionListReward Icon;		/// アイコン

	/// <summary>
	/// データの設定
	/// </summary>
	public void SetItemData( UiScene.PresentListViewModel itemData)
	{
		BaseData = itemData;
		// itemData and its Item must be non-null, because both are read before any check.
		ItemType type = BaseData.Item.ItemType;
		int id = BaseData.Item.ItemId;
		
		if (Icon != null)
		{
			Icon.SetRewardType(type,id,0);
		}
		if (ItemName != null)
		{
			ItemName.text = BaseData.ItemName;
		}
		if (ItemNum != null)
		{
			ItemNum.text = BaseData.ItemNum;
		}
	}
}

} // namespace UI
