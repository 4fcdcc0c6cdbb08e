/*
 * Holds a sprite array set in the inspector and returns sprites by index or by name.
 */
using UnityEngine;

namespace UI
{
	// 配置したスプライトを管理するだけのクラス
	public class ShopContentImageList : EngineBehaviour
	{
		public Sprite[] ImageList;

		public Sprite GetImage( int index )
		{
			if (ImageList == null)
			{
				return null;
			}
			// Out-of-range indexes, negatives included, return null.
			if (index < 0 || ImageList.Length <= index)
			{
				return null;
			}
			return ImageList[index];
		}

		/// <summary>
		/// Image名から取得する関数
		/// </summary>
		/// <param name="name">Image名</param>
		/// <returns></returns>
		public Sprite GetImage(string name)
		{
			if (ImageList == null)
			{
				return null;
			}

			// Returns the first sprite whose name matches exactly, or null if none does.
			for (int i = 0; i < ImageList.Length; i++)
			{
				if (ImageList[i].name == name)
				{
					return ImageList[i];
				}
			}

			return null;
		}

		void Awake()
		{
			return;
		}

    };
}
