namespace UI
{
	/// <summary>
	/// 進化可否による区切り。The order is the order of the sections and of their labels in
	/// CardStatsSorter.SetSeperatorEvolve; Max is the count.
	/// </summary>
	public enum ESeperate_CanEvolve
	{
		CanEvolve,
		NotEnoughLevel,
		NotEnoughMaterial,
		NotEnoughBoth,
		CantEvolve,
		Max,
	}
}
