/// <summary>
/// CardStatsSorter.SeperateCanAwaken の区切り（並びは SetSeperator 側のキー順）
/// </summary>
public enum ESeperate_CanAwaken
{
	CanAwaken,
	CantAwaken,
	Max,
}
