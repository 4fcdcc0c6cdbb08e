/*
 * Holds one sort option for this button and shows the option's display name, taken from
 * CardStatsSorter, as the button label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortButton : EngineInitializeBehaviour
{	
	// ソートボタン
	public Text SortText;

	/// <summary>
	/// ソート項目
	/// </summary>
	private ESortSet sortSet;
	public ESortSet SortSet
	{ 
		get
		{
			return this.sortSet;
		}
	}

	public void SetSortSet( ESortSet set )
	{
		sortSet           = set;
		SortText.text     = CardStatsSorter.GetSortName( this.sortSet );
	}
}
