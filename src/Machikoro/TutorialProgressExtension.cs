/*
 * Maps TutorialProgress values to what other code needs for each tutorial step: the scene name to
 * enter, the quest label to play, and the GameProgress flag that marks a gacha or combiner
 * tutorial as done. Each method is an extension on TutorialProgress built from a switch, and
 * values without a case fall through to a default after it.
 */
namespace Machikoro
{
	/// <summary>
	/// チュートリアル進捗の拡張機能
	/// </summary>
	public static class TutorialProgressExtension
	{
		/// <summary>
		/// エントリー先を返す
		/// </summary>
		static public string EntryScene( this TutorialProgress progress )
		{			
			// Example: Tutorial003 falls through to BattleMenu and GachaResultAndQuest1_1 gives
			// Home; any value with no case also ends at the final Home.
			switch( progress )
			{
			// None has no return of its own and shares the Prologue entry with PlayerMaking by
			// falling through.
			case TutorialProgress.None:	//	本来はない
			case TutorialProgress.PlayerMaking: { return "Prologue"; }	//	プロローグ表示中
			case TutorialProgress.Tutorial001: { return "Battle"; }
			case TutorialProgress.Tutorial002: 
			case TutorialProgress.Tutorial003: 
			case TutorialProgress.Tutorial004: { return "BattleMenu"; }
			case TutorialProgress.GachaResultAndQuest1_1: { return "Home"; }
			case TutorialProgress.Quest1_2: { return "BattleMenu"; }
			case TutorialProgress.CharaCardPresent1: { return "BattleMenu"; }
			case TutorialProgress.PostCharaCardPresent1: { return "BattleMenu"; }
			case TutorialProgress.Quest1_3: { return "BattleMenu"; }
			case TutorialProgress.Gacha1: { return "Home"; }
			case TutorialProgress.Combiner1: { return "Home"; }
			case TutorialProgress.PostCombiner1: { return "Home"; }
			case TutorialProgress.DiamondPresent1: { return "Home"; }
			case TutorialProgress.CardPresent1: { return "Home"; }
			case TutorialProgress.HomeMenu1Unlock: { return "Home"; }
			case TutorialProgress.Quest2_1: { return "Home"; }
			case TutorialProgress.Quest2_2: { return "Home"; }
			case TutorialProgress.Quest2_3: { return "Home"; }
			case TutorialProgress.CharaGacha1: { return "Home"; }
			case TutorialProgress.TutorialLastMessage: { return "Home"; }
			}

			return "Home";			
		}
		
		/// <summary>
		/// 進捗に対応するクエストラベルを返す
		/// </summary>
		static public string GetQuestLabel( this TutorialProgress progress )
		{			
			// CharaCardPresent1, PostCharaCardPresent1 and Quest1_3 all share one quest label;
			// progress values with no case return null, so callers must handle that.
			switch( progress )
			{
			case TutorialProgress.Tutorial001: { return "Q_Tutorial_001"; }
			case TutorialProgress.Tutorial002: { return "Q_Tutorial_002"; }
			case TutorialProgress.Tutorial003: { return "Q_Tutorial_003"; }
			case TutorialProgress.Tutorial004: { return "Q_Tutorial_004"; }
			case TutorialProgress.GachaResultAndQuest1_1: { return "Q_Quest01_01_0_001"; }
			case TutorialProgress.Quest1_2: { return "Q_Quest01_01_0_002"; }
			case TutorialProgress.CharaCardPresent1: { return "Q_Quest01_01_0_003"; }
			case TutorialProgress.PostCharaCardPresent1: { return "Q_Quest01_01_0_003"; }
			case TutorialProgress.Quest1_3: { return "Q_Quest01_01_0_003"; }
			case TutorialProgress.Quest2_1: { return "Q_Quest01_02_0_001"; }
			case TutorialProgress.Quest2_2: { return "Q_Quest01_02_0_002"; }
			case TutorialProgress.Quest2_3: { return "Q_Quest01_02_0_003"; }
			}

			return null;			
		}

		static public GameProgress GetGachaTutorialGameProgress( this TutorialProgress progress)
		{
			// Only Gacha1 and CharaGacha1 have a done flag here; every other value gives
			// GameProgress.None.
			switch( progress )
			{
				case TutorialProgress.Gacha1: return GameProgress.Gacha1Done;
				case TutorialProgress.CharaGacha1: return GameProgress.CharaGacha1Done;
			}
			return GameProgress.None;
		}
		
		static public GameProgress GetCombinerTutorialGameProgress( this TutorialProgress progress)
		{
			// Only Combiner1 maps to a done flag; any other value returns GameProgress.None.
			switch( progress )
			{
				case TutorialProgress.Combiner1: return GameProgress.Combiner1Done;
			}
			return GameProgress.None;
		}
	}
}
