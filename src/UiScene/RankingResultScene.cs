/*
 * Shows the player's or team's result for the previous ranking period and chains effect scenes
 * around it. The view model's Setup reads the last ranking rather than the current one, plus the
 * next league, and looks up the league and rank data. The view's FadeIn opens the result menu and
 * stacks the ranking result effect scene. Tick waits for that scene to leave the stack, stacks the
 * promotion or demotion scene if the league changes, and waits again. It then enters Wait, the
 * only state that accepts clicks, where OK or a back action closes the menu.
 */
using UnityEngine;

namespace UiScene
{
	public class RankingResultViewModel: UiSceneViewModel
	{
		public ulong							RankingId			{ get; private set; }
		public Machikoro.RankingType			RankingType			{ get; private set; }
		public Machikoro.RankingLeagueType		RankingLeague		{ get; private set; }
		public int								RankingPlacement	{ get; private set; }
		public Machikoro.RankingLeagueType		RankingLeagueNext	{ get; private set; }
		public Machikoro.RankingLeagueData		RankingLeagueData	{ get; private set; }
		public Machikoro.RankingRankData		RankingRankData		{ get; private set; }

		public bool								IsMenuComplete		{ get; private set; }			// アニメーション終了

		public void SetMenuComplete()
		{
			IsMenuComplete = true;
		}

		/// <summary>
		/// The ranking id is the client's previous ranking id, and league and placement come from
		/// the last ranking of the player or team. For any other ranking type they keep their
		/// earlier values going into the database lookups.
		/// </summary>
		public void Setup(Machikoro.RankingType rankingType)
		{
			Machikoro.MachikoroViewModel machiViewModel = Machikoro.MachikoroClient.ViewModel;
			Machikoro.PlayerProfileViewModel profileViewModel = machiViewModel.PlayerProfile;

			this.RankingId = machiViewModel.PrevRankingId;
			this.RankingType = rankingType;

			// 1日分のランキング情報を入手し表示していく
			// この時点では最新ランキング情報を取得することはない
			switch(rankingType)
			{
			case Machikoro.RankingType.Individual:
				{
					Machikoro.PlayerRankingViewModel last = machiViewModel.RankingIndividualLast;
					Machikoro.PlayerRankingViewModel current = machiViewModel.RankingIndividual;

					// 現在のランキング情報ではなく、最終ランキング情報を利用する
					Machikoro.RankingLeagueType leagueTypeNext = machiViewModel.RankingLeagueMotion.NextSingleLeague;
					this.RankingLeague = last.MyPlayer.Ranking.League;
					this.RankingPlacement = last.MyPlayer.Ranking.Rank;
					this.RankingLeagueNext = leagueTypeNext;
				}
				break;

			case Machikoro.RankingType.Team:
				{
					Machikoro.TeamRankingViewModel last = machiViewModel.RankingTeamLast;
					Machikoro.TeamRankingViewModel current = machiViewModel.RankingTeam;

					// 現在のランキング情報ではなく、最終ランキング情報を利用する
					Machikoro.RankingLeagueType leagueTypeNext = machiViewModel.RankingLeagueMotion.NextTeamLeague;
					this.RankingLeague = last.MyTeam.Ranking.League;
					this.RankingPlacement = last.MyTeam.Ranking.Rank;
					this.RankingLeagueNext = leagueTypeNext;
				}
				break;
			}

			// Rank data is chosen by placement within the league data. The home menu's result
			// production is initialised here and again in the effect scene's FadeIn.
			this.RankingLeagueData = ResourceManager.RankingDatabase.GetRankingLeagueData(this.RankingId, this.RankingType, this.RankingLeague);
			this.RankingRankData = this.RankingLeagueData.GetRakingRankData(this.RankingPlacement);
			EngineSingleton<UIManager>.Instance.GetHomeMenuUi().RankingResultProduction.Init(this.RankingType, this.RankingLeague, this.RankingPlacement);

			this.IsMenuComplete = false;
		}
	}

	public class RankingResultView : AppUiSceneView
	{
		private enum State
		{
			None,
			ViewRankingResult,
			ViewRankUpResult,
			Wait,
			End,
		}

		public RankingResultViewModel	viewModel;
		private UI.HomeMenuUi			topMenu;
		private State					currentState;
		private bool					waitClose;
		private float					waitTimer;

		protected override bool Init(bool isFirstFrame)
		{
			topMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			viewModel = this.GetViewModel<RankingResultViewModel>();

			currentState = State.None;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// ランキングポップアップメニュー
			if(topMenu == null || topMenu.RankingResultMenuRoot == null)
			{
				// Without the home menu or its result menu, FadeIn leaves straight away and parks
				// in End, and FadeOut then finishes on its first call.
				OnBack();
				currentState = State.End;
				return true;
			}

			// The menu is shown and filled before the effect scene is stacked, so it is already in
			// place when the effect finishes.
			topMenu.RankingResultMenuRoot.ShowMenu();
			topMenu.RankingResultMenuRoot.StartRankingResult(viewModel.RankingType, viewModel.RankingLeague, viewModel.RankingPlacement, viewModel.RankingRankData);
			topMenu.RankingResultMenuRoot.Wait();

			// 演出
			StartViewRankingResult();
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			UI.GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			UI.CommonMenuUi commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if(commonMenuUi != null)
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
				commonMenuUi.TitleMenuRoot.HideMenu(true);
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			// Unlike the other views, Tick does not call base.Tick; it only advances the two
			// waiting states, and only while this is the top scene.
			if(IsTopScene == false)
			{
				return;
			}

			switch(currentState)
			{
			case State.ViewRankingResult:
				ExecViewRankingResult();
				break;

			case State.ViewRankUpResult:
				ExecViewRankUpResult();
				break;

			case State.Wait:
				break;

			case State.End:
				break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if(topMenu == null || topMenu.RankingResultMenuRoot == null)
			{
				return true;
			}

			if(isFirstFrame)
			{
				// The first call starts the close animation; later calls poll it and mark the view
				// model complete only after it stops.
				topMenu.RankingResultMenuRoot.StartClose();
				return false;
			}

			// アニメーション終了待ち
			if(topMenu.RankingResultMenuRoot.IsPlayingAnimation())
			{
				return false;
			}

			viewModel.SetMenuComplete();
			return true;
		}

		public override void Uninit()
		{
			// ランキング結果Ｕｉを停止
			if(topMenu != null && topMenu.RankingResultMenuRoot != null)
			{
				topMenu.RankingResultMenuRoot.HideMenu();
			}
		}

		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			// Clicks return false while a card detail popup exists and is not complete, and also
			// until the result sequence has reached Wait.
			UI.CardDetailPopup cardPopup = EngineSingleton<UIManager>.Instance.GetBuildingWindow();

			if(cardPopup != null)
			{
				// カード詳細ポップアップがアクティブを待つ
				if(cardPopup.IsMenuComplete == false)
				{
					return false;
				}
			}

			// データチェック（演出処理または表示が完了するまで）
			if(currentState != State.Wait)
			{
				return false;
			}

			// A back action is treated exactly like the OK button.
			if(Terminalback())
			{
				// okボタン処理を実行する
				OkButton();
				return true;
			}

			switch(buttonPressed.ButtonID)
			{
			case UI.EButtonID.Ranking_Result_OK:
				{
					OkButton();
					return true;
				}

			// Opens the card detail popup for the pressed building entry; if the button has no
			// BuildingListButton, the popup opens without a new card being set.
			case UI.EButtonID.Building_Type:
				{
					if(cardPopup != null)
					{
						cardPopup.ShowMenu(UI.CardDetailBase.SoundMode.Anytime);

						UI.BuildingListButton cardListButton = buttonPressed.GetComponent<UI.BuildingListButton>();
						if(cardListButton != null)
						{
							cardPopup.SetCard(cardListButton.GetCard(), false);
						}
					}
					return true;
				}

			case UI.EButtonID.Mission_ItemIcon:
				{
					UI.RankingRewardListItemIcon itemIcon = buttonPressed.GetComponent<UI.RankingRewardListItemIcon>();
					if(itemIcon != null && itemIcon.ItemData != null)
					{
						// A flag item's id is turned into a flag id with FlagIdToId and opens the
						// player title detail window. An item opens the item detail window with
						// its id and count. Both windows are created over this scene's SceneId.
						// Other item types or a missing flag record do nothing but still return
						// true.
						if(itemIcon.ItemData.item_type == Machikoro.ItemType.Flag)
						{
							AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f);

							Machikoro.FlagData flagData = ResourceManager.FlagDatabase.GetData(itemIcon.ItemData.id);
							if(flagData != null)
							{
								int flagUuid = Machikoro.FlagTypeUtils.FlagIdToId(flagData.Type, itemIcon.ItemData.id);

								// ポップアップウィンドウの設定
								PlayerTitleDetailWindowViewModel messageWindowViewModel = GetViewModel<PlayerTitleDetailWindowViewModel>((int)UiSceneId.PlayerTitleDetailWindow);
								messageWindowViewModel.Setup(flagUuid);

								// ポップアップウィンドウのオープン
								EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PlayerTitleDetailWindow, SceneId, false);
							}
						}
						else
						if(itemIcon.ItemData.item_type == Machikoro.ItemType.Item)
						{
							AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f);

							UiSceneItemDetaileWindowViewModel messageWindowViewModel = GetViewModel<UiSceneItemDetaileWindowViewModel>((int)UiSceneId.ItemDetaileWindow);
							messageWindowViewModel.Setup(itemIcon.ItemData.id, itemIcon.ItemData.num);

							EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ItemDetaileWindow, SceneId, false);
						}
					}
				}
				return true;
			}
			return false;
		}

		private void OkButton()
		{
			topMenu.RankingResultMenuRoot.StartClose();
			waitClose = true;
			waitTimer = 0.25f;
			OnBack();
		}

		/** ランキング結果演出を行う */
		private void ExecViewRankingResult()
		{
			// 演出が完了するまで待つ
			if(EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.RankingResultEffect) == false)
			{
				// ランキングの昇格降格を行わない場合
				if(IsPlayLeaguePromotion() == false)
				{
					// 演出終了
					currentState = State.Wait;
					// Once the effect scene has left the stack, a result with no league change
					// ends the sequence here; otherwise the promotion scene is stacked next.
					return;
				}

				// 昇格降格演出を行う
				StartPlayLeaguePromotion();
			}
		}

		/** ランキング昇格降格演出を行う */
		private void ExecViewRankUpResult()
		{
			// 演出が完了するまで待つ
			if(EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.RankingPromotionDemotion) == false)
			{
				// ランキングメニューが出現する
				currentState = State.Wait;
				// Reached only after the promotion or demotion scene has left the stack; until
				// then each Tick does nothing.
				return;
			}
		}

		/** ランキング結果演出開始 */
		private void StartViewRankingResult()
		{
			RankingResultEffectViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<RankingResultEffectViewModel>((int)UiSceneId.RankingResultEffect);
			viewModel.Setup(this.viewModel.RankingType, this.viewModel.RankingLeague, this.viewModel.RankingPlacement);
			// The view model is set up before the scene is created, and the scene is placed over
			// whichever scene is on top at that moment.
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.RankingResultEffect, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);

			currentState = State.ViewRankingResult;
		}
		/** リーグ昇格降格演出が発生するかチェックする */
		private bool IsPlayLeaguePromotion()
		{
			// A promotion plays only when both leagues are known and differ. For example, equal
			// leagues, or None on either side, give false and the menu goes straight to Wait.
			bool isPlayLeaguePromotion = (viewModel.RankingLeague != viewModel.RankingLeagueNext) && (viewModel.RankingLeague != Machikoro.RankingLeagueType.None) && (viewModel.RankingLeagueNext != Machikoro.RankingLeagueType.None);
			return isPlayLeaguePromotion;
		}

		/** ランキング昇格降格演出開始 */
		private void StartPlayLeaguePromotion()
		{
			// The old league is this result's league and the new one is RankingLeagueNext;
			// ViewRankUpResult then waits for this scene to leave the stack.
			RankingPromotionDemotionViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<RankingPromotionDemotionViewModel>((int)UiSceneId.RankingPromotionDemotion);
			viewModel.Setup(this.viewModel.RankingType, this.viewModel.RankingLeague, this.viewModel.RankingLeagueNext);
			EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.RankingPromotionDemotion, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
			currentState = State.ViewRankUpResult;
		}
	}
}
