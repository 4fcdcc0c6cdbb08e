/*
 * Switches between the deck select panel and the deck edit panel, so that only one of the two is
 * animated in at a time. Each switch animates the new panel in and the other panel out. The
 * remaining methods pass button choices through to whichever panel holds those buttons.
 */
using UnityEngine;

namespace UI
{
  public class DeckEditMenuRoot : EngineBehaviour
  {
    public DeckEditMenu EditMenu;
    public DeckSelectMenu SelectMenu;

    enum MenuState
    {
      State_Select,
      State_Edit,
      State_Num
    }

    /// <summary>
    /// Starts at State_Num, which matches neither real state, so the first call to either
    /// ShowEditMenu or ShowSelectMenu always runs.
    /// </summary>
    MenuState state = MenuState.State_Num;

    public void ShowEditMenu()
    {
      // Returns early so that a repeated call does not replay the in animation on a panel that is
      // already shown.
      if (state == MenuState.State_Edit)
      {
        return;
      }

      // The object is activated before the animation plays, because an inactive object would not
      // show it.
      EditMenu.gameObject.SetActive(true);
      EditMenu.ShowMenu();
      EditMenu.ShowNone();

      SelectMenu.HideMenu();

      state = MenuState.State_Edit;
    }

    public void ShowEditBuildingAdd()
    {
      EditMenu.ShowAddBuilding();
    }

    public void ShowEditBuildingRemove()
    {
      EditMenu.ShowRemoveBuilding();
    }

    public void ShowEditNone()
    {
      EditMenu.ShowNone();
    }

    public void ShowSelectMenu()
    {
      if (state == MenuState.State_Select)
      {
        return;
      }

      SelectMenu.gameObject.SetActive(true);
      SelectMenu.ShowMenu();
      SelectMenu.ShowBackButton();

      EditMenu.HideMenu();

      state = MenuState.State_Select;
    }

    public void ShowSelectBackButton()
    {
      SelectMenu.ShowBackButton();
    }

    public void ShowSelectCloseDeckButton()
    {
      SelectMenu.ShowCloseDeckButton();
    }

    /// <summary>
    /// Toggles only the root object and leaves state unchanged, so after hiding and showing again,
    /// a ShowEditMenu or ShowSelectMenu call for the current state still returns early.
    /// </summary>
    public void ShowMenu()
    {
      gameObject.SetActive(true);
    }

    public void HideMenu()
    {
      gameObject.SetActive(false);
    }
  }
}
