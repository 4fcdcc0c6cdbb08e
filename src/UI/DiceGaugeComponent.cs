/*
 * Fills a dice gauge's tabs for one player from the battle simulation and picks each tab's colour,
 * icon and enabled look. UpdateIncomes makes two passes over MapWidth tabs. The first writes
 * income values to the main or sub row, and the second re-reads the simulation to choose a
 * background status and an icon. A main call (forSub false) resets and records the highest and
 * lowest income, and a later sub call reuses that highest value, so the main call is expected
 * first. SetGaugeVisible switches between the purchase layout and the avatar layout.
 */
namespace UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using Machikoro.Battle;

	/// <summary>
	/// 管理クラス.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class DiceGaugeComponent : EngineInitializeBehaviour
	{
		/// <summary>ダイスゲージ親.</summary>
		[HideInInspector]
		public BattleDiceGauge ParentDiceGauge;
		/// <summary>ゲージサイズ.</summary>
		public float  GaugeSize;
		/// <summary>ゲージスピード.</summary>
		public float  GaugeSpeed;
		/// <summary>ゲージスピード2.</summary>
		public float  GaugeSpeedTwo;
		/// <summary>1枚目のタブ.</summary>
		public GameObject IncomeTabRoot;
		/// <summary>2枚目のタブ.</summary>
		public GameObject IncomeTabSubRoot;
		/// <summary>その他のタブ.</summary>
		public GameObject OtherTabRoot;
		/// <summary>背景.</summary>
		public GameObject DiceBtnBG;
		/// <summary>ターン表示.</summary>
		public GameObject ArrowTurnLabel;
		/// <summary>ゲージ背景.</summary>
		public Image      GaugeBG;
		/// <summary>アバターの表示RootObject.</summary>
		public GameObject AvatarRoot;
		/// <summary>表示再表示ボタン.</summary>
		public GameObject ShowButton;
		/// <summary>プレイヤーCGイメージ.</summary>
		public Image      AvatarImage;
		/// <summary>比較ゲージか.</summary>
		public bool       IsCompareGauge;
		/// <summary>ノードタブ.</summary>
		public DiceGaugeTab[] TabList;

		/// <summary>設定コンテキスト.</summary>
		private BattleContext battleContext = null;

		/// <summary>購入モードかどうか.</summary>
		private bool isPurchaseMode;
		/// <summary>振ったダイスの数.</summary>
		private int diceNum;
		/// <summary>最高収益.</summary>
		private int highestIncome;
		/// <summary>最低収益.</summary>
		private int lowestIncome;

		/// <summary>表示減の設定.</summary>
		/// <param name="visible">表示するか.</param>
		/// <param name="isPurchase">購入モードか.</param>
		public void SetGaugeVisible(bool visible, bool isPurchase)
		{
			this.isPurchaseMode = isPurchase;

			this.gameObject.SetActive(visible);
			this.DiceBtnBG.SetActive(visible);
			// The turn arrow and sub tabs appear only in purchase mode and the avatar only outside
			// it; all of them hide when the gauge is hidden.
			this.ArrowTurnLabel.SetActive(visible && this.isPurchaseMode);
			if (this.IncomeTabSubRoot != null)
			{
				this.IncomeTabSubRoot.SetActive(visible && this.isPurchaseMode);
			}
			this.AvatarRoot.SetActive(visible && !this.isPurchaseMode);
		}

		/// <summary>表示ボタンの設定.</summary>
		/// <param name="set">表示.</param>
		public void SetShowButtonVisible(bool set)
		{
			this.ShowButton.SetActive(set);
		}

		/// <summary>タブのアニメーション再生.</summary>
		/// <param name="index">タブ番号.</param>
		public void PlayTabAnimation(int index)
		{
			this.TabList[index].PlayTabAnimation();
		}

		/// <summary>タブのアニメーション停止.</summary>
		/// <param name="index">タブ番号.</param>
		public void StopTabAnimation(int index)
		{
			this.TabList[index].StopTabAnimation();
		}

		/// <summary>全てのタブのアニメーションをループの途中でもリセット.</summary>
		public void ResetTabAnimation()
		{
			for (int i = 0; i < this.TabList.Length; i++)
			{
				this.TabList[i].ResetTabAnimation();
			}
		}

		/// <summary>収支情報を更新する.</summary>
		/// <param name="context">コンテキスト.</param>
		/// <param name="dicePlayer">ダイスを振っているプレイヤー.</param>
		/// <param name="viewPlayer">見られているであろうプレイヤー</param>
		/// <param name="diceNum">ダイス数.</param>
		/// <param name="forSub">なんか乗算で擬似的に表現してるやつ.</param>
		public void UpdateIncomes(BattleContext context, int dicePlayer, int viewPlayer, int diceNum, bool forSub)
		{
			this.battleContext = context;
			this.diceNum = diceNum;

			if (!forSub)
			{
				// Only the main pass resets the range; a sub call keeps the values from the last
				// main call.
				this.highestIncome = 0;
				this.lowestIncome = 0;
			}

			//キャラクター表示
			this.AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(context.Players[viewPlayer].AvatarImageId);

			//色変更
			int colorIndex = (int)context.Players[viewPlayer].PlayerColorIndex;
			Material[] materials = ParentDiceGauge.MaterialList;
			// The background material is chosen by the viewed player's colour index in the parent
			// gauge's material list.
			this.GaugeBG.material = materials[colorIndex];

			//シミュレーション
			for (int j = 0; j < battleContext.Settings.MapWidth; j++)
			{
				// Tab j is simulated with j + 1, so TabList needs at least MapWidth entries.
				DiceValueSimulation sim = battleContext.GetPlayerDiceSimulation(dicePlayer, viewPlayer, j + 1);

				//校正済みシミュレーションを取得
				DiceValueSimulation savedSim = battleContext.GetSavedPlayerDiceSimulation(dicePlayer, viewPlayer, j + 1);

				//収支表示
				if (!forSub)
				{
					// The saved simulation serves only as the old value, which lets a tab tell
					// whether its income changed.
					TabList[j].SetTabValue(sim.Income, savedSim.Income, this.IsCompareGauge);
				}
				else
				{
					//2人プレイ時は0/収支
					int subVal = battleContext.PlayerCount > 1 ? (sim.Income) : 0;
					// With a single player, both the sub value and its old value are 0.
					int oldSubVal = battleContext.PlayerCount > 1 ? (savedSim.Income) : 0;
					TabList[j].SetTabSubValue(subVal, oldSubVal, this.IsCompareGauge);
				}

				//単発の場合、
				//最高取得
				if (!forSub)
				{
					// highestIncome starts at 0 and only rises, so if every income is negative it
					// stays 0 and no tab gets the recommend icon; lowestIncome likewise never
					// rises above 0.
					if (this.highestIncome < sim.Income) { this.highestIncome = sim.Income; }
					if (this.lowestIncome > sim.Income) { this.lowestIncome = sim.Income; }
				}
			}

			//色の入れ替え
			for (int j = 0; j < battleContext.Settings.MapWidth; j++)
			{
				DiceValueSimulation sim = battleContext.GetPlayerDiceSimulation(dicePlayer, viewPlayer, j + 1);

				DiceGaugeTab.TabStatus bg = DiceGaugeTab.TabStatus.Normal;
				BattleDiceGauge.IconStatus icon = BattleDiceGauge.IconStatus.Normal;
				bool disabled = false;
				int income = sim.Income;

				//2人以上でなくて、subが入っていたら0とする.
				if (battleContext.PlayerCount == 1 && forSub)
				{
					income = 0;
				}

				//Disableチェック
				if (this.IsCompareGauge || this.diceNum == 0 || (this.diceNum == 1 && j < 6) || (this.diceNum == 2 && j != 0))
				{
					// This branch covers compare gauges, a dice count of 0, a count of 1 on tabs 0
					// to 5, and a count of 2 on every tab except the first. Every other case, such
					// as diceNum 1 on tab 7 or any tab with diceNum 3, falls through to disabled.
					bg = DiceGaugeTab.TabStatus.Normal;
				}
				else
				{
					disabled = true;
				}

				//シミュレーション具合で色を切り替え
				//打算か
				if (income > 0) { bg = DiceGaugeTab.TabStatus.Recommend; }
				else if (income < 0) { bg = DiceGaugeTab.TabStatus.Danger; }

				//状態
				if (sim.IsUndetermined) { icon = BattleDiceGauge.IconStatus.Hatena; }
				else if (sim.IsWarning || sim.IsBlockedAtivatingLandmark) { icon = BattleDiceGauge.IconStatus.Warning; }
				else if (this.isPurchaseMode)
				{
					//購入モード中
					icon = BattleDiceGauge.IconStatus.Normal;
				}
				else if (sim.IsReach)
				{
					// Reach is the only icon case that also replaces the background status; the
					// checks before it take priority.
					icon = BattleDiceGauge.IconStatus.Reach;
					bg = DiceGaugeTab.TabStatus.Reach;
				}
				else if (income == this.highestIncome && this.highestIncome != 0)
				{
					// Marks every tab tied for the highest positive income, so incomes 3, 5, 5
					// mark the last two; on a sub pass, highestIncome comes from the last main
					// call.
					icon = BattleDiceGauge.IconStatus.Recommend;
				}

				//対象は上の段のみ
				if (!forSub)
				{
					// Only the main row carries icons. The main pass also caches its status and
					// disabled flag for later animation restores, while a sub pass paints only the
					// sub background.
					TabList[j].SetIconState(icon);
				}
				TabList[j].SetTabState(bg, forSub, !forSub, false, disabled);
			}
		}
	}
}
