/*
 * Shows the player's bought and free diamond counts in a panel of the ETC menu UI and drives that
 * panel through the scene lifecycle of the base class. Init caches the view model and the ETC
 * menu. FadeIn opens the panel, sets the title and fills in the counts on its first frame, then
 * returns false on later frames until the open animation ends, and only then hides the header.
 * OnTopSceneChanged re-reads the balances into the view model and repaints the panel when this
 * scene comes back to the top. FadeOut starts the close animation and hides the header and title,
 * then waits for both to settle before hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>ダイヤ残高 画面</summary>
	public class DiamondBalanceMenuView : HomeMenuWithBgViewBase
	{
		/// <summary>
		/// Holds the counts copied from player info, which UpdateDiamondCount reads, so it has to
		/// be set in Init before any fade or top-scene callback runs.
		/// </summary>
		private DiamondBalanceMenuViewModel viewModel;
		
		/// <summary>ホーム画面メニュー</summary>
		private UI.EtcMenuUi ETCMenu;
		
		public DiamondBalanceMenuView()
		{
		}
		
		// 初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<DiamondBalanceMenuViewModel>();
			
			// Cached here so later callbacks reach DiamondBalanceRoot without asking the UI
			// manager again.
			ETCMenu = EngineSingleton<UIManager>.Instance.GetETCMenuUi();
			
			return true;
		}
		
		// シーンのフェードイン中
		protected override bool FadeIn(bool isFirstFrame)
		{
			UI.CommonMenuUi commonUI = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			
			if (isFirstFrame)
			{
				PrevSceneId = 57;
				
				ETCMenu.DiamondBalanceRoot.ShowMenu();
				ETCMenu.DiamondBalanceRoot.StartOpenAnimation();
				
				if (commonUI != null)
				{
					commonUI.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("DiamondCheck"));
					commonUI.TitleMenuRoot.ShowMenu(false, false);
				}
				
				// The counts shown here come from the view model as it stood on entry; they are
				// re-read from player info only in OnTopSceneChanged.
				UpdateDiamondCount();
				
				return false;
			}
			
			// Returning false keeps the fade-in going, so later frames come back here and wait on
			// the open animation before the header is hidden.
			if (ETCMenu.DiamondBalanceRoot.IsPlayingAnim())
			{
				return false;
			}
			
			// ヘッダを非表示
			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenu != null)
			{
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
			}
			
			return true;
		}
		
		//  このScene Viewが最上位になったか
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.ShowMenu(false);
				}
				
				// The view model is refreshed first so the repaint below shows balances that
				// changed while another scene was on top.
				viewModel.UpdateDiamondCount();
				UpdateDiamondCount();
			}
		}
		
		// 毎回呼ばれる
		protected override void Tick(bool isFirstFrame)
		{
		}
		
		// シーンのフェードアウト中
		protected override bool FadeOut(bool isFirstFrame)
		{
			UI.CommonMenuUi commonUI = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			UI.HomeMenuUi homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			
			if (isFirstFrame)
			{
				ETCMenu.DiamondBalanceRoot.StartCloseAnimation();
				
				// ヘッダ・フッタを非表示
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.HideMenu();
				}
				
				if (commonUI != null)
				{
					commonUI.TitleMenuRoot.HideMenu(false);
				}
				
				return false;
			}
			
			if (commonUI != null)
			{
				// Fade-out ends only once the title bar has closed and the panel animation has
				// stopped; with no common UI, only the hide below remains.
				if (!commonUI.TitleMenuRoot.IsClosed() || ETCMenu.DiamondBalanceRoot.IsPlayingAnim()) return false;
			}
			
			ETCMenu.DiamondBalanceRoot.HideMenu();
			
			return true;
		}
		
		// 終了化
		public override void Uninit()
		{
			if (ETCMenu.DiamondBalanceRoot != null)
			{
				ETCMenu.DiamondBalanceRoot.HideMenu();
			}
			
			UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenu != null)
			{
				globalMenu.HeaderMenuRoot.HideMenu();
			}
			
			UI.CommonMenuUi commonUI = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (commonUI != null)
			{
				commonUI.TitleMenuRoot.HideMenu(false);
			}
		}
		
		// ボタン押下
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) return true;
			
			return false;
		}
		// ボタン長押し中
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}

		// ホームボタンタップ
		public override bool OnHome()
		{
			UI.ShopMenuUi shopMenu = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
			if (shopMenu != null)
			{
				// The shop background starts closing before the base home handling runs.
				shopMenu.BGMenuRoot.CloseAnimation();
			}
			
			return base.OnHome();
		}
		
		private void UpdateDiamondCount()
		{
			// With no panel, the method does nothing.
			if (ETCMenu.DiamondBalanceRoot == null) { return; }
			
			ETCMenu.DiamondBalanceRoot.SetDiamondCount(viewModel.BuyDiamondCount, viewModel.FreeDiamondCount);
		}
	}
}
