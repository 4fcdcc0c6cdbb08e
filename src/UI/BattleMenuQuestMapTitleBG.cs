/*
 * Sets the title bar's background sprite and outline colour from arrays indexed by the zero-based
 * difficulty; each part is skipped when its target or its array is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// マップのタイトルバー.
	/// </summary>
	public class BattleMenuQuestMapTitleBG : EngineBehaviour
	{
		public Image TitleBG = null;
		public Outline TitleOutline = null;

		public Sprite[] BGSpriteList = null;
		public Color[] OutlineColorList = null;

		/// <param name="difficlty">難易度. 0から始まる.</param>
		public void SetInfo( int difficlty )
		{
			if( TitleBG != null && BGSpriteList != null )
			{
				TitleBG.overrideSprite = BGSpriteList[ difficlty ];
			}

			if( TitleOutline != null && OutlineColorList != null )
			{
				TitleOutline.effectColor = OutlineColorList[ difficlty ];
			}
		}
	}
}
