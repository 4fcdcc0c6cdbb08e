/*
 * Each frame, hides a road list row's ButtonRoot while its world y lies more than half the virtual
 * screen height from 0, and shows it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class RoadListButtonRoot : EngineBehaviour
    {
        public GameObject ButtonRoot;
        public RoadListButton ButtonScript;

        private RectTransform trans;

        void Update()
        {

            if (trans == null)
            {
                trans = GetComponent<RectTransform>();
            }

            // 画面外なら表示を切る
            float sceneScreenHalfHeight = Engine.ScreenManager.VirtualGameHeight * 0.5f;
            // With a virtual height of 1280, rows above 640 or below -640 are hidden.
            bool isOutOfScrennY = trans.position.y < -sceneScreenHalfHeight || trans.position.y > sceneScreenHalfHeight;
            if( isOutOfScrennY )
            {
                ButtonRoot.SetActive(false);
            }
            else if( !isOutOfScrennY )
            {
                ButtonRoot.SetActive(true);
            }
        }

    }
}
