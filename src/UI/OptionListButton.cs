/*
 * One selectable button of an option row. Its row tags it with the option item id, and it carries
 * a ButtonId that quality rows match against the selectable and current values.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// オプションリストのボタンスクリプトl.
	/// </summary>
	public class OptionListButton : EngineBehaviour
	{
		public ButtonBase Button;
		public int ButtonId;
                
		#region Member Variables

		private EOptionItem parentListId;
		
		#endregion

		void Awake()
		{
		}

		public void SetListId(EOptionItem id)
		{
			parentListId = id;
		}

		public EOptionItem GetListId()
		{
			return parentListId;
		}

		/// <summary>
		/// 選択状態の変更.
		/// </summary>
		/// <param name="selected">If set to <c>true</c> selected.</param>
		public void SetSelected(bool selected)
		{
			// Selected means hidden: the object is deactivated, and deselecting shows it again.
			gameObject.SetActive(!selected);
		}
	}
}
