/*
 * Keeps at most one deck icon highlighted and shows only as many icons as there are decks. Every
 * icon is hidden in Awake, and prevSelection records which icon, if any, is currently highlighted.
 */
using UnityEngine;

namespace UI
{
  public class DeckSelection : EngineInitializeBehaviour
  {
    public DeckSelectionIndex[] SelectionList;

    void Awake()
    {
      for (int i = 0; i < SelectionList.Length; i++)
      {
        SelectionList[i].HideSelection();
      }
    }

    protected override void Initialize()
    {
      base.Initialize();
    }

    /// <summary>
    /// Only the first count icons stay active. For example, a count of 3 with five icons leaves
    /// icons 0 to 2 active.
    /// </summary>
    public void SetDeckCount(int count)
    {
      for (int i = 0; i < SelectionList.Length; i++)
      {
        SelectionList[i].gameObject.SetActive(i < count);
      }
    }

    /// <summary>
    /// A value of -1 means no icon is highlighted.
    /// </summary>
    int prevSelection = -1;

    public void SetSelectionIndex(int selection)
    {
      // Reselecting the current icon does nothing, so its delayed Idle animation is not restarted.
      if (selection == prevSelection)
      {
        return;
      }

      if (prevSelection >= 0)
      {
        SelectionList[prevSelection].HideSelection();
      }

      SelectionList[selection].PlaySelection();

      prevSelection = selection;
    }

    /// <summary>
    /// Resetting prevSelection to -1 lets the next SetSelectionIndex call highlight an icon again,
    /// even if it is the same one.
    /// </summary>
    public void SelectionOut()
    {
      for (int i = 0; i < SelectionList.Length; i++)
      {
        SelectionList[i].HideSelection();
      }

      prevSelection = -1;
    }
  }
}
