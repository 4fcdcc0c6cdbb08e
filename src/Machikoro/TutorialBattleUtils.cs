/*
 * Holds a fixed table of battle settings for each tutorial, plus static lookups that each read one
 * flag from a row of that table. Every lookup, and Play, indexes InfoList by array position using
 * the caller's int. A value outside 0 to 12 therefore throws IndexOutOfRangeException. Play starts
 * the row's tutorial scene through TutorialManager and returns that scene as a battle.
 */
using UnityEngine;


namespace Machikoro
{
	public class TutorialBattleUtils
	{

		/// <summary>
		/// One row of settings. ControlsWin is not a constructor parameter, so it can only be set
		/// through an object initializer.
		/// </summary>
		public class TutorialBattleInfo
		{
			public TutorialId TutorialId;
			public bool PlaysOnlyOnce;
			public bool IsMagicCardEnabled;
			public bool IsBuyoutStageCardBuyoutEnabled;
			public bool IsNpcChatEnabled;
			public bool AreAllButtonsEnabled;
			public bool ControlsWin;
			public bool AllowCardSwap;
			public bool NoDiceHelp;

			/// <summary>
			/// Arguments are positional in this order, which differs from the field order:
			/// isSwapEnabled fills AllowCardSwap. Every flag defaults to true, so a row built from
			/// only an id plays once, enables everything and hides dice help.
			/// </summary>
			public TutorialBattleInfo(
				TutorialId tutorialId,
				bool playsOnlyOnce = true,
				bool isSwapEnabled = true,
				bool isMagicCardEnabled = true,
				bool isBuyoutEnabled = true,
				bool isNpcChatEnabled = true,
				bool areAllButtonEnabled = true,
				bool noDiceHelp = true
			)
			{
				this.TutorialId = tutorialId;
				this.PlaysOnlyOnce = playsOnlyOnce;
				this.AllowCardSwap = isSwapEnabled;
				this.IsMagicCardEnabled = isMagicCardEnabled;
				this.IsBuyoutStageCardBuyoutEnabled = isBuyoutEnabled;
				this.IsNpcChatEnabled = isNpcChatEnabled;
				this.AreAllButtonsEnabled = areAllButtonEnabled;
				this.NoDiceHelp = noDiceHelp;
			}
		}


		/// <summary>
		/// The row order defines the index that every lookup below uses. For example, the
		/// FullBattle row gives playsOnlyOnce false, swap true, magic false, buyout false, NPC chat
		/// true, all buttons true and noDiceHelp false, so ShowDiceHelp returns true for it.
		/// </summary>
		public static readonly TutorialBattleInfo[] InfoList = new TutorialBattleInfo[]
		{
		new TutorialBattleInfo( TutorialId.None ),
		new TutorialBattleInfo( TutorialId.SingleLaneBattle, false, false, false, false, false, false, false ),
		new TutorialBattleInfo( TutorialId.SingleLaneBattle2, false, false, false, false, false, false, false ),
		new TutorialBattleInfo( TutorialId.FullBattle, false, true, false, false, true, true, false ),
		new TutorialBattleInfo( TutorialId.FullBattle2, false, false, false, false, true, true, false ),
		new TutorialBattleInfo( TutorialId.ControlWin, true, true, false, true, true, true, false ){ ControlsWin = true },
		new TutorialBattleInfo( TutorialId.MultiDiceBattle1 ),
		new TutorialBattleInfo( TutorialId.MultiDiceBattle2 ),
		new TutorialBattleInfo( TutorialId.MultiDiceBattle3 ),
		new TutorialBattleInfo( TutorialId.MagicCardBattle1, noDiceHelp:false ),
		new TutorialBattleInfo( TutorialId.MagicCardBattle2 ),
		new TutorialBattleInfo( TutorialId.MagicCardBattle3 ),
		new TutorialBattleInfo( TutorialId.Quest1Battle3 ),
		};


		public static TutorialBattleBase Play( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			// CurrentScene is read only after PlayScene returns. The as-cast yields null if that
			// scene is not a TutorialBattleBase.
			TutorialManager.Instance.PlayScene( info.TutorialId );
            
			TutorialBattleBase tutorialBattle = TutorialManager.Instance.CurrentScene as TutorialBattleBase;

			return tutorialBattle;
		}

		public static bool PlaysOnlyOnce( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.PlaysOnlyOnce;
		}

		public static bool IsMagicCardEnabled( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.IsMagicCardEnabled;
		}
		public static bool IsBuyoutStageCardBuyoutEnabled( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.IsBuyoutStageCardBuyoutEnabled;
		}
		public static bool IsNpcChatEnabled( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.IsNpcChatEnabled;
		}
		public static bool AreAllButtonsEnabled( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.AreAllButtonsEnabled;
		}
		public static bool IsAllowCardSwap( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.AllowCardSwap;
		}
		public static bool ControlsWin( int battleTutorialId )
		{
			TutorialBattleInfo info = InfoList[battleTutorialId];
			return info.ControlsWin;
		}
    /// <summary>
    /// Inverts the stored flag, so rows left at the default noDiceHelp of true return false here.
    /// </summary>
    public static bool ShowDiceHelp(int battleTutorialId)
    {
      TutorialBattleInfo info = InfoList[battleTutorialId];
      return !info.NoDiceHelp;
    }
  }
}
