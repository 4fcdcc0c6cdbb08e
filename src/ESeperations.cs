/// <summary>
/// None is 0, the value a field of this type holds until assigned.
/// </summary>
public enum ESeperations
{
	// null
	None,
	// 建てられる
	CanBuild,
	// 進化できる
	CanEvolve,
	// 覚醒できる
	CanAwaken,
	// サイコロ
	Dice,
	// レアリティ
	Rarity,
	// レアリティ下
	Rarity_Down,
	// タイプ
	Type,
	// カテゴリ
	Category,
	// お気に入り
	Favorite,
	// InUse
	InUse,
}
