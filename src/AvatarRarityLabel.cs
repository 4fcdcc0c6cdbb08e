using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 宝石ランク専用。
/// レアリティラベル。
/// </summary>
public class AvatarRarityLabel : EngineBehaviour {

    /// <summary>
    /// ★アイコンのイメージ。
    /// 実際に書き換えられる物。
    /// </summary>
    public Sprite[] RaritySprites;
    //★アイコンのイメージ。実際に書き換えられる物。
    public Image RarityImage;


    /// <summary>
    /// レアリティを指定する。
    /// </summary>
    /// <param name="value"></param>
    public void SetRarity(Machikoro.AvatarRarity value) {
        // Rarity starts at 1. Values of 0 or below, or values above the number of sprites, leave
        // the current sprite unchanged.
        if (value <= 0 || (int)(value - 1) >= RaritySprites.Length) {
            return;
        }
        RarityImage.overrideSprite = RaritySprites[(int)(value - 1)];
    }
}
