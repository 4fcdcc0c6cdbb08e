/*
 * Wraps a DiceListButton for one list row and forwards data and selection to it. SetSelectButton
 * passes soundOn false and isRefresh true.
 */
using UnityEngine;

namespace UI
{
  public class DiceListButtonRoot : EngineBehaviour {

    /// <summary>列ごとのボタンオブジェクト.</summary>
    public GameObject ButtonRoot;

    public DiceListButton ButtonScript;

    public int DiceId {
      get {
        return ButtonScript.DiceId;
      }
    }

    public void SetDiceInfo(int index, int diceId, bool enable, int stock, bool inf)
    {
      ButtonScript.SetDiceInfo(index, diceId, enable, stock, inf);
    }

    public void SetSelectButton(bool isSelect)
    {
      ButtonScript.SetSelected(isSelect, false, true);
    }
  }
}
