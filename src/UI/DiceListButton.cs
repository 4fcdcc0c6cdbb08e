/*
 * List button for one dice. SetDiceInfo records the data index and dice id, shows the icon, shows
 * Key when the dice is not usable, and switches the stock display between digits and an infinity
 * mark. SetSelected swaps BoardObj and SelectObj before passing the call on to ButtonBase.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class DiceListButton : ButtonBase
	{
    public int DiceId { get; private set; }

    public bool IsEnable { get; private set; }

    public Image ImangeObj;

    public GameObject Key;

    public GameObject[] SelectObj;

    public GameObject BoardObj;

    /// <summary>
    /// The dice's position in the data list, not the pooled row's position. GetIndex returns it.
    /// </summary>
    private int dataIndex;

    public GameObject Num_0;
    public GameObject Num_00;
    public GameObject Num_Inf;
    public ImageFontValueRoot DiceStock;

    public void SetDiceInfo(int index, int diceId, bool enable, int stock, bool inf)
    {
      dataIndex = index;
      DiceId = diceId;
      IsEnable = enable;
      if (ImangeObj != null) {
        ImangeObj.overrideSprite = ResourceManager.GetDiceIcon(diceId);
      }
      if (Key != null) {
        Key.SetActive(!enable);
      }
      // Infinite stock hides the digit objects and shows the infinity mark, but the stock value is
      // still written.
      Num_0.SetActive(!inf);
      Num_00.SetActive(!inf);
      Num_Inf.SetActive(inf);
      DiceStock.SetValue(stock, 0);
    }

    public int GetIndex()
    {
      return dataIndex;
    }

    public override void SetSelected(bool set, bool soundOn = false, bool isRefresh = false)
    {
      if (BoardObj != null) {
        // Selection hides the board and shows every select object, and deselection does the
        // reverse.
        BoardObj.SetActive(!set);
      }
      if (SelectObj != null) {
        for (int i = 0; i < SelectObj.Length; ++i) {
          SelectObj[i].SetActive(set);
        }
      }
      base.SetSelected(set, soundOn, isRefresh);
    }
	}
}
