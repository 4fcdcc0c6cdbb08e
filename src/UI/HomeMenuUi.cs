/*
 * Builds and holds the home screen's menu and window objects. A caller starts CreateObjectRoutine,
 * and the coroutine instantiates each prefab field in a fixed order, one per frame. For each one
 * it looks up the root component, registers its buttons, puts the menu into its hidden state and
 * publishes it through a read-only property. Hide sends every menu that exists back to its hidden
 * state. Reset, run from OnLevelWasLoaded, hides the menus and then sets most of the properties
 * back to null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class HomeMenuUi : EngineInitializeBehaviour
	{
		/// <summary>
		/// Prefab fields are assigned in the Inspector; each is paired with a property below that
		/// CreateObject fills from the instantiated copy.
		/// </summary>
		public GameObject FooterMenuPrefab;
		public GameObject MailMenuPrefab;
		public GameObject MailContentsPrefab;
		public GameObject MailPresentPrefab;
		public GameObject MissionMenuPrefab;
		public GameObject EditCommentPrefab;
		public GameObject OverMaxCardNumMenuPrefab;
		public GameObject InOtherTownMenuPrefab;
		public GameObject RankingResultPrefab;

		public GameObject AvatarGetInfoPrefab;
		public GameObject AvatarWindowPrefab;

		public GameObject MachiEditPrefab;

		public GameObject FriendMenuPrefeb;
		public GameObject FriendSearchMenuPrefab;

		public GameObject TownCommentPlatePrefeb;

		public GameObject RankingResultProductionPrefab;

		public GameObject RankingPromotionDemotionPrefab;

		public GameObject HelpCardSelectBGPrefab;

		public GameObject GachaListWindowPrefab;

		public GameObject BoxGachaListWindowPrefab;

		public GameObject RankingMenuRootPrefab;

		public GameObject PassportStatusPrefab;

		public GameObject PassportDetailWindowPrefab;

		public GameObject PlayerTitleSelectPrefab;

		public GameObject ShopBoxExtensionWindowPrefab;

		public GameObject ViolationReportWindowPrefab;

		public GameObject TownClockPrefab;

		public GameObject RankingRewardPurefab;

		public GameObject ItemBoxMenuPrefab;

		public GameObject PresentListMenuPrefab;

		/// <summary>
		/// Each property has a private setter, so only CreateObject assigns it and only Reset
		/// clears it; a property stays null until its creation step has run, which is why Hide
		/// checks each one.
		/// </summary>
		public HomeMenuRoot FooterMenuRoot { get; private set; }
		public MailMenuRoot MailMenuRoot { get; private set; }
		public MailContents MailContentsRoot { get; private set; }
		public MailPresent MailPresentRoot { get; private set; }
		public MissionMenuRoot MissionMenuRoot { get; private set; }
		public EditCommentMenu EditCommentMenuRoot { get; private set; }
		public OverMaxCardNumMenu OverMaxCardNumMenuRoot { get; private set; }
		public InOtherTownMenuRoot InOtherTownMenuRoot { get; private set; }
		public RankingResultMenuRoot RankingResultMenuRoot { get; private set; }
		public AvatarGetInfo AvatarGetInfo { get; private set; }
		public AvatarWindow AvatarWindow { get; private set; }
		public MachiEditMenu MachiEditMenu { get; private set; }
		public FriendMenuRoot FriendMenu { get; private set; }
		public FriendSearchMenuRoot FriendSearchMenu { get; private set; }
		public TownCommentPlate TownComment { get; private set; }
		public RankingResultRoot RankingResultProduction { get; private set; }
		public RankingPromotionDemotionRoot RankingPromotionDemotion { get; private set; }
		public HelpCardSelectRoot HelpCardSelectRoot { get; private set; }
		public GachaListRoot GachaListWindowRoot { get; private set; }
		public BoxGachaListRoot BoxGachaListWindowRoot { get; private set; }
		public HomeRankingMenu RankingMenu { get; private set; }
		public RankingMenuRoot RankingMenuRoot { get; private set; }
		public PassportStatusWindowRoot PassportStatusRoot { get; private set; }
		public PassportDetailWindowRoot PassportDetailRoot { get; private set; }

		public PlayerTitleSelectMenu PlayerTitleSelectMenu { get; private set; }

		public ShopBoxExtensionWindowRoot ShopBoxExtensionWindow { get; private set; }

		public ViolationReportWindow ViolationReportWindow { get; private set; }

		public TownClockMenu TownClockRoot { get; private set; }

		public RankingRewardMenuRoot RewardMenuRoot { get; private set; }

		public ItemBoxRoot ItemBoxRoot { get; private set; }

		public PresentListMenuRoot PresentListMenuRoot { get; private set; }

		private void Awake()
		{
		}

		/// <summary>
		/// Unity calls this after a new scene has loaded; Reset hides the menus and drops the
		/// references held from before the load.
		/// </summary>
		void OnLevelWasLoaded(int level)
		{
			Reset();
		}

		/// <summary>
		/// Returns the Coroutine handle so a caller can yield on it and continue only after every
		/// menu has been created.
		/// </summary>
		public Coroutine CreateObjectRoutine()
		{
			return StartCoroutine(CreateObject());
		}

		/// <summary>
		/// Each step follows the same pattern: instantiate, find the root component with
		/// GetComponentInChildren(true) so a component on an inactive child is still found, call
		/// RegisterButtons, hide the menu, log a checkpoint and yield null to resume on the next
		/// frame. Spreading the work this way keeps a single frame from creating all the menus at
		/// once.
		/// </summary>
		IEnumerator CreateObject()
		{
			// A start label is logged here and an end label after most steps, bracketing each
			// instantiation together with the frame wait before it.
			Machikoro.MachikoroClient.DispCurrentTimeLog("HomeMenuUI Instantiate Start");
			// フッター
			var obj = InstantiateUiPrefab(FooterMenuPrefab);

			// When InstantiateUiPrefab returns null the step is skipped and the property keeps its
			// previous value.
			if (obj != null)
			{
				// GetComponentInChildren also searches the object itself, so the component may sit
				// on the instantiated root or on any child.
				FooterMenuRoot = obj.GetComponentInChildren<HomeMenuRoot>(true);
				// The footer is left in whatever state the prefab has; unlike the menus that
				// follow, it is not hidden here.
				RegisterButtons(obj);
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("FooterMenuRoot End");
			// yield return null suspends the routine until the next frame, so the footer is in
			// place one frame before the mail menu is created.
			yield return null;

			// メールメニュー
			obj = InstantiateUiPrefab(MailMenuPrefab);

			if (obj != null)
			{
				MailMenuRoot = obj.GetComponentInChildren<MailMenuRoot>(true);
				RegisterButtons(obj);
				// Like the other menus, the mail menu is hidden right after creation, so it exists
				// in the scene but is not visible until something opens it.
				MailMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("MailMenuRoot End");
			yield return null;

			// メールコンテンツ
			obj = InstantiateUiPrefab(MailContentsPrefab);

			if (obj != null)
			{
				MailContentsRoot = obj.GetComponentInChildren<MailContents>(true);
				RegisterButtons(obj);
				MailContentsRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("MailContentsRoot End");
			yield return null;

			// メールプレゼント
			obj = InstantiateUiPrefab(MailPresentPrefab);

			if (obj != null)
			{
				MailPresentRoot = obj.GetComponentInChildren<MailPresent>(true);
				RegisterButtons(obj);
				MailPresentRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("MailPresentRoot End");
			yield return null;

			// ミッションメニュー
			obj = InstantiateUiPrefab(MissionMenuPrefab);

			if (obj != null)
			{
				MissionMenuRoot = obj.GetComponentInChildren<MissionMenuRoot>(true);
				RegisterButtons(obj);
				MissionMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("MissionMenuRoot End");
			yield return null;

			// 町へのコメント
			obj = InstantiateUiPrefab(EditCommentPrefab);

			if (obj != null)
			{
				EditCommentMenuRoot = obj.GetComponentInChildren<EditCommentMenu>(true);
				RegisterButtons(obj);
				EditCommentMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("EditCommentMenuRoot End");
			yield return null;

			// 所持カード数設定画面
			obj = InstantiateUiPrefab(OverMaxCardNumMenuPrefab);

			if (obj != null)
			{
				OverMaxCardNumMenuRoot = obj.GetComponentInChildren<OverMaxCardNumMenu>(true);
				RegisterButtons(obj);
				OverMaxCardNumMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("OverMaxCardNumMenuRoot End");
			yield return null;

			// 他の町リストから町を選んだ際に表示される訪問確認表示
			obj = InstantiateUiPrefab(InOtherTownMenuPrefab);

			if (obj != null)
			{
				InOtherTownMenuRoot = obj.GetComponentInChildren<InOtherTownMenuRoot>(true);
				RegisterButtons(obj);
				InOtherTownMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("InOtherTownMenuRoot End");
			yield return null;

			// ランキング結果
			obj = InstantiateUiPrefab(RankingResultPrefab);

			if (obj != null)
			{
				RankingResultMenuRoot = obj.GetComponentInChildren<RankingResultMenuRoot>(true);
				RegisterButtons(obj);
				RankingResultMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("RankingResultMenuRoot End");
			yield return null;

			// アバター獲得
			obj = InstantiateUiPrefab(AvatarGetInfoPrefab);
			// The avatar-get notice is hidden with HideMenu like the menus above, while the avatar
			// window that follows is closed through OnWindowClosed, the same call Hide uses for
			// it.
			if (obj != null)
			{
				AvatarGetInfo = obj.GetComponentInChildren<AvatarGetInfo>(true);
				RegisterButtons(obj);
				AvatarGetInfo.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("AvatarGetInfo End");
			yield return null;

			//	アバターウィンドウ
			obj = InstantiateUiPrefab(AvatarWindowPrefab);
			if (obj != null)
			{
				AvatarWindow = obj.GetComponentInChildren<AvatarWindow>(true);
				RegisterButtons(obj);
				AvatarWindow.OnWindowClosed();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("AvatarWindow End");
			yield return null;

			// 街編集メニュー
			obj = InstantiateUiPrefab(MachiEditPrefab);
			if (obj != null)
			{
				// No RegisterButtons call is made for the edit menu.
				MachiEditMenu = obj.GetComponentInChildren<MachiEditMenu>(true);
				MachiEditMenu.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("MachiEditMenu End");
			yield return null;

			// フレンドメニュー
			obj = InstantiateUiPrefab(FriendMenuPrefeb);
			if (obj != null)
			{
				FriendMenu = obj.GetComponentInChildren<FriendMenuRoot>(true);
				RegisterButtons(obj);
				FriendMenu.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("FriendMenuRoot End");
			yield return null;

			// フレンド検索メニュー
			obj = InstantiateUiPrefab(FriendSearchMenuPrefab);
			if (obj != null)
			{
				FriendSearchMenu = obj.GetComponentInChildren<FriendSearchMenuRoot>(true);
				RegisterButtons(obj);
				FriendSearchMenu.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("FriendSearchMenuRoot End");
			yield return null;

			//街へのコメント
			obj = InstantiateUiPrefab(TownCommentPlatePrefeb);
			if (obj != null)
			{
				TownComment = obj.GetComponentInChildren<TownCommentPlate>(true);
				RegisterButtons(obj);
				// The comment plate, both ranking result screens and the two gacha lists are
				// hidden with SetActive(false) rather than a HideMenu call.
				TownComment.SetActive(false);
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("FriendMenuRoot End");
			yield return null;

			// 制作ランキンング結果表示画面
			obj = InstantiateUiPrefab(RankingResultProductionPrefab);
			if (obj != null)
			{
				RankingResultProduction = obj.GetComponentInChildren<RankingResultRoot>(true);
				RegisterButtons(obj);
				RankingResultProduction.SetActive(false);
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("RankingResultProduction End");
			yield return null;

			// ランキングの昇降格表示
			obj = InstantiateUiPrefab(RankingPromotionDemotionPrefab);
			if (obj != null)
			{
				RankingPromotionDemotion = obj.GetComponentInChildren<RankingPromotionDemotionRoot>(true);
				RegisterButtons(obj);
				RankingPromotionDemotion.SetActive(false);
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("RankingPromotionDemotion End");
			yield return null;

			// ヘルプカードセレクト
			obj = InstantiateUiPrefab(HelpCardSelectBGPrefab);
			if (obj != null)
			{
				HelpCardSelectRoot = obj.GetComponentInChildren<HelpCardSelectRoot>(true);
				RegisterButtons(obj);
				// The help card selector uses its own Hide method, matched in Hide below.
				HelpCardSelectRoot.Hide();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("HelpCardSelectRoot End");
			yield return null;

			// ガチャリスト
			obj = InstantiateUiPrefab(GachaListWindowPrefab);
			if (obj != null)
			{
				GachaListWindowRoot = obj.GetComponentInChildren<GachaListRoot>(true);
				RegisterButtons(obj);
				GachaListWindowRoot.SetActive(false);
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("GachaList End");
			yield return null;


			// BOXガチャリスト
			obj = InstantiateUiPrefab(BoxGachaListWindowPrefab);
			if (obj != null)
			{
				BoxGachaListWindowRoot = obj.GetComponentInChildren<BoxGachaListRoot>(true);
				RegisterButtons(obj);
				BoxGachaListWindowRoot.SetActive(false);
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("BoxGachalist End");
			yield return null;


			// ランキング
			obj = InstantiateUiPrefab(RankingMenuRootPrefab);
			if (obj != null)
			{
				RankingMenu = obj.GetComponentInChildren<HomeRankingMenu>(true);
				// RankingMenuRoot has no prefab of its own: it is read from the RankingRoot of the
				// HomeRankingMenu just created, and neither is hidden in this step.
				RankingMenuRoot = RankingMenu.RankingRoot;
				RegisterButtons(obj);
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("HomeRankingMenu End");
			yield return null;

			// パスポート
			obj = InstantiateUiPrefab(PassportStatusPrefab);
			PassportStatusRoot = obj.GetComponentInChildren<PassportStatusWindowRoot>(true);
			RegisterButtons(obj);
			PassportStatusRoot.HideMenu();

			Machikoro.MachikoroClient.DispCurrentTimeLog("PassportStatusDetailWindow End");
			yield return null;

			// パスポート詳細
			obj = InstantiateUiPrefab(PassportDetailWindowPrefab);
			// The detail window is created one frame after the status window and hidden the same
			// way, through HideMenu.
			PassportDetailRoot = obj.GetComponentInChildren<PassportDetailWindowRoot>(true);
			RegisterButtons(obj);
			PassportDetailRoot.HideMenu();

			Machikoro.MachikoroClient.DispCurrentTimeLog("PassportDetailWindow End");
			yield return null;

			// 称号選択
			obj = InstantiateUiPrefab(PlayerTitleSelectPrefab);
			PlayerTitleSelectMenu = obj.GetComponentInChildren<PlayerTitleSelectMenu>(true);
			RegisterButtons(obj);
			// The title menu is hidden with HideMenu(true), the same argument Hide passes to it.
			PlayerTitleSelectMenu.HideMenu(true);

			Machikoro.MachikoroClient.DispCurrentTimeLog("PassportStatusDetailWindow End");
			yield return null;

			// 違反報告ウィンドウ
			obj = InstantiateUiPrefab(ViolationReportWindowPrefab);
			ViolationReportWindow = obj.GetComponentInChildren<ViolationReportWindow>(true);
			RegisterButtons(obj);
			ViolationReportWindow.HideMenu();

			Machikoro.MachikoroClient.DispCurrentTimeLog("ViolationReportWindowPrefab End");
			yield return null;

			// 街の時計表示
			obj = InstantiateUiPrefab(TownClockPrefab, false);

			// The clock, ranking reward and item box prefabs pass false as the second argument of
			// InstantiateUiPrefab, and the present list passes true; the other steps use the
			// default.
			if (obj != null)
			{
				TownClockRoot = obj.GetComponentInChildren<TownClockMenu>(true);
				RegisterButtons(obj);
				TownClockRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("TownClockRoot End");
			yield return null;

			// ランキング報酬
			obj = InstantiateUiPrefab(RankingRewardPurefab, false);

			if (obj != null)
			{
				RewardMenuRoot = obj.GetComponentInChildren<RankingRewardMenuRoot>(true);
				RegisterButtons(obj);
				RewardMenuRoot.HideMenu();
			}

			Machikoro.MachikoroClient.DispCurrentTimeLog("RewardMenuRoot End");
			yield return null;

			//アイテムボックス
			obj = InstantiateUiPrefab(ItemBoxMenuPrefab, false);

			if (obj != null)
			{
				ItemBoxRoot = obj.GetComponentInChildren<ItemBoxRoot>(true);
				RegisterButtons(obj);
				ItemBoxRoot.HideMenu();
			}

			// The item box and present list steps log no checkpoint before yielding.
			yield return null;

			obj = InstantiateUiPrefab(PresentListMenuPrefab, true);
			if (obj != null)
			{
				PresentListMenuRoot = obj.GetComponentInChildren<PresentListMenuRoot>(true);
				RegisterButtons(obj);
				PresentListMenuRoot.HideMenu();
			}

			yield return null;

			// 拡張枠確認
			obj = InstantiateUiPrefab(ShopBoxExtensionWindowPrefab);
			ShopBoxExtensionWindow = obj.GetComponentInChildren<ShopBoxExtensionWindowRoot>(true);
			RegisterButtons(obj);
			ShopBoxExtensionWindow.HideMenu();

			// This final yield means the coroutine, and any caller waiting on its handle, finishes
			// one frame after the last window is hidden.
			yield return null;
		}

		/// <summary>
		/// Hide runs first, while the properties still reference the menus, so each existing menu
		/// is put back into its hidden state before its reference is set to null.
		/// </summary>
		public void Reset()
		{
			Hide();
			FooterMenuRoot = null;
			MailMenuRoot = null;
			MailPresentRoot = null;
			MissionMenuRoot = null;
			MailContentsRoot = null;
			EditCommentMenuRoot = null;
			OverMaxCardNumMenuRoot = null;
			InOtherTownMenuRoot = null;
			RankingResultMenuRoot = null;
			AvatarGetInfo = null;
			AvatarWindow = null;
			TownComment = null;
			RankingResultProduction = null;
			RankingPromotionDemotion = null;
			HelpCardSelectRoot = null;
			GachaListWindowRoot = null;
			BoxGachaListWindowRoot = null;
			RankingMenu = null;
			RankingMenuRoot = null;
			PassportStatusRoot = null;
			PassportDetailRoot = null;
			PlayerTitleSelectMenu = null;
			ShopBoxExtensionWindow = null;
			ViolationReportWindow = null;
			PresentListMenuRoot = null;
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Most menus are hidden with the same call CreateObject used after creating them; the
		/// footer and the ranking menu, which CreateObject leaves as instantiated, get HideMenu
		/// here.
		/// </summary>
		public void Hide()
		{
			// Every reference is null-checked, so Hide can run before CreateObject has finished or
			// after Reset has cleared the properties.
			if (FooterMenuRoot != null)
			{
				FooterMenuRoot.HideMenu();
			}
			if (MailMenuRoot != null)
			{
				MailMenuRoot.HideMenu();
			}
			if (MailContentsRoot != null)
			{
				MailContentsRoot.HideMenu();
			}
			if (MailPresentRoot != null)
			{
				MailPresentRoot.HideMenu();
			}
			if (MissionMenuRoot != null)
			{
				MissionMenuRoot.HideMenu();
			}
			if (EditCommentMenuRoot != null)
			{
				EditCommentMenuRoot.HideMenu();
			}
			if (OverMaxCardNumMenuRoot != null)
			{
				OverMaxCardNumMenuRoot.HideMenu();
			}
			if (InOtherTownMenuRoot != null)
			{
				InOtherTownMenuRoot.HideMenu();
			}
			if (RankingResultMenuRoot != null)
			{
				RankingResultMenuRoot.HideMenu();
			}
			if (AvatarGetInfo != null)
			{
				AvatarGetInfo.HideMenu();
			}
			if (AvatarWindow != null)
			{
				AvatarWindow.OnWindowClosed();
			}
			if (FriendMenu != null)
			{
				FriendMenu.HideMenu();
			}
			if (FriendSearchMenu != null)
			{
				FriendSearchMenu.HideMenu();
			}
			if (TownComment != null)
			{
				// These five use SetActive(false), matching how CreateObject hid them.
				TownComment.SetActive(false);
			}
			if (RankingResultProduction != null)
			{
				RankingResultProduction.SetActive(false);
			}
			if (RankingPromotionDemotion != null)
			{
				RankingPromotionDemotion.SetActive(false);
			}
			if (HelpCardSelectRoot != null)
			{
				HelpCardSelectRoot.Hide();
			}
			if (GachaListWindowRoot != null)
			{
				GachaListWindowRoot.SetActive(false);
			}
			if (BoxGachaListWindowRoot != null)
			{
				BoxGachaListWindowRoot.SetActive(false);
			}
			if (RankingMenu != null)
			{
				RankingMenu.HideMenu();
			}
			if (PassportStatusRoot != null)
			{
				PassportStatusRoot.HideMenu();
			}
			if (PassportDetailRoot != null)
			{
				PassportDetailRoot.HideMenu();
			}
			if (PlayerTitleSelectMenu != null)
			{
				PlayerTitleSelectMenu.HideMenu(true);
			}
			if (ShopBoxExtensionWindow != null)
			{
				ShopBoxExtensionWindow.HideMenu();
			}
			if (ViolationReportWindow != null)
			{
				ViolationReportWindow.HideMenu();
			}
			if (TownClockRoot != null)
			{
				TownClockRoot.HideMenu();
			}
			if (RewardMenuRoot != null)
			{
				RewardMenuRoot.HideMenu();
			}
			if (ItemBoxRoot != null)
			{
				ItemBoxRoot.HideMenu();
			}
			if (PresentListMenuRoot != null)
			{
				PresentListMenuRoot.HideMenu();
			}
		}

	}
}
