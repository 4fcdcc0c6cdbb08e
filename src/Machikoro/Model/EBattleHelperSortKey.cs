namespace Machikoro.Model
{
	/// <summary>
	/// 助っ人選択の並び替えの種類 (並び替え設定の配列の添字: 助っ人の並び替えグループ)
	/// </summary>
	public enum EBattleHelperSortKey
	{
		Category = (int)UI.SortWindow.ESortGroups.Helper,
	}
}
