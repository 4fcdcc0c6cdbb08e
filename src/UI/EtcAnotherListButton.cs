/*
 * Fills one list row's title text and keeps the entry's id so the parent list can look it up.
 * Awake caches the child Text components, and SetInfo writes the title to the first one whose
 * object name contains "TitleText".
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;


namespace UI
{
	public class EtcAnotherListButton : EngineBehaviour
	{
		public Image ImangeObj;

	    private Text[] textList;
	    private int dataIndex;
		
		void Awake()
        {
			textList = base.gameObject.GetComponentsInChildren<Text>();
		}

		public void SetInfo(int Id, string title)
		{
			dataIndex = Id;
			
			Text titleText = GetTextData( "TitleText" );
			
			if (titleText != null)
			{
				titleText.text = title;
			}
		}
		
		public int GetDataIndex()
		{
			return dataIndex;
		}
		
		private Text GetTextData(string objName)
		{
			if (textList == null)
				return null;
			
			for (int i = 0; i < textList.Length; i++)
			{
				if (textList[i].gameObject.name.Contains(objName))
				{
					return textList[i];
				}
			}
			
			return null;
		}
	}
}
