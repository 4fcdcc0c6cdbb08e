/*
 * Reports ranking battle as open only when the tutorial has unlocked it and is not playing now.
 */
using Machikoro;

namespace UiScene
{
	public class BattleMenuMainViewModel : UiSceneViewModel
	{
		public bool IsRankingBattleUnlocked { 
			get { 
				TutorialManager tutorial = EngineSingleton<TutorialManager>.Instance;
				return !tutorial.IsPlaying && tutorial.IsRankingBattleUnlocked;
			}
		}

		public BattleMenuMainViewModel()
			: base()
		{
		}

		public void Setup()
		{
		}
	}
}
