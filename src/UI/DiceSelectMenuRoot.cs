/*
 * Dice selection panel. ShowMenu filters the dice data, gives it to DiceSelectList and shows a
 * placeholder in the detail area. UpdateDiceInfo then fills that area with a dice's icon, name,
 * text and stock. The open and close animations play on Animator by full-path hash, and the
 * IsPlaying methods let callers wait for them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;

namespace UI
{
	public class DiceSelectMenuRoot : EngineBehaviour
  {
    public DiceSelectList DiceList;

    public GameObject BackButton;

    public Image DiceIcon;
    public Text DiceName;
    public Text DiceInfo;
    public GameObject Num_0;
    public GameObject Num_00;
    public GameObject Num_Inf;
    public ImageFontValueRoot DiceStock;

    private static readonly int AnimationNameHash_In  = Animator.StringToHash("Base Layer.In");
    private static readonly int AnimationNameHash_Out  = Animator.StringToHash("Base Layer.Out");

    public Animator Animator;

    private List<UiScene.LocalDiceData> diceListData;

    public void ShowMenu(bool enableBack, List<UiScene.LocalDiceData> list)
    {
      // Keeps dice with stock above 0, plus dice id 0 whatever its stock, so id 5 with stock 0 is
      // dropped. The list shows this filtered copy, not the caller's list.
      diceListData = list.Where(x => x.stock > 0 || x.diceId == 0).ToList();

      gameObject.SetActive(true);

      this.SetEnableList(true);

      if (DiceList != null) {
        DiceList.SetAvatarList(this.diceListData);
        DiceList.ResetList();
      }

      // The placeholder uses dice id 0 and the DiceNoneData text. UpdateDiceInfo turns the stock
      // display on, so it is hidden again right after, until a dice is chosen.
      this.UpdateDiceInfo(0, ResourceManager.CommonTextTable.GetText("DiceNoneData"), string.Empty, 1, true);
      DiceStock.gameObject.SetActive(false);

      if (BackButton != null) {
        BackButton.SetActive(enableBack);
      }
    }

    public void HideMenu()
    {
      gameObject.SetActive(false);
    }

    public void SetEnableList(bool enable)
    {
      if (DiceList == null) {
        return;
      }

      // Turns input on the list on or off. ShowMenu always turns it on.
      DiceList.AllowInput = enable;
    }

    /// <summary>
    /// アバター情報を表示.
    /// </summary>
    public void UpdateDiceInfo(int diceId, string name, string info, int stock, bool inf)
    {
      if (this.DiceIcon != null) {
        DiceIcon.overrideSprite = ResourceManager.GetDiceIcon(diceId);
      }
      if (this.DiceName != null) {
        this.DiceName.text = name;
      }
      if (this.DiceInfo != null) {
        this.DiceInfo.text = info;
      }
      if (this.DiceStock != null) {
        // Only DiceStock is null-checked here, so the three Num objects must be assigned whenever
        // DiceStock is.
        DiceStock.gameObject.SetActive(true);
        Num_0.SetActive(!inf);
        Num_00.SetActive(!inf);
        Num_Inf.SetActive(inf);
        DiceStock.SetValue(stock, 0);
      }
    }

    public void SelectDiceButton(int diceId)
    {
      if (DiceList != null) {
        DiceList.SelectDiceButton(diceId);
      }
    }

    public void StartOpenAnimation()
    {
      if (Animator == null) {
        return;
      }

      Animator.Play(AnimationNameHash_In);
    }

    public void StartCloseAnimation()
    {
      if (Animator == null) {
        return;
      }

      Animator.Play(AnimationNameHash_Out);
    }

    public bool IsPlayingAnimation()
    {
      if (Animator == null) {
        return false;
      }

      // True until the current state on layer 0 has played through once (normalized time 1),
      // whatever that state is.
      if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
        return true;
      }

      return false;
    }

    public bool IsPlayingOpenAnimation()
    {
      if (Animator == null) {
        return false;
      }

      // True while the In state is current on layer 0, even after it has finished playing.
      return Animator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_In;
    }
	}
}
