/*
 * Shows a dice result over a player's position. Play picks a one- or two-dice layout, fills the
 * dot setters, writes a signed offset text and starts the loop animation. Update keeps the canvas
 * enabled only while that animation is playing.
 */
using UnityEngine;

public class BattleDiceValue : BattleSpriteAnimBase
{
    public UnityEngine.UI.Text IncDiceValueText;
    public GameObject[] Positions;
    public GameObject DiceValueRoot;
    public LoopAnimController LoopAnimController;
    public BattleDiceValueSetter[] DiceValueSetters;

    #region 定義

    private enum DiceIndex
    {
        dmy_Dice = 0,
        dmy_Dice0 = 1,
        dmy_Dice1 = 2,
    }

    #endregion 定義

    private int diceNum;

    /// <summary>
    /// 再生中か
    /// </summary>
    public bool IsPlaying { get { return this.LoopAnimController.IsPlaying; } }

    #region フレンドリープロパティ

    private Animator animator { get { return this.LoopAnimController.Animator; } }

    /// <summary>
    /// Only diceNum 2 selects the two-dice layout; 0, 1 or any other value uses the single setter.
    /// </summary>
    private bool isDiceNumOne { get { return (diceNum != (int)(DiceIndex.dmy_Dice1)); } }
    #endregion フレンドリープロパティ


    public void Play(int diceNum, int[] diceValues, int playerPos, int diceValueOffset)
    {
        this.gameObject.SetActive(true);

        this.diceNum = diceNum;

        // playerPos indexes Positions directly, so it must lie within that array.
        this.DiceValueRoot.transform.position = this.Positions[playerPos].transform.position;

        this.DiceValueSetters[0].gameObject.SetActive(this.isDiceNumOne);
        this.DiceValueSetters[1].gameObject.SetActive(!this.isDiceNumOne);
        this.DiceValueSetters[2].gameObject.SetActive(!this.isDiceNumOne);

        if (this.isDiceNumOne)
        {
            this.DiceValueSetters[0].SetValue(diceValues[0]);
        }
        else
        {
            this.DiceValueSetters[1].SetValue(diceValues[0]);
            this.DiceValueSetters[2].SetValue(diceValues[1]);
        }

        string incDiceValueText = string.Empty;

        // Positive offsets get an explicit plus, so 3 shows "+3". Negative values already carry
        // their minus, and zero shows nothing.
        if (diceValueOffset > 0)
        {
            incDiceValueText = "+" + diceValueOffset.ToString();
        }
        else if (diceValueOffset < 0)
        {
            incDiceValueText = diceValueOffset.ToString();
        }

        this.IncDiceValueText.text = incDiceValueText;

        this.LoopAnimController.Play();
    }

    public void Close()
    {
        // Stopping the animation hides the canvas on the next Update.
        this.LoopAnimController.Stop();
    }

    private void Update()
    {
        this.Canvas.enabled = IsPlaying;
    }
}
