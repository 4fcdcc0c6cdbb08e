/*
 * Draws one tab of the dice gauge: its income numbers, background and line sprites, and icon,
 * along with the Up, Down and Reset animator triggers. SetTabState maps a status and the tab's
 * position (first, last or middle) to indices in the parent gauge's sprite list, and can cache
 * that status and the disabled flag. The play, stop and reset animation methods repaint the cached
 * state with highlight on or off. The cached colours therefore come from the last caching call.
 * TabIndex, ParentDiceGauge and ParentGauge are hidden from the inspector and must be assigned
 * before SetTabState runs.
 */
namespace UI
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// ダイスゲージのタブ.
	/// </summary>
	public class DiceGaugeTab : EngineInitializeBehaviour
	{
		/// <summary>タブ状態.</summary>
		public enum TabStatus
		{
			/// <summary>通常.</summary>
			Normal = 0,
			/// <summary>危険.</summary>
			Danger,
			/// <summary>リーチ.</summary>
			Reach,
			/// <summary>お勧め.</summary>
			Recommend,
		}

		#region MeterTab
		/// <summary>
		/// Full-path hashes of the idle states; ResetTabAnimation compares the current state with
		/// them, and the layer names give the layer index to read.
		/// </summary>
		private readonly int IdolStateNameOfMeterTabAnim = Animator.StringToHash("Base.BattleDiseGageTabIdle");
		private readonly string BaseLayerNameOfMeterTabAnim = "Base";

		private readonly int IdolStateNameOfMeterNumberAnim = Animator.StringToHash("Base.BattleDiseGageNumberIdle");
		private readonly string BaseLayerNameOfMeterNumberAnim = "Base";
		#endregion MeterTab

		#region Private Members
		/// <summary>
		/// tabStatus is the status painted last; cachedStatus and cachedDisable hold the last state
		/// painted with caching on, which the animation methods restore.
		/// </summary>
		private TabStatus tabStatus;
		private TabStatus cachedStatus;
		private bool cachedDisable;
		#endregion Private Members

		#region Public Member

		/// <summary>タブIndex.</summary>
		[HideInInspector]
		public int TabIndex;

		/// <summary>
		/// ダイスゲージ親.
		/// </summary>
		[HideInInspector]
		public BattleDiceGauge ParentDiceGauge;
		/// <summary> タブ親.</summary>
		[HideInInspector]
		public DiceGaugeComponent ParentGauge;
		/// <summary>タブの中の数字.</summary>
		public ImageFontValueRoot TabIncome;
		/// <summary>タブの収入UI背景.</summary>
		public Image  TabIncomeBG;
		/// <summary>王益のタブのUIAnimator.</summary>
		public Animator TabIncomeAnimator;
		/// <summary>タブ2の数字.</summary>
		public ImageFontValueRoot TabIncomeSub;
		/// <summary>タブ2の収入UI背景.</summary>
		public Image  TabIncomeSubBG;
		/// <summary>タブ2のUIAnimator.</summary>
		public Animator TabIncomeSubAnimator;
		/// <summary>タブのゲージ部分.</summary>
		public Image  GaugeBGImage;
		/// <summary>タブのゲージ部分のAnimator.</summary>
		public Animator GaugeAnimator;
		/// <summary>タブのゲージの数字.</summary>
		public Image  GaugeNumImage;
		/// <summary>タブゲージのアイコン.</summary>
		public Image  GaugeIconImage;

		/// <summary>タブのステータス.</summary>
		public TabStatus Status
		{
			get { return this.tabStatus; }
		}

		/// <summary>タブのキャッシュステータス.</summary>
		public TabStatus CachedStatus
		{
			get { return this.cachedStatus; }
		}
		#endregion Public Member

		#region Public Methods
		public void PlayTabAnimation()
		{
			// Raises the tab and repaints the cached state with highlight on, so the line sprite
			// switches to its highlighted variant; an inactive animator skips both steps.
			if (this.TabIncomeAnimator.isActiveAndEnabled)
			{
				this.TabIncomeAnimator.SetTrigger(AnimationStateNameHash_Up);
				//見えなくなった時にアニメーションが再生されている可能性があるので、
				//色のTabStatus情報も復元する
				//BoardNodeButtonからのみ呼ばれるようになっているボタン有効化名ものをつかう
				this.SetTabState(this.cachedStatus, false, false, true, this.cachedDisable);
			}

			if (this.GaugeAnimator != null && this.GaugeAnimator.isActiveAndEnabled)
			{
				this.GaugeAnimator.SetTrigger(AnimationStateNameHash_Up);
			}
		}

		public void StopTabAnimation()
		{
			if (this.TabIncomeAnimator.isActiveAndEnabled)
			{
				// Lowers the tab and repaints the cached state without highlight.
				this.TabIncomeAnimator.SetTrigger(AnimationStateNameHash_Down);
				//見えなくなった時にアニメーションが再生されている可能性があるので、
				//色のTabStatus情報も復元する
				//BoardNodeButtonからのみ呼ばれるようになっているボタン有効化名ものをつかう
				this.SetTabState(this.cachedStatus, false, false, false, this.cachedDisable);
			}

			if (this.GaugeAnimator != null && this.GaugeAnimator.isActiveAndEnabled)
			{
				this.GaugeAnimator.SetTrigger(AnimationStateNameHash_Down);
			}
		}

		/// <summary>全てのタブのアニメーションをループの途中でもリセット.</summary>
		public void ResetTabAnimation()
		{
			Animator animator = this.TabIncomeAnimator;
			// The layer index is looked up before the active check; it is used to read the current
			// state.
			int layerNum = animator.GetLayerIndex(this.BaseLayerNameOfMeterTabAnim);
			if (animator.isActiveAndEnabled)
			{
				// Only a tab that is not idle is reset and repainted, so repeated calls don't
				// retrigger tabs that are already at rest.
				if (animator.GetCurrentAnimatorStateInfo(layerNum).fullPathHash != this.IdolStateNameOfMeterTabAnim)
				{
					animator.SetTrigger(AnimationStateNameHash_Reset);
					this.SetTabState(this.cachedStatus, false, false, false, this.cachedDisable);
				}
			}

			// Tabs without a gauge animator stop after handling the income animator.
			if (this.GaugeAnimator == null)
			{
				return;
			}
			animator = this.GaugeAnimator;
			layerNum = animator.GetLayerIndex(this.BaseLayerNameOfMeterNumberAnim);
			if (animator.isActiveAndEnabled)
			{
				if (animator.GetCurrentAnimatorStateInfo(layerNum).fullPathHash != this.IdolStateNameOfMeterNumberAnim)
				{
					animator.SetTrigger(AnimationStateNameHash_Reset);
				}
			}
		}

		public void SetTabValue(int income, int oldIncome, bool forceShow)
		{
			this.TabIncome.SetValue(income, 0);
			// A zero income keeps its background visible only when forceShow is set, which the
			// component passes for compare gauges.
			this.TabIncomeBG.gameObject.SetActive(income != 0 || forceShow);
			if (this.TabIncomeAnimator.isActiveAndEnabled)
			{
				// A value that differs from the old one plays the loop animation and an unchanged
				// one plays idle; income 4 with old 2 loops, while 3 with 3 idles.
				if (income != oldIncome)
				{
					this.TabIncomeAnimator.Play(AnimationNameHash_BattleDiceGaugeTabLoop);
				}
				else
				{
					this.TabIncomeAnimator.Play(AnimationNameHash_BattleDiceGaugeTabIdle);
				}
			}
		}

		public void SetTabSubValue(int income, int oldIncome, bool forceShow)
		{
			// Tabs built without a sub number ignore sub values.
			if (this.TabIncomeSub == null)
			{
				return;
			}

			this.TabIncomeSub.SetValue(income, 0);
			this.TabIncomeSubBG.gameObject.SetActive(income != 0 || forceShow);
			if (this.TabIncomeSubAnimator != null && this.TabIncomeSubAnimator.isActiveAndEnabled)
			{
				if (income != oldIncome)
				{
					this.TabIncomeSubAnimator.Play(AnimationNameHash_BattleDiceGaugeTabLoop);
				}
				else
				{
					this.TabIncomeSubAnimator.Play(AnimationNameHash_BattleDiceGaugeTabIdle);
				}
			}
		}

		public void SetTabState(TabStatus status, bool subOnly, bool cacheStatus, bool hiLight, bool disabled)
		{
			if (cacheStatus)
			{
				this.cachedStatus = status;
				this.cachedDisable = disabled;
			}

			// Adding lv to an enum value takes the highlighted sprite from the entry right after
			// each _l, _r or _m sprite, so Normal_l + 1 is the highlighted left line.
			int lv = hiLight ? 1 : 0;

			BattleDiceGauge.Sprites bgId = BattleDiceGauge.Sprites.Normal_tab;
			BattleDiceGauge.Sprites bgIdLow = BattleDiceGauge.Sprites.Normal_tab_under;
			BattleDiceGauge.Sprites bgIdLine = BattleDiceGauge.Sprites.Normal_l;
			// Recorded before painting, so Status reflects the latest call whether or not it was
			// cached.
			this.tabStatus = status;

			// Each status picks its tab sprites and a line sprite by position: TabIndex 0 takes
			// the left end, the last index in the parent's TabList takes the right end, and any
			// other index takes the middle. A single-tab list takes the left end.
			switch (status)
			{
				case TabStatus.Normal:
					bgId = BattleDiceGauge.Sprites.Normal_tab;
					bgIdLow = BattleDiceGauge.Sprites.Normal_tab_under;
					if (this.TabIndex == 0)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Normal_l + lv);
					}
					else if (this.TabIndex == this.ParentGauge.TabList.Length - 1)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Normal_r + lv);
					}
					else
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Normal_m + lv);
					}
					break;
				case TabStatus.Reach:
					bgId = BattleDiceGauge.Sprites.Reach_tab;
					bgIdLow = BattleDiceGauge.Sprites.Reach_tab_under;
					if (this.TabIndex == 0)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Reach_l + lv);
					}
					else if (this.TabIndex == this.ParentGauge.TabList.Length - 1)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Reach_r + lv);
					}
					else
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Reach_m + lv);
					}
					break;
				case TabStatus.Danger:
					bgId = BattleDiceGauge.Sprites.Danger_tab;
					bgIdLow = BattleDiceGauge.Sprites.Danger_tab_under;
					if (this.TabIndex == 0)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Danger_l + lv);
					}
					else if (this.TabIndex == this.ParentGauge.TabList.Length - 1)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Danger_r + lv);
					}
					else
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Danger_m + lv);
					}
					break;
				case TabStatus.Recommend:
					bgId = BattleDiceGauge.Sprites.Recommend_tab;
					bgIdLow = BattleDiceGauge.Sprites.Recommend_tab_under;
					if (this.TabIndex == 0)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Recommend_l + lv);
					}
					else if (this.TabIndex == this.ParentGauge.TabList.Length - 1)
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Recommend_r + lv);
					}
					else
					{
						bgIdLine = (BattleDiceGauge.Sprites)((int)BattleDiceGauge.Sprites.Recommend_m + lv);
					}
					break;
			}

			// Disabled replaces only the line sprite, without a highlight variant, and keeps the
			// status-coloured tab backgrounds.
			if (disabled)
			{
				if (this.TabIndex == 0)
				{
					bgIdLine = BattleDiceGauge.Sprites.Disable_l;
				}
				else if (this.TabIndex == this.ParentGauge.TabList.Length - 1)
				{
					bgIdLine = BattleDiceGauge.Sprites.Disable_r;
				}
				else
				{
					bgIdLine = BattleDiceGauge.Sprites.Disable_m;
				}
			}

			if (!subOnly)
			{
				// Without a sub background, the main background uses the lower-tab sprite.
				if (this.TabIncomeSubBG == null) { bgId = bgIdLow; }
				this.TabIncomeBG.overrideSprite = this.ParentDiceGauge.SpriteList[(int)bgId];

				if (this.GaugeBGImage != null)
				{
					// The line sprite is applied only when the tab has a gauge image.
					this.GaugeBGImage.overrideSprite = this.ParentDiceGauge.SpriteList[(int)bgIdLine];
				}
			}
			else
			{
				// A sub-only call paints just the sub background, with the lower-tab sprite.
				if (this.TabIncomeSubBG != null)
				{
					this.TabIncomeSubBG.overrideSprite = this.ParentDiceGauge.SpriteList[(int)bgIdLow];
				}
			}
		}

		public void SetIconState(BattleDiceGauge.IconStatus status)
		{
			if (this.GaugeIconImage == null) { return; }

			// Normal hides the icon instead of assigning a sprite.
			if (status == BattleDiceGauge.IconStatus.Normal)
			{
				this.GaugeIconImage.gameObject.SetActive(false);
				return;
			}

			// Starts as Icon_Danger, and a status not matched by the switch keeps it.
			BattleDiceGauge.Sprites src = BattleDiceGauge.Sprites.Icon_Danger;
			this.GaugeIconImage.gameObject.SetActive(true);
			switch (status)
			{
				case BattleDiceGauge.IconStatus.Danger:
					src = BattleDiceGauge.Sprites.Icon_Danger;
					break;
				case BattleDiceGauge.IconStatus.Reach:
					src = BattleDiceGauge.Sprites.Icon_Reach;
					break;
				case BattleDiceGauge.IconStatus.Recommend:
					src = BattleDiceGauge.Sprites.Icon_Recommend;
					break;
				case BattleDiceGauge.IconStatus.Warning:
					src = BattleDiceGauge.Sprites.Icon_Warning;
					break;
				case BattleDiceGauge.IconStatus.Hatena:
					src = BattleDiceGauge.Sprites.Icon_Hatena;
					break;
			}
			this.GaugeIconImage.overrideSprite = this.ParentDiceGauge.SpriteList[(int)src];
		}
		#endregion Public Methods

		#region Animation CRC Hash
		/// <summary>
		/// Hashes for Play, which use full state paths, and for SetTrigger, which use trigger
		/// names, are computed once and shared by all tabs.
		/// </summary>
		private static readonly int AnimationNameHash_BattleDiceGaugeTabLoop
			= UnityEngine.Animator.StringToHash("Base Layer.BattleDiceGaugeTabLoop");

		private static readonly int AnimationNameHash_BattleDiceGaugeTabIdle
			= UnityEngine.Animator.StringToHash("Base Layer.BattleDiceGaugeTabIdle");

		private static readonly int AnimationStateNameHash_Up
			= UnityEngine.Animator.StringToHash("Up");

		private static readonly int AnimationStateNameHash_Down
			= UnityEngine.Animator.StringToHash("Down");

		private static readonly int AnimationStateNameHash_Reset
			= UnityEngine.Animator.StringToHash("Reset");
		#endregion
	}
}
