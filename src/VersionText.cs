/*
 * Writes the build version into the attached Text once at Start, using the built-in
 * "VersionFormat" template.
 */
using UnityEngine.UI;
using Machikoro;

/// <summary>
/// バージョンの表示テキスト
/// </summary>
public class VersionText : EngineBehaviour
{
	private void Start()
	{
		Text target = GetComponent<Text>();
		if (target != null)
		{
			string format = "VersionFormat";
			string formatText = ResourceManager.BuiltInTextTable.GetText(format);
			string idText = string.Format(formatText, BuildConfig.VersionName);
			target.text = idText;
		}
	}
}
