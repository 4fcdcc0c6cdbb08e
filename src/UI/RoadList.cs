/*
 * Lists road types for a map as a scrolling list of pooled buttons, with one extra row at the top
 * that carries no road. A row index maps to road index minus one, so the first row's
 * RoadListButton receives -1 and the rows after it receive 0 upward. When the list scrolls, the
 * road index of the selected button is saved, so that UpdateObjects can select the row showing
 * that road again when it refills.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class RoadList : BasicList
    {
        /// <summary>
        /// -10 means nothing is saved; road indexes in this list start at -1, so the sentinel never
        /// matches a row.
        /// </summary>
        private int preSelected = -10;
        

        public int MapType { get; set; }

        protected override void Update()
        {
            base.Update();
        }

        protected override void Initialize()
        {
            // Five rows: the empty row plus road indexes 0 to 3.
            int newListNum = 4 + 1;
            ResetList(newListNum);

			UpdateObjects( 0 );
			
            
            if( null != Engine.SceneBase )
            {
                Engine.SceneBase.RegisterButtons( gameObject );
            }
        }

        public void SetMapType( int type )
        {
            // Setting the same map again does nothing; a new map refills the rows from index 0
            // with the new tiles.
            if (MapType == type)
            {
                return;
            }
            // 切替
            MapType = type;
            UpdateObjects( 0 );
        }
        
        public override void OnScrollValueChanged(float scroll) {
            preSelected = -10;
            if( objectButtonList != null ) {
                for (int i = 0; i < objectButtonList.Length; i++) {
                    // Only the first selected button is read; preSelected stays -10 when none is
                    // selected or it has no RoadListButton parent.
                    if (objectButtonList[i].IsSelected) {
                        RoadListButton roadListButton = objectButtonList[i].GetComponentInParent<RoadListButton>();
                        if (roadListButton != null) {
                            preSelected = roadListButton.RoadIndex;
                        }
                        break;
                    }
                }
            }

            base.OnScrollValueChanged(scroll);
        }

        protected override void UpdateObjects(int topIndex)
        {
			int objIndex = 0;
			for( int index = topIndex, endIndex = topIndex + objectList.Length; index < endIndex; ++index )
			{
				if( index >= ObjectListNum )
				{
					objectList[objIndex].SetActive( false );
					++objIndex;
					continue;
				}
				
				objectList[objIndex].SetActive( true );
                RoadListButton roadButton = objectList[objIndex].GetComponentInChildren<RoadListButton>();
                if (roadButton != null)
                {
					// Row index 0 becomes road index -1, and index 3 becomes road index 2.
					roadButton.SetRoadInfo( MapType, index - 1 );
                    
                    if( preSelected == index - 1 ) {
                        objectButtonList[objIndex].SetSelected( true, false, true );
                    }
                }


				++objIndex;
			}
        }

        protected override bool CreateButtonList()
        {
            if (objectList == null)
            {
                return false;
            }
            int count = objectList.Length;
            // One ButtonBase per pooled object in objectList order, so objectButtonList[objIndex]
            // matches objectList[objIndex] in UpdateObjects.
            objectButtonList = new ButtonBase[count];
            for (int i = 0; i < objectList.Length; i++)
            {
                objectButtonList[i] = objectList[i].GetComponentInChildren<ButtonBase>();
            }

            return true;
        }

    }
}
