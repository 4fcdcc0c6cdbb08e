/// <summary>
/// CardStatsSorter.SeperateCanEvolve の区切り（並びは SetSeperator 側のキー順）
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
