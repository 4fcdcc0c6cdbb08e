/*
 * A room menu that passes search results to its list, shows an empty-results notice and gates
 * input. Show activates the menu and then rebuilds the list, while UpdateList rebuilds without
 * changing visibility.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuFriendBattleRoomMenu : EngineBehaviour
    {
        public BattleMenuFriendBattleRoomList List;
        public GameObject NoneDataText;

        public ButtonBase SearchButton;

        public void SetListData(List<PhotonRoom.SearchRoomInfo> list)
        {
            List.SetListData(list);

            if (NoneDataText != null)
            {
                // The notice needs a non-null empty list; a null list leaves it hidden.
                NoneDataText.SetActive(list != null && list.Count <= 0);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            if (List != null)
            {
                List.Reset();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void UpdateList()
        {
            if (List != null)
            {
                List.Reset();
            }
        }

        /// <summary>
        /// Turns list input and the search button on or off together.
        /// </summary>
        public void SetEnableInput(bool enable)
        {
            if (List != null)
            {
                List.AllowInput = enable;
            }

            if (SearchButton != null)
            {
                SearchButton.interactable = enable;
            }
        }
    }
}
