/// <summary>
/// CardStatsSorter.SeperateCanBuild の区切り（並びは SetSeperator 側のキー順）
/// </summary>
public enum ESeperate_CanBuild
{
	Buildable,
	NotEnoughMedal,
	UnBuildable,
	Purchased,
	Max,
}
