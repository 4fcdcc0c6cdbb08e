/*
 * Draws a die face from dot images. SetValue hides every image, then enables the ones that
 * TargetImageTable lists for the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleDiceValueSetter : EngineBehaviour
{
    public Image[] Images;

    #region 定義

    private enum ImageIndex
    {
        dot_1,
        dot_C,
        dot_RT,
        dot_RC,
        dot_RB,
        dot_LT,
        dot_LC,
        dot_LB,
    }

    /// <summary>
    /// Row n-1 lists the dots for face n. Images must be ordered like ImageIndex, because its
    /// values index Images.
    /// </summary>
    private static ImageIndex[][] TargetImageTable =
    {
        new ImageIndex[] { ImageIndex.dot_1 },
        new ImageIndex[] { ImageIndex.dot_LT, ImageIndex.dot_RB },
        new ImageIndex[] { ImageIndex.dot_LT, ImageIndex.dot_C, ImageIndex.dot_RB },
        new ImageIndex[] { ImageIndex.dot_LT, ImageIndex.dot_LB, ImageIndex.dot_RT, ImageIndex.dot_RB },
        new ImageIndex[] { ImageIndex.dot_LT, ImageIndex.dot_LB, ImageIndex.dot_C, ImageIndex.dot_RT, ImageIndex.dot_RB },
        new ImageIndex[] { ImageIndex.dot_LT, ImageIndex.dot_LC, ImageIndex.dot_LB, ImageIndex.dot_RT, ImageIndex.dot_RC, ImageIndex.dot_RB },
    };

    #endregion 定義

    public void SetValue(int diceValue)
    {
        foreach (var image in this.Images)
        {
            image.enabled = false;
        }

        // diceValue must be 1 to 6. For example, 3 reads row 2 and enables dot_LT, dot_C and
        // dot_RB.
        var targetImages = TargetImageTable[diceValue - 1];

        foreach (var ti in targetImages)
        {
            this.Images[(int)ti].enabled = true;
        }
    }
}
