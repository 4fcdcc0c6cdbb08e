/*
 * Shows a floating coin-change number for one player, built from a copy of a prefab. UpdateInfo
 * adds each change to a running total and pops the number in: green above zero, red below, and
 * gold at zero once something has been shown. End animates the number back to its base position
 * and returns how long that takes. Update then hides it once its animation finishes. A negative
 * PlayerIndex turns Prepare, End and UpdateInfo into no-ops, and Prepare resets the total and
 * display before a new series of changes.
 */
namespace UI
{
	using UnityEngine;

	/// <summary>
	/// エフェクト管理.
	/// </summary>
	public class ChangeCoinList : EngineInitializeBehaviour
	{
		/// <summary>コイン増減表示PreFab.</summary>
		public GameObject CoinChangePrefab;

		/// <summary>表示されているコイン.</summary>
		private ImageFontValueRoot[] coinValues;
		/// <summary>表示プレイヤー.</summary>
		public int PlayerIndex;

		/// <summary>待ち状態か.</summary>
		private bool waitValues;

		/// <summary>表示は行われたか.</summary>
		private bool shows;

		/// <summary>増減表示.</summary>
		private int basePoint;
		/// <summary>表示位置.</summary>
		private int coinIndex;

		/// <summary>表示リスト.</summary>
		private readonly int LIST_COUNT = 1;

		/// <summary>
		/// Awake処理.
		/// </summary>
		private void Awake()
		{
			this.Setup();
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		private void Setup()
		{
			// Builds the displays only once; each entry point calls this, so whichever runs first
			// creates them and later calls reuse them.
			if (this.coinValues != null) { return; }

			this.coinValues = new ImageFontValueRoot[LIST_COUNT];

			for (int i = 0; i < LIST_COUNT; i++)
			{
				GameObject coinValue = EngineBehaviour.InstantiatePrefab(this.CoinChangePrefab, this.gameObject, false);
				this.coinValues[i] = coinValue.GetComponentInChildren<ImageFontValueRoot>(true);
				RectTransform coinRect = coinValue.GetComponentInChildren<RectTransform>(true);
				// The base location comes from the first RectTransform found under the copy, and
				// Prepare and End return the number to it.
				this.coinValues[i].BaseLocation = coinRect.localPosition;
			}
		}

		/// <summary>更新処理.</summary>
		protected override void Update()
		{
			base.Update();

			// The flag is cleared, then set again for each display that is still active. Polling
			// therefore continues only while a number is on screen; once the last one finishes and
			// is hidden, the next frame stops checking.
			if (!this.waitValues) { return; }
			this.waitValues = false;
			this.Setup();

			for (int i = 0; i < this.coinValues.Length; i++)
			{
				if (!this.coinValues[i].gameObject.activeInHierarchy) { continue; }

				this.waitValues = true;
				if (this.coinValues[i].IsAnimationDone())
				{
					this.coinValues[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>初期化処理.</summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.Setup();

			for (int i = 0; i < this.coinValues.Length; i++)
			{
				this.coinValues[i].gameObject.SetActive(false);
			}
		}

		/// <summary>表示準備.</summary>
		/// <returns>成否.</returns>
		public bool Prepare()
		{
			if (this.PlayerIndex < 0) { return false; }

			// Clears the display state so the next UpdateInfo starts a fresh total.
			this.shows = false;
			this.waitValues = false;
			this.coinIndex = 0;
			this.Setup();

			for (int i = 0; i < this.coinValues.Length; i++)
			{
				this.coinValues[i].gameObject.SetActive(false);
				this.coinValues[i].SetPosition(this.coinValues[i].BaseLocation);
				this.coinValues[i].SetAlpha(1f);
			}

			this.basePoint = 0;

			return true;
		}

		/// <summary>終了処理.</summary>
		/// <returns>終了に掛かる時間.</returns>
		public float End()
		{
			if (this.PlayerIndex < 0) { return 0f; }
			// No net change was accumulated and nothing is shown, so there is nothing to animate
			// out and the caller waits 0 seconds.
			if (this.basePoint == 0 && !this.shows) { return 0f; }

			//最大値がどんだけかかるか
			float maxTime = 0.5f;

			RectTransform rect = this.gameObject.GetComponentInChildren<RectTransform>(true);
			// Makes Update watch the move animation and hide each display once it is done.
			this.waitValues = true;
			this.coinIndex = 0;
			this.Setup();

			for (int i = 0; i < this.coinValues.Length; i++)
			{
				if (this.coinValues[i].gameObject.activeInHierarchy)
				{
					// Sets the final total with no counting time while the number moves back to
					// its base location over maxTime.
					this.coinValues[i].SetValue(this.basePoint, 0f);
					this.coinValues[i].SetTransAnim(this.coinValues[i].BaseLocation, maxTime);
				}
			}

			this.basePoint = 0;
			this.shows = false;

			// Callers wait 0.5 seconds when something was shown, and 0 after either early exit.
			return maxTime;
		}

		/// <summary>差分情報を受け取り表示させる.</summary>
		/// <param name="changeCoins">増減.</param>
		/// <param name="time">アニメ完了までの時間.</param>
		/// <returns>動作したかどうか.</returns>
		public bool UpdateInfo(int changeCoins, float time)
		{
			if (this.PlayerIndex < 0) { return false; }

			this.Setup();
			// Changes accumulate: +3 then -1 leaves basePoint at 2, which is shown in green.
			this.basePoint += changeCoins;

			//表示
			if (this.basePoint != 0 || this.shows)
			{
				// shows stays true once any nonzero total has been displayed, so a later return to
				// zero, as with +3 then -3, is still shown as a gold 0 instead of being skipped.
				this.shows |= this.basePoint != 0;
				if (!this.shows) { return false; }

				if (this.coinIndex >= this.coinValues.Length)
				{
					// Wraps the display index back to the first entry once it passes the last one.
					this.coinIndex = 0;
				}

				this.coinValues[this.coinIndex].gameObject.SetActive(true);
				if (this.basePoint == 0)
				{
					this.coinValues[this.coinIndex].SetSpriteList("Num0_gold");
				}
				else if (this.basePoint > 0)
				{
					this.coinValues[this.coinIndex].SetSpriteList("Num0_green");
				}
				else
				{
					this.coinValues[this.coinIndex].SetSpriteList("Num0_red");
				}

				// Stops Update from hiding this display while it pops; End sets the flag again.
				this.waitValues = false;

				//動かなくてボワンする
				float maxScale = 1.5f;
				float maxTime = 0.25f;
				this.coinValues[this.coinIndex].SetAlpha(1f);
				this.coinValues[this.coinIndex].SetPosition(this.coinValues[this.coinIndex].BaseLocation);
				this.coinValues[this.coinIndex].ShowsPlusSign = true;
				// Sets 0 with no time, then the total with the given time, so each update starts
				// the number from 0.
				this.coinValues[this.coinIndex].SetValue(0, 0f);
				this.coinValues[this.coinIndex].SetValue(this.basePoint, time);
				this.coinValues[this.coinIndex].PlayScaleAnim(maxScale, maxTime, 0f);
			}
			// Also returns true when the total is zero and nothing has been shown yet.
			return true;
		}
	}
}
