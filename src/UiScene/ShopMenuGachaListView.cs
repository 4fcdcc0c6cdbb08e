/*
 * Shows the gacha lineup window filled from ShopMenuGachaListViewModel. FadeIn sets up the window
 * with the view model's title and rows, plays the in animation, hides the header, and waits for
 * the animation to end. IsButtonEnable gates clicks: they are swallowed until fade-in completes
 * and again after close is pressed, so one close press cannot call OnBack twice. FadeOut plays the
 * out animation with sounds and waits for it to end, and Uninit deactivates the window.
 */
using UnityEngine;

namespace UiScene
{
	public class ShopMenuGachaListView : HeaderMenuViewBase
	{
		private ShopMenuGachaListViewModel viewModel;

		private UI.GachaListRoot WindowRoot;

		private bool IsButtonEnable;

		private UI.GlobalMenuUi globalUI;

		protected override bool Init (bool isFirstFrame)
		{
			viewModel = GetViewModel<ShopMenuGachaListViewModel>();


			WindowRoot = UIManager.Instance.GetHomeMenuUi().GachaListWindowRoot;

			globalUI = UIManager.Instance.GetGlobalMenuUi();

			return true;
		}

		protected override bool FadeIn (bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				WindowRoot.SetUp(viewModel.GachaTitleText,viewModel.LinenupList);

				// Input stays blocked for the whole in animation; it is enabled only once
				// IsPlayAnimSelectAnimType reports the In animation finished.
				IsButtonEnable = false;

				WindowRoot.SetActive(true);
				WindowRoot.PlayAnim( UI.GachaListRoot.AnimType.In );
				AudioManager.PlaySystemSound( 1 );

				globalUI.HeaderMenuRoot.HideMenu();
				
				return false;
			}
			else if ( WindowRoot.IsPlayAnimSelectAnimType(UI.GachaListRoot.AnimType.In) )
			{
				return false;
			}

			IsButtonEnable = true;
			
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}



		protected override void Tick (bool isFirstFrame)
		{
			base.Tick (isFirstFrame);
		}

		protected override bool FadeOut (bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				WindowRoot.PlayAnim( UI.GachaListRoot.AnimType.Out );
				AudioManager.PlaySystemSound( 2 );
				AudioManager.PlaySystemSound( 5 );
				return false;
			}
			else if ( WindowRoot.IsPlayAnimSelectAnimType(UI.GachaListRoot.AnimType.Out) )
			{
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			if (WindowRoot != null)
			{
				WindowRoot.SetActive(false);
			}
		}

	
		public override bool OnButtonClicked (UI.ButtonBase buttonPressed)
		{
			// Returns true so clicks during animations count as handled and the base class never
			// sees them.
			if (!IsButtonEnable){
				return true;
			}

			if (base.OnButtonClicked (buttonPressed)){ return true; }
			
			
			var id = buttonPressed.ButtonID;
			switch (id)
			{
				case UI.EButtonID.Common_Window_Close:
				{
					IsButtonEnable = false;
					OnBack();
					return true;
				}
			}

			return false;
		}
	}
}
