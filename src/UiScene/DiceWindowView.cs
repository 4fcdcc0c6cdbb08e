/*
 * Shows a detail window for one dice using the item detail window of the global menu UI. Init
 * finds the window. FadeIn fills it from the view model's DiceData and Stock in a single frame and
 * plays a sound, or backs out at once if no window was found. FadeOut runs the close animation,
 * Uninit hides the window, and the back button closes the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using WebApi;

namespace UiScene
{
	/// <summary>サイコロ詳細 画面</summary>
	public class DiceWindowView : AppUiSceneView
	{
		//---------------------------------------------------
		// 定数定義
		//---------------------------------------------------
		private enum State
		{
			Start,			// 最初の状態
			Normal,			// この状態はここだけ
		}
		
		//---------------------------------------------------
		// メンバ変数
		//---------------------------------------------------
		
		/// <summary>サイコロ詳細 画面の情報</summary>
		[SerializeField] private UiSceneDiceWindowViewModel viewModel = null;
		/// <summary>サイコロ詳細ウインドウ</summary>
		private UI.ItemDetaileWiondow diceWindow;
		
		/// <summary>グローバルメニュー</summary>
		private UI.GlobalMenuUi globalMenuUi;
		
		/// <summary>状態</summary>
		private State currentState;
		
		// 各種初期化
		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<UiSceneDiceWindowViewModel>();
			
			globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			
			if (globalMenuUi != null)
			{
				// diceWindow stays null when there is no global menu UI, and every later method
				// checks for that.
				diceWindow = globalMenuUi.ItemDetaileWindowRoot;
			}
			
			return true;
		}
		
		//--------------------------------------
		// フェードイン関連メソッド
		//--------------------------------------
		// シーンのフェードイン中
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (diceWindow == null)
			{
				// With no window there is nothing to show, so the scene backs out and reports its
				// fade-in as finished right away.
				OnBack();
				return true;
			}
			
			if (diceWindow != null)
			{
				DiceData dice = viewModel.DiceData;
				
				diceWindow.ShowMenu();
				
				// Dice ID 0 has its stock hidden; any other ID shows viewModel.Stock.
				bool bHideStock = (dice.Id == 0);
				diceWindow.SetupDiceData(dice.Id, dice.Name, dice.Help, viewModel.Stock, bHideStock);
				
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1f, false);
			}
			
			return true;
		}
		
		//  このScene Viewが最上位になったか
		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}
		
		// 毎回呼ばれる
		protected override void Tick(bool isFirstFrame)
		{
			
		}
		
		// シーンのフェードアウト中
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (diceWindow == null)
			{
				return true;
			}
			
			if (isFirstFrame)
			{
				// The window was found in Init; without it there is no close animation to wait on.
				diceWindow.StartCloseAnimation();
				return false;
			}
			
			// Later frames wait until the close animation has stopped.
			if (diceWindow.IsPlayingAnimation())
			{
				return false;
			}
			
			return true;
		}
		
		// 終了化
		public override void Uninit()
		{
			if (diceWindow != null)
			{
				diceWindow.HideMenu();
			}
		}
		
		// ボタン押下
		public override bool OnButtonClicked(UI.ButtonBase buttonPressed)
		{
			// Only the back button is handled here; any other button is reported as unhandled.
			if (buttonPressed.ButtonID == UI.EButtonID.Common_Back)
			{
				// サイコロウインドウを非表示
				OnBack();
				// メニューを非表示
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f, false);
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f, false);
				
				return true;
			}
			
			return false;
		}
		
		// ボタン長押し中
		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			
			return false;
		}
	}
}
