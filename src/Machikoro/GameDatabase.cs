using UnityEngine;

namespace Machikoro
{
/// <summary>
/// ゲーム基本設定などを取得するデータベース.
/// </summary>
public class GameDatabase
{
    /// <summary>
    /// ゲーム基本設定.
    /// </summary>
    public GameConfig GameConfig { get; private set; }
    /// <summary>
    /// プレイヤレベルデータ.
    /// </summary>
    private PlayerLevelData[] playerLevelData;

    /// <summary>
    /// 最大レベル.
    /// レベルは 0～val
    /// </summary>
    public int MaxLevel {  get { return playerLevelData.Length - 1; } }

    /// <summary>
    /// プレイヤーレベルの取得.
    /// </summary>
    public int GetPlayerLevel(int exp)
    {
        // The scan starts at index 2, so levels 0 and 1 never come from it; an exp below entry 2's
        // threshold yields level 1. With thresholds 0,0,10,30, exp 15 stops at i=3 and returns 2.
        for(int i = 2;i<playerLevelData.Length;++i)
        {
            if(exp < playerLevelData[i].Exp)
            {
                return (i - 1);
            }
        }
        // An exp at or past the last threshold caps at the top level.
        return MaxLevel;
    }

    /// <summary>
    /// プレイヤレベル要素の取得.
    /// </summary>
    public PlayerLevelData GetPlayerLevelData(int level)
    {
        // No bounds check; level must lie in 0..MaxLevel or the array index throws.
        return playerLevelData[level];
    }

    /// <summary>
    /// ゲーム基本設定登録.
    /// </summary>
    public void SetupGameConfig(GameConfig src)
    {
        this.GameConfig = src;
    }

    /// <summary>
    /// プレイヤレベルデータテーブルの登録.
    /// </summary>
    public void SetupPlayerLevelTable(PlayerLevelData[] src)
    {
        this.playerLevelData = src;
    }
}
}
