namespace UI
{
	/// <summary>
	/// 建設可否による区切り。The order is the order of the sections and of their labels in
	/// CardStatsSorter.SetSeperatorCanBuild; Max is the count.
	/// </summary>
	public enum ESeperate_CanBuild
	{
		Buildable,
		NotEnoughMedal,
		UnBuildable,
		Purchased,
		Max,
	}
}
