/*
 * Displays one sub-menu entry. SetInfo records its id and index and writes its name, badge and
 * icon. For an entry under construction, it shows the marker object and makes the button
 * non-interactive. Each view part is optional and is skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

using Photon;

namespace UI
{   
    public class HomeSubMenuListButton : EngineBehaviour
    {
        public int BadgeNum { get; private set; }

        public int ItemId { get; private set; }

        public int ItemIndex { get; private set; }

        public Text MenuName;

        public HomeButtonBadge Badge;

        public Image Image;

        public ButtonBase ButtonRoot;

        public GameObject TestObject;
        
        void Awake()
        {
        }

        void Update()
        {
        }

        public void SetInfo(int index, int itemId, string menuName, int badgeNum, Sprite iconSprite, bool isConstruct = false)
        {
            ItemId = itemId;
            ItemIndex = index;

            if (MenuName != null)
            {
                MenuName.text = menuName;
            }

            UpdateBadge(badgeNum);

            if (Image != null)
            {
                Image.overrideSprite = iconSprite;
            }

            if (TestObject != null)
            {
                TestObject.SetActive(isConstruct);
            }
            if (ButtonRoot != null)
            {
                ButtonRoot.interactable = !isConstruct;
            }
        }

        public void UpdateBadge(int badgeNum)
        {
            // BadgeNum is stored even without a Badge view, so totals and later refreshes still
            // read the latest count.
            BadgeNum = badgeNum;
            if (Badge != null)
            {
                Badge.SetCount(badgeNum);
            }
        }
    }
}
