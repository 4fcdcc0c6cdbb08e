/*
 * Base for team screens. Going home, or going back when the previous scene was home (11), reloads
 * the main town, shows the home footer and clock again, and hides the team menu.
 */
using UI;

namespace UiScene
{
	/// <summary>
	/// チームテナントシーンの基底クラス。
	/// </summary>
	public class TeamMenuViewBase : HomeMenuWithBgViewBase
	{
		public TeamMenuViewBase()
		{
			ShowsBg = true;
		}

		public override bool OnBack()
		{
			const int SCENE_ID_HOME = 11;

			if ( PrevSceneId == SCENE_ID_HOME )
			{
				HideTeamTown();
			}		
			return base.OnBack();
		}
		
		//ホームに戻る
		public override bool OnHome ()
		{
			HideTeamTown();
			return base.OnHome ();
		}

		public void HideTeamTown()
		{
			// チームの街を隠す
			HomeScene homeScene = Engine.SceneBase as HomeScene;
			// Assumes the current scene is a HomeScene; the result of the cast is used without a
			// check.
			homeScene.LoadMainTown();

			EngineSingleton<UIManager>.Instance.GetHomeMenuUi().FooterMenuRoot.ShowMenu();
			EngineSingleton<UIManager>.Instance.GetHomeMenuUi().TownClockRoot.ShowMenu();
			
			EngineSingleton<UIManager>.Instance.GetTeamMenuUi().BGMenuRoot.CloseAnimation();
			EngineSingleton<UIManager>.Instance.GetTeamMenuUi().HomeRoot.HideMenu();
		}
	}
}
