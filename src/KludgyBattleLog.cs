/*
 * Routes battle log messages to one window per seat position, turning player indices into position
 * indices through the battle scene. Setup records each window's player index. Print and
 * SetDefaultMode reset a window's position, while SetDiceViewMode lifts the windows at positions 2
 * and 3. Update recomputes IsPlaying each frame as whether any window is still animating.
 */
using UnityEngine;
using UnityEngine.UI;

public class KludgyBattleLog : EngineBehaviour
{
	public GameObject LogRoot;
	public KludgyBattlePlayerLog[] BattlePlayerLogs;

	bool isPlaying = false;
	public bool IsPlaying
	{
		get { return isPlaying; }
	}

	public void Setup(BattleScene scene)
	{
		for (int i = 0; i < BattlePlayerLogs.Length; i++)
		{
			int playerIndex = scene.PosIndexToPlayerIndex(i);
			BattlePlayerLogs[i].PlayerIndex = playerIndex;
		}
	}

	/// <summary>
	/// A negative player index maps to position 0; a negative position from the scene gives null.
	/// Example: playerIndex -1 uses window 0.
	/// </summary>
	KludgyBattlePlayerLog GetPlayerLog(BattleScene scene, int playerIndex)
	{
		int posIndex = 0;
		if (playerIndex >= 0)
		{
			posIndex = scene.PlayerIndexToPosIndex(playerIndex);
		}
		if (posIndex >= 0)
		{
			return BattlePlayerLogs[posIndex];
		}
		return null;
	}

	public void Print(BattleScene scene, float unskippableTime, float closeTime, int playerIndex, string text)
	{
		LogRoot.SetActive(true);

		KludgyBattlePlayerLog log = GetPlayerLog(scene, playerIndex);
		if (log != null)
		{
			log.Print(
				unskippableTime,
				closeTime,
				text
			);
			log.RectTransform.anchoredPosition = Vector2.zero;
		}
	}

	public void SetDefaultMode(BattleScene scene, int playerIndex)
	{
		KludgyBattlePlayerLog log = GetPlayerLog(scene, playerIndex);
		if (log != null)
		{
			log.RectTransform.anchoredPosition = Vector2.zero;
		}
	}

	// For BattlePlayerDice
	static readonly Vector2 DiceViewModeOffsetPos = new Vector2(0.0f, 72.0f);

	/// <summary>
	/// Only positions 2 and 3 are raised by 72 units; Print or SetDefaultMode puts them back at
	/// zero.
	/// </summary>
	public void SetDiceViewMode(BattleScene scene, int playerIndex)
	{
		if (playerIndex >= 0)
		{
			int posIndex = scene.PlayerIndexToPosIndex(playerIndex);
			if ((posIndex == 2) || (posIndex == 3)) {
				KludgyBattlePlayerLog log = GetPlayerLog (scene, playerIndex);
				if (log != null) {
					log.RectTransform.anchoredPosition = DiceViewModeOffsetPos;
				}
			}
		}
	}

	/// <summary>
	/// Each window closes only if its unskippable time has passed.
	/// </summary>
	public void Skip()
	{
		foreach (KludgyBattlePlayerLog log in BattlePlayerLogs)
		{
			log.Skip();
		}
	}

	public void Close()
	{
		foreach (KludgyBattlePlayerLog log in BattlePlayerLogs)
		{
			log.Close();
		}
	}

	void Update()
	{
		isPlaying = false;

		foreach (KludgyBattlePlayerLog log in BattlePlayerLogs)
		{
			if (log.IsPlaying) {
				isPlaying = true;
				break;
			}
		}
	}
}
