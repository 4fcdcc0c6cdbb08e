/*
 * Wraps the slider of a volume row. SetBar writes a 0 to 1 rate into the slider found in Awake,
 * GetBar reads it back, and OnValueChanged stretches Bg horizontally to match.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// オプションリストのバースクリプト.
	/// </summary>
	public class OptionListBar : EngineBehaviour
	{
		public GameObject Icon;
		public GameObject Bg;

		#region Member Variables

		private int parentListId;
		private Slider slider;
		#endregion

		public void SetListId(int id)
		{
			parentListId = id;
		}

		public int GetListId()
		{
			return parentListId;
		}

		void Awake()
		{
			slider = this.gameObject.GetComponentInChildren<Slider>();
		}

		/// <summary>
		/// バー表示を設定
		/// </summary>
		/// <param name="rate">Rate. 0 ～ 1.0</param>
		public void SetBar(float rate)
		{
			if(Icon==null ||Bg ==null || slider == null)
			{
				return;
			}
			slider.value = rate;
		}

		public float GetBar()
		{
			if(slider == null)
			{
				return 0.0f;
			}
			return slider.value;
		}

		public void OnValueChanged()
		{			
			if(Bg ==null||slider == null)
			{
				return;
			}
			// The Bg width follows the value; for example, 0.5 gives half scale on x.
			Bg.transform.localScale = new Vector3(slider.value ,1.0f,1.0f);
		}
	}
}
