/*
 * Pooled list of dice buttons built on BasicList. SetAvatarList stores the data, and ResetList
 * sizes the list from it and binds rows from the top. UpdateObjects binds each pooled row to the
 * data entry at its offset from topIndex. SelectDiceButton marks the row whose bound dice id
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UI
{
	public class DiceSelectList : BasicList
  {
    /// <summary>
    /// 各ボタンのスクリプトリスト.
    /// </summary>
    private DiceListButtonRoot[] buttonScriptList;

    private List<UiScene.LocalDiceData> diceList;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();

      // Looks up each row's DiceListButtonRoot once, including inactive children, so row j and
      // buttonScriptList[j] stay paired.
      this.buttonScriptList = new DiceListButtonRoot[objectList.Length];
      for (int i = 0; i < this.buttonScriptList.Length; i++) {
        buttonScriptList[i] = objectList[i].GetComponentInChildren<DiceListButtonRoot>(true);
      }

      this.RegisterButtons(gameObject);
    }

    /// <summary>
    /// リストの設定.
    /// </summary>
    /// <param name="list">List.</param>
    public void SetAvatarList(List<UiScene.LocalDiceData> list)
    {
      // The list is kept by reference, and it is shown only after the next ResetList.
      this.diceList = list;
    }

    /// <summary>
    /// リストの再作成・表示を更新.
    /// </summary>
    public void ResetList()
    {
      // Does nothing until SetAvatarList has supplied a list.
      if (this.diceList == null) {
        return;
      }

      int num = this.diceList.Count;

      this.ResetList(num);

      this.UpdateObjects(0);
    }

    public void SelectDiceButton(int diceId)
    {
      if (this.buttonScriptList == null) {
        return;
      }

      // Searches only the rows currently bound. The first match is selected, and other rows are
      // not deselected.
      for (int i = 0; i < this.buttonScriptList.Length; ++i) {
        if (this.buttonScriptList[i].DiceId == diceId) {
          this.buttonScriptList[i].SetSelectButton(true);
          break;
        }
      }
    }

    protected override bool CreateButtonList()
    {
      if (this.objectList == null) {
        return false;
      }

      int num = this.objectList.Length;
      this.objectButtonList = new ButtonBase[num];

      for (int i = 0; i < this.objectList.Length; ++i) {
        // Finds one ButtonBase per row object, without including inactive children.
        this.objectButtonList[i] = this.objectList[i].GetComponentInChildren<ButtonBase>();
      }

      return true;
    }

    /// <summary>
    /// 上部インデックス表示で表示を更新.
    /// </summary>
    protected override void UpdateObjects(int topIndex)
    {
      if (this.diceList == null) {
        return;
      }

      int j = 0;

      // Row j shows data entry topIndex + j, and rows past ObjectListNum are hidden. With topIndex
      // 3 and 5 rows, the rows show entries 3 to 7.
      for (int i = topIndex, len = this.objectList.Length + topIndex; i < len; ++i) {
        if (i >= this.ObjectListNum) {
          this.objectList[j].SetActive(false);
          j++;
          continue;
        }

        this.objectList[j].SetActive(true);

        DiceListButtonRoot button = this.buttonScriptList[j];
        int diceId = diceList[i].diceId;
        int stock = diceList[i].stock;
        bool infStock = diceList[i].infStock;
        // A dice is usable only when owned and either infinite or with stock above 0. An owned
        // dice with stock 0 and no infinite flag is disabled, while an infinite one stays enabled
        // at 0.
        bool enable = diceList[i].have
          && ((stock > 0 && infStock == false) || infStock == true);
        button.SetDiceInfo(i, diceId, enable, stock, infStock);

        j++;
      }
    }
	}
}
