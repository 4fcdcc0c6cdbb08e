using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using MasterData;
using LitJson;

/// <summary>
/// Each trailing comment gives the type stored under that key. Keys with no comment have no stated
/// type here.
/// </summary>
public enum GameProps
{
    RandomSeed,         // System.Int32 GetOnceSeed
    BattleMap,          // System.Int32 Map.GetBattleMap
    EffectOrder,        // System.Int32[]  
    MaxInitialCardNum,       
    MaxActivatableCardNum,   
    InitialCoin,             
    TurnIncome,              
    StartPlayerIndex,   // System.Int32
    Turns,                   
    AccoutingTruns,          
    NumOfTableCardToWin,     
    PermanentTableCards,     
    TableCardIds,            
    TableCardLevels,         
}

public enum PlayerProps
{
    AvatarId,           // System.Int32
    CardIds,            // System.Int32[]
    CardLevels,         // System.Int32[]
    ClientIndex,        // System.Int32
    PlayerIndex,        // System.Int32
    IsReady,            // System.Boolean
}

/// <summary>
/// RoomProps.IsReady is 0 and PlayerProps.IsReady is 5. They share a name but are separate keys in
/// separate enums.
/// </summary>
public enum RoomProps
{
    IsReady
}
