/*
 * Serves as the base for scenes with the global header. Each Tick turns the shop buttons on only
 * while this scene is the top scene. Clicks on the four shop buttons open the matching shop scene.
 * A shop already on the scene stack is not opened again. CloseAllWindowView auto-closes the other
 * open shop windows; if a shop window is the top scene, the current scene is changed with
 * ChangeNextScene instead of stacking a new scene with CreateScene. Each shop's view model is set
 * up with a scene id before its scene starts: the diamond shop gets shop main, the others None.
 */
using UnityEngine;

namespace UiScene
{
	public class HeaderMenuViewBase : AppUiSceneView 
	{
		/// <summary>
		/// Fetched lazily in Tick and retried each frame while still null.
		/// </summary>
		private UI.GlobalMenuUi globalUi;
		
		protected override void Tick (bool isFirstFrame)
		{
			base.Tick (isFirstFrame);
			
			if (globalUi == null)
			{
				globalUi = UIManager.Instance.GetGlobalMenuUi();
			}
			if (globalUi != null)
			{
				globalUi.PlayerStatus.SetEnableShopButton( IsTopScene );
			}
		}
		public override bool OnButtonClicked (UI.ButtonBase buttonPressed)
		{
			// Returns true while not on top, so the click counts as handled and nothing else acts
			// on it.
			if (!IsTopScene){ return true; }
			
			if (base.OnButtonClicked (buttonPressed)){ return true; }

			var tutorial = Machikoro.TutorialManager.Instance;
			// While a tutorial is playing, shop buttons are not handled at all.
			if ( tutorial != null && tutorial.IsPlaying )
			{
				return false;
			}

			
			switch (buttonPressed.ButtonID)
			{	
				case UI.EButtonID.Home_ShopButtonDiamond:
				{
					AudioManager.PlaySystemSound( 3 );
					ReqStartDiamondShop();
					return true;	
				}
			case UI.EButtonID.Home_ShopButtonGold:
			{
				AudioManager.PlaySystemSound( 3 );
				ReqStartGoldShop();
				return true;	
			}
                case UI.EButtonID.Home_ShopButtonHeart:
                {
                    AudioManager.PlaySystemSound( 3 );
                    ReqStartHeartShop();
                    return true;	
                }
				case UI.EButtonID.Home_ShopButtonStamina:
				{
					AudioManager.PlaySystemSound( 3 );
					ReqStartStaminaShop();
					return true;	
				}
			}
			return false;
		}
	
		private void ReqStartDiamondShop()
		{
			// Opening a shop that is already stacked does nothing.
			if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.ShopMenuDiamond) ){ return; }
			// When a playing shop is the top scene, the current scene is replaced rather than a
			// new one stacked.
			if ( CloseAllWindowView() )
			{
				ReqChangeSceneToEndScene( UiSceneId.ShopMenuDiamond );
				return;
			}

			var model = GetViewModel<ShopMenuDiamondViewModel>( (int)UiSceneId.ShopMenuDiamond );
			model.Setup((int)UiSceneId.ShopMenuMain);
			// Stacks the shop scene over this one, passing this scene's id, with the view model
			// prepared just above.
			EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.ShopMenuDiamond, SceneId, false);
		}

		private void ReqStartGoldShop()
		{
			if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.ShopMenuGold) ){ return; }
			if ( CloseAllWindowView() )
			{
				ReqChangeSceneToEndScene( UiSceneId.ShopMenuGold );
				return;
			}

			var model = GetViewModel<ShopMenuGoldViewModel>( (int)UiSceneId.ShopMenuGold );
			model.Setup((int)UiSceneId.None);
			EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.ShopMenuGold, SceneId, false);
		}

        private void ReqStartHeartShop()
        {
            if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.ShopMenuHeart) ){ return; }
            if ( CloseAllWindowView() )
            {
                ReqChangeSceneToEndScene( UiSceneId.ShopMenuHeart );
                return;
            }

            var model = GetViewModel<ShopMenuHeartViewModel>( (int)UiSceneId.ShopMenuHeart );
            model.Setup((int)UiSceneId.None);
            EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.ShopMenuHeart, SceneId, false);
        }

		private void ReqStartStaminaShop()
		{
			if ( EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.ShopMenuStamina) ){ return; }
			if ( CloseAllWindowView() )
			{
				ReqChangeSceneToEndScene( UiSceneId.ShopMenuStamina );
				return;
			}

			var model = GetViewModel<ShopMenuStaminaViewModel>( (int)UiSceneId.ShopMenuStamina );
			model.Setup((int)UiSceneId.None);
			EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.ShopMenuStamina, SceneId, false);
		}
		
		/// <summary>
		/// Repeats the same view model setup as the ReqStart methods, so the target shop is
		/// configured identically on both the replace path and the stack path.
		/// </summary>
		private void ReqChangeSceneToEndScene( UiSceneId sceneId )
		{
			if ( sceneId == UiSceneId.ShopMenuDiamond )
			{
				var model = GetViewModel<ShopMenuDiamondViewModel>( (int)UiSceneId.ShopMenuDiamond );
				model.Setup((int)UiSceneId.ShopMenuMain);
			}
			else if ( sceneId == UiSceneId.ShopMenuGold )
			{
				var model = GetViewModel<ShopMenuGoldViewModel>( (int)UiSceneId.ShopMenuGold );
				model.Setup((int)UiSceneId.None);
			}
            else if ( sceneId == UiSceneId.ShopMenuHeart )
            {
                var model = GetViewModel<ShopMenuHeartViewModel>( (int)UiSceneId.ShopMenuHeart );
                model.Setup((int)UiSceneId.None);
            }
			else if ( sceneId == UiSceneId.ShopMenuStamina )
			{
				var model = GetViewModel<ShopMenuStaminaViewModel>( (int)UiSceneId.ShopMenuStamina );
				model.Setup((int)UiSceneId.None);
			}
			
			ChangeNextScene( (int)sceneId, false );
		}
		
		/// <summary>
		/// Checks the four shop scenes that have a playing view. One that is the top scene is only
		/// recorded; the others are told to close themselves. For example, with gold on top and
		/// stamina playing below it, stamina auto-closes and the method returns true. It returns
		/// false when no playing shop is on top.
		/// </summary>
		private bool CloseAllWindowView()
		{
			var topSceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
			var isTopScene = false;
			
			var sceneIdList = new UiSceneId[]{ 
				UiSceneId.ShopMenuStamina, 
				UiSceneId.ShopMenuHeart,
				UiSceneId.ShopMenuGold, 
				UiSceneId.ShopMenuDiamond};
			
			for(int i=0; i<sceneIdList.Length; i++)
			{
				var sceneId = sceneIdList[i];
				if ( sceneId == UiSceneId.None ){ continue; }
				
				var sceneInfo = EngineSingleton<UiSceneManager>.Instance.GetSceneInfo( (int)sceneId );
				var view = sceneInfo == null ? null : sceneInfo.View;
				if ( view == null ) { continue; }
				// Scenes that exist but are not playing are neither closed nor counted.
				if ( !view.IsPlaying ) { continue; }
				
				if ( sceneInfo.SceneId == topSceneId )
				{
					isTopScene = true;
				}
				else
				{
					view.SetAutoClosing();
				}
			}
			return isTopScene;
		}
	}
}
