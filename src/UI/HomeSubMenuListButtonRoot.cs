/*
 * Per-slot holder that HomeSubMenuList writes to; SetInfo unpacks a HomeSubMenuItem into its
 * HomeSubMenuListButton and ignores a null item.
 */
using UnityEngine;
using UnityEngine.UI;

using Photon;

namespace UI
{
    /// <summary>
    /// リストobjButtonRoot ボタン クラス.
    /// </summary>
    public class HomeSubMenuListButtonRoot : EngineBehaviour
    {
        public GameObject ButtonRoot;

        public HomeSubMenuListButton ButtonScript;
        
        private RectTransform trans;

        void Update()
        {
        }

        /// <summary>
        /// Reads through ButtonScript, which must be assigned.
        /// </summary>
        public int BadgeNum { get{ return ButtonScript.BadgeNum; } }

        public void SetInfo(HomeSubMenuItem item, Sprite image)
        {
            if (item == null)
            {
                return;
            }

            ButtonScript.SetInfo(item.index, item.id, item.name, item.badgeNum, image, item.isConstruct);
        }
    }
}
