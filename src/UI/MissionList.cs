/*
 * Lists the missions for the current tab using BasicList's pooled rows. Reset asks the
 * UiSceneManager for the mission menu view model, takes that tab's data and redraws from the top.
 * UpdateObjects gives each row its data and list index, and UpdateTime later uses that stored
 * index to refresh only the time labels.
 */
using UnityEngine;
using System.Collections.Generic;
using UiScene;

namespace UI
{
    public class MissionList : BasicList
    {
        private MissionListButtonRoot[] buttonScriptList;
        private List<MissionListData> dataList;

        public void Reset()
        {
            // CurrentTabType is read on each Reset, so the list follows whichever tab is selected
            // at that moment.
            MissionListViewModel vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<MissionListViewModel>( (int)UiSceneId.MissionMenuMain );

            dataList = vm.GetList( vm.CurrentTabType );

            if( dataList == null )
            {
                return;
            }

            var num = dataList.Count;

            ResetList( num );

            UpdateObjects( 0 );
        }

        public int GetMissionCount()
        {
            return ObjectListNum;
        }

        public void SetVisible( bool visible )
        {
            gameObject.SetActive( visible );
        }

        public void UpdateTime()
        {
            if( dataList == null )
            {
                return;
            }

            // Skips rows that UpdateObjects hid. Each active row carries the data index it was
            // given, so rows and entries stay matched after scrolling.
            var num = objectList.Length;

            for( var index = 0; index < num; ++index )
            {
                if( !objectList[index].activeSelf )
                {
                    continue;
                }

                var buttonScript = buttonScriptList[index];
                var dataIndex = buttonScript.GetDataIndex();
                var data = dataList[dataIndex];

                if( data == null )
                {
                    continue;
                }

                buttonScript.UpdateTime( ref data );
            }
        }

        protected override void Awake()
        {
            base.Awake();

            buttonScriptList = new MissionListButtonRoot[objectList.Length];

            for (var i = 0; i < buttonScriptList.Length; ++i )
            {
                // Passing true finds the scripts even on rows that start inactive.
                buttonScriptList[i] = objectList[i].GetComponentInChildren<MissionListButtonRoot>( true );
            }
            
            RegisterButtons( gameObject );
        }

        protected override void UpdateObjects( int topIndex )
        {
            if( dataList == null )
            {
                return;
            }

            var index = 0;

            for( int i = topIndex, trueMax = topIndex + objectList.Length; i < trueMax; i++ )
            {
                if( i >= ObjectListNum )
                {
                    objectList[index].SetActive( false );
                    index++;
                    continue;
                }

                objectList[index].SetActive( true );

                var scriptData = buttonScriptList[index];

                var data = dataList[i];

                // Passes i, the data index, so the row can find its entry again in UpdateTime.
                scriptData.SetInfo( ref data, i );

                index++;
            }
        }
    }
}
