/*
 * Shows one town background choice. It stores the map type, sets the icon from ResourceManager,
 * and sets the name from the common text key "TownBGType" plus the number (3 gives "TownBGType3").
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class TownBGButton : EngineBehaviour
	{
		public Image BGImage;
		public Text BGName;

		public int MapType { get; private set; }

		/// <summary>
		/// 背景タイプのセット.
		/// </summary>
		/// <param name="mapType">背景タイプ</param>
		public void SetBGType(int mapType)
		{
			MapType = mapType;

			if(BGImage != null) {
				Sprite bgIcon = ResourceManager.GetDeckBgIcon(MapType);
				BGImage.overrideSprite = bgIcon;
			}
		
			TextTable table = ResourceManager.CommonTextTable;
			BGName.text = table.GetFormatText("TownBGType" + MapType);
		}
	}
}
