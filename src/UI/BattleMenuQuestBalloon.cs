/*
 * Cycles the balloon text through a list of strings. SetActive(true) restarts from the first
 * entry. Update then steps through ChangeStart and Changing, writes the current string, and waits
 * five seconds of game time in Viewing before advancing, wrapping to the start after the last
 * entry. A list with one entry is written once and never changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// ミッション選択時の吹き出し
	/// </summary>
	public class BattleMenuQuestBalloon : EngineBehaviour
	{
		public Text Text;																							// 吹き出し名ーテキスト
		public Animator Animator;																					// アニメーター

		private enum State																							// 状態
		{
			None = 0,
			Viewing,
			ChangeStart,
			Changing,
		}
		private State currentState;

		private List<string> textList;																				// 吹き出し名ー文言リスト

		private int textIndex;																						// テキストインデックス
		private float waitTime;																						// 待ち時間

		/// <summary>
		/// 情報設定
		/// </summary>
		/// <param name="textList">Text list.</param>
		public void SetInfo(List<string> textList)
		{
			this.textList = textList;
		}

		/// <summary>
		/// アクティブ設定
		/// </summary>
		/// <param name="isActive">If set to <c>true</c> is active.</param>
		public void SetActive(bool isActive)
		{
			this.gameObject.SetActive(isActive);
			if (isActive)
			{
				this.textIndex = 0;
				// Starting from ChangeStart means the first text is written by later Update calls
				// rather than here.
				this.currentState = State.ChangeStart;
			}
			else
			{
				this.currentState = State.None;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			// 状態更新
			switch (this.currentState)
			{
				case State.None:
				break;
				case State.Viewing:
				if (this.textList == null)
				{
					break;
				}
				// A null list or one with a single entry keeps the current text, and waitTime is
				// not counted down.
				if (this.textList.Count <= 1)
				{
					break;
				}
				if (this.waitTime > 0.0f)
				{
					this.waitTime -= Engine.GameDeltaTime;
				}
				else
				{
					// The index wraps: with three entries it goes 0, 1, 2, 0.
					this.textIndex ++;
					if (this.textIndex >= this.textList.Count)
					{
						this.textIndex = 0;
					}
					this.currentState = State.ChangeStart;
				}
				break;
				case State.ChangeStart:
				this.currentState = State.Changing;
				break;
				case State.Changing:
				 // テキスト
				if (this.textList != null && this.textList.Count > this.textIndex)
				{
					SetText(this.textList[this.textIndex]);
				}
				// 表示時間設定
				this.waitTime = 5.0f;
				// 切り替え終了
				this.currentState = State.Viewing;
				break;
				default:
				break;
			}
		}

		/// <summary>
		/// テキストを設定
		/// </summary>
		/// <param name="text">Text.</param>
		private void SetText(string text)
		{
			// テキスト
			if (Text != null)
			{
				Text.text = text;
			}
		}
	}
}
