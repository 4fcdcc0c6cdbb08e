/*
 * Carries the dice and its stock count for the dice detail window; Setup stores both, and the view
 * reads them during fade-in.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>サイコロ詳細 画面 の情報</summary>
	public class UiSceneDiceWindowViewModel : UiSceneViewModel
	{
		public UiSceneDiceWindowViewModel() {}

		/// <summary>表示するサイコロ</summary>
		public DiceData DiceData { get; private set; }
		
		/// <summary>表示するサイコロの所持数</summary>
		public int Stock { get; private set; }
		
		public void Setup(DiceData dice, int stock)
		{
			DiceData = dice;
			Stock = stock;
		}
	}
}
