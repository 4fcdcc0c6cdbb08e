/*
 * Plays one player's income, spend, special or undetermined clip on a single Animation, using the
 * state name set for each. The parent BattleStageCardInfo decides which method to call and
 * supplies the tint and icon, and Stop zeroes the group's alpha and stops the clip.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using System;

public class BattleStageCardInfoIncome : EngineBehaviour
{
	[Header("==== Income ====")]
	public CanvasGroup IncomeCanvasGroup;
	public Animation IncomeAnim;
	public ImageFontValueRoot IncomeValue;
	public String IncomeUpAnimState;
	public String IncomeDownAnimState;
	public String IncomeSpecialAnimState;
	public String IncomeUndeterminedAnimState;
	public Image[] IncomeCoinImages;
	public Image IncomeUpSprite;
	public Image IncomeDownSprite;
	public Image IncomeSpecial;
	public Image IncomeUndetermined;

	// Use this for initialization
	private void Start()
	{
		IncomeCanvasGroup.alpha = 0.0f;
	}

	public void Stop()
	{
		IncomeCanvasGroup.alpha = 0.0f;
		IncomeAnim.Stop();
	}

	public void PlayIncome(Int32 playerIndex, Int32 income, Color color, Sprite icon)
	{
		// Income and spend share these coin images and the value display, so each call overwrites
		// the tint and number left by the other.
		for (var i = 0; i < IncomeCoinImages.Length; ++i) {
			IncomeCoinImages[i].color = color;
		}
		IncomeValue.SetValue(income);
		IncomeAnim.Play(IncomeUpAnimState);
		if (null != icon) {
			IncomeUpSprite.sprite = icon;
		}
	}

	public void PlaySpend(Int32 playerIndex, Int32 spend, Color color, Sprite icon = null)
	{
		for (var i = 0; i < IncomeCoinImages.Length; ++i) {
			IncomeCoinImages[i].color = color;
		}
		IncomeValue.SetValue(spend);
		IncomeAnim.Play(IncomeDownAnimState);
		if (null != icon) {
			IncomeDownSprite.sprite = icon;
		}
	}

	public void PlaySpecial(Int32 playerIndex)
	{
		IncomeAnim.Play(IncomeSpecialAnimState);
	}

	public void PlayUndetermined(Int32 playerIndex)
	{
		IncomeAnim.Play(IncomeUndeterminedAnimState);
	}
}
