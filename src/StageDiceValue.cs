/*
 * Shows a dice value in image-font digits and switches a selection particle effect on and off.
 * SetBattleContext must run first, because it creates the effect under SelectEffRoot, hidden, and
 * PlaySelectDiceEffect and StopSelectDiceEffect only toggle that object.
 */
using UnityEngine;
using Machikoro.Battle;
using UI;

public class StageDiceValue : EngineBehaviour {
	public ImageFontValueDigit DiceValue;
	BattleContext battleContext;
	BattleResources battleResources;
	int diceValue = 0;

	public GameObject SelectEffRoot;
	public GameObject SelectEffParticlePrefab;
	GameObject selectEffObj;

	public void SetBattleContext(BattleContext context, BattleResources resources)
	{
		battleContext = context;
		battleResources = resources;

		selectEffObj = EngineBehaviour.InstantiatePrefab (SelectEffParticlePrefab, SelectEffRoot);
		selectEffObj.gameObject.SetActive (false);
	}

	public void SetDiceValue(int value, EFontValueColor color)
	{
		diceValue = value;
		DiceValue.SetValue(value);
		DiceValue.SetColor(color);
	}

	public void PlaySelectDiceEffect(int player)
	{
		selectEffObj.SetActive(true);
	}

	public void StopSelectDiceEffect()
	{
		selectEffObj.SetActive(false);
	}
}
