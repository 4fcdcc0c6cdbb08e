/*
 * Shows only the child display whose Digit matches how many digits the value has. Awake keys the
 * children by Digit, and SetValue passes value and time to the matching child and deactivates the
 * others.
 */
namespace UI
{
	using System.Collections.Generic;
	using UnityEngine;

	public class ImageValueRootAdjustPosition : EngineBehaviour
	{
		private SortedList<int, ImageFontValueRootForAdjustPosition> dataList = new SortedList<int, ImageFontValueRootForAdjustPosition>();
		private IList<ImageFontValueRootForAdjustPosition> dataListForSearch;
		private int value;

		void Awake()
		{
			dataList.Clear();

			var imageFontValueRootList = GetComponentsInChildren<ImageFontValueRootForAdjustPosition>();
			for(int index = 0; index < imageFontValueRootList.Length; ++index)
			{
				var key = (int)imageFontValueRootList[index].Digit;
				// SortedList.Add throws if two children share a Digit.
				dataList.Add(key, imageFontValueRootList[index]);
			}

			dataListForSearch = dataList.Values;
		}

		void Update()
		{
		}

		public int GetValue()
		{
			return this.value;
		}

		/*!
		 * @brief 値のセット
		 */
		public void SetValue(int value, float time)
		{
			this.value = value;

			int settingDigit = 0;
			for(int enumIndex = 0, enumLength = Utils.EnumLength<EMoneyDigit>(); enumIndex < enumLength; ++enumIndex)
			{
				int no = (int)Mathf.Pow(10, enumIndex);
				if(enumIndex == 0)
				{
					no = 1;
				}

				// settingDigit becomes the digit count minus one: for 4500 the quotients are 4500,
				// 450, 45 and 4, giving 3. Values below 10, including negative ones, give 0.
				var check = value / no;
				if(check < 10)
				{
					settingDigit = enumIndex;
					break;
				}
			}

			ImageFontValueRootForAdjustPosition target;
			if(dataList.TryGetValue(settingDigit, out target))
			{
				target.SetValue(value, time);	
			}

			for(int dataListIndex = 0; dataListIndex < dataListForSearch.Count; ++dataListIndex)
			{
				// If no child has that key, target is null and every child is hidden.
				bool active = (target == dataListForSearch[dataListIndex]);
				dataListForSearch[dataListIndex].gameObject.SetActive(active);
			}
		}

	}
}
