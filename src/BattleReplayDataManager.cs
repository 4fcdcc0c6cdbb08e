// --------------------
// BattleReplayDataManager.cs
// 2017/01/26
//
// @brief リプレイデータ管理
// --------------------


using Machikoro;
using Machikoro.Battle;


/// <summary>
/// リプレイデータ管理
/// </summary>
public class BattleReplayDataManager : EngineSingleton<BattleReplayDataManager>
{
}
