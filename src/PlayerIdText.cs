/*
 * Shows the player's id on the attached Text through the built-in "IdFormat" template at Start,
 * and leaves the text blank when the id is null or empty.
 */
using UnityEngine.UI;
using Machikoro;

/// <summary>
/// プレイヤーIDの表示テキスト
/// </summary>
public class PlayerIdText : EngineBehaviour
{
	private void Start()
	{
		Text target = GetComponent<Text>();
		if (target != null)
		{
			string idText = string.Empty;
			string playerId = MachikoroClient.ViewModel.s_id;
			if (!string.IsNullOrEmpty(playerId))
			{
				string format = "IdFormat";
				string formatText = ResourceManager.BuiltInTextTable.GetText(format);
				idText = string.Format(formatText, playerId);
			}

			target.text = idText;
		}
	}
}
