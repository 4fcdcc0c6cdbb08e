/*
 * Holds one row's button and forwards entry data to it. Each frame it hides the button while the
 * row lies outside the vertical screen range.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class EtcAnotherListButtonRoot : EngineBehaviour
	{
		public GameObject ButtonRoot;
		public EtcAnotherListButton ButtonScript;

        private RectTransform trans;


        private void Update()
        {
            if( trans == null )
            {
                trans = GetComponent<RectTransform>();
            }

            // The visible range is plus or minus half the virtual height. With a height of 1000, a
            // row at y = 520 is hidden and a row at y = 480 is shown.
            float screenHalfY = Engine.ScreenManager.VirtualGameHeight * 0.5f;
            var isOut = ( trans.position.y < -screenHalfY ) || ( trans.position.y > screenHalfY );

            if( isOut )
            {
                ButtonRoot.SetActive( false );
            }
            else if( !isOut )
            {
                ButtonRoot.SetActive( true );
            }
        }

		public void SetInfo( ref EtcAnotherData data )
		{
			ButtonScript.SetInfo( data.uniqueId, data.title );
		}
	}
}
