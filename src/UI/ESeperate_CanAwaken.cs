namespace UI
{
	/// <summary>
	/// 覚醒可否による区切り。The order is the order of the sections and of their labels in
	/// CardStatsSorter.SetSeperatorAwaken; Max is the count.
	/// </summary>
	public enum ESeperate_CanAwaken
	{
		CanAwaken,
		CantAwaken,
		Max,
	}
}
