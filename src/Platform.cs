using UnityEngine;

/// <summary>
/// プラットフォームに関する機能を提供する
/// </summary>
public enum Platform
{
	None,
	Windows,
	iOS,
	Android,
	/// <summary>
	/// The explicit 4 is the same value Unknown would get implicitly after Android, which is 3.
	/// </summary>
	Unknown = 4,
}
