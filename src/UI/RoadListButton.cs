/*
 * Shows one road type tile for a map, chosen by road type from the map's road sprite set.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class RoadListButton : EngineBehaviour
    {
        public Image RoadImage;
        public GameObject Brush;

        public int RoadIndex { get; private set; }
        public int MapID { get; private set; }
        public ERoadType RoadType {
            get {
                if( RoadIndex < 0 ) return ERoadType.Type_None;
                // Negative indexes read as Type_None; all others are cast straight to ERoadType.
                return (ERoadType)RoadIndex;
            }
        }

        public void SetRoadInfo(int mapID, int index)
        {
            RoadIndex = index;
            MapID = mapID;

            // A negative road index or a map id below 1 clears the image and hides Brush.
            if (RoadIndex < 0 || MapID < 1)
            {
                RoadImage.overrideSprite = null;
                Brush.SetActive(false);
            }
            else if (RoadImage != null)
            {
                Brush.SetActive(true);

                int roadTypeIndex = RoadTypeTexIndex( RoadType );
                Sprite[] tiles;
                {
                    // Map ids are padded to three digits: 7 gives tile_land_007.
                    string stageName = "tile_land_" + string.Format("{0:D3}", MapID);
                    tiles = ResourceManager.GetRoadSprites( stageName );
                }
                RoadImage.overrideSprite = tiles[roadTypeIndex];
            }
        }

        private int RoadTypeTexIndex( ERoadType roadType )
        {
            int texIndex = 0;
            switch( roadType )
            {
                // Sprite order within a set: Road 0, Gravel 1, Rail 2, Base 3; other types use 0.
                case ERoadType.Type_Base:   texIndex = 3; break;
                case ERoadType.Type_Road:   texIndex = 0; break;
                case ERoadType.Type_Gravel: texIndex = 1; break;
                case ERoadType.Type_Rail:   texIndex = 2; break;
                default:                    texIndex = 0; break;
            }
            return texIndex;
        }
    }
}
