/*
 * Detects a flick on touch 0 by polling InputManager once per Update call. A touch start arms the
 * detector, and movement deltas accumulate until their length reaches MoveThreshold. From then a
 * timer runs until FlickTimeOutTime. Lifting the touch, a new touch start or the timeout clears
 * all state. Callers read FlickedAmount, IsActive and IsMoving between Update calls, and Setup is
 * needed only when the defaults should change.
 */
using UnityEngine;

/// <summary>
/// フリックジェスチャ判定
/// フリック：数十px以内の速いスワイプ（単発の動き） 
/// </summary>
public class FlickGesture
{
    /// <summary>
    /// フリック入力を終了する時間
    /// 一定時間動きがなければ終了する
    /// </summary>
    public float FlickTimeOutTime = 0.1f;
    
    /// <summary>
    /// フリックの移動許容量
    /// この値を下回る間はIsMovingがfalseとなる
    /// </summary>
    public float MoveThreshold = 10f;
    
    /// <summary>
    /// 入力された移動量の累積値
    /// </summary>
    public Vector2 FlickedAmount { get; private set; }
    
    /// <summary>
    /// フリック入力が有効か
    /// </summary>
    public bool IsActive { get; private set; }
    
    /// <summary>
    /// 移動量が許容量を超えたか
    /// </summary>
    public bool IsMoving { get; private set; }
    
    /// <summary>
    /// フリックのタイムアウト用タイマー
    /// </summary>
    public float FlickTimer { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="flickTime">タイムアウト秒数</param>
    /// <param name="moveThreshold">フリックの移動許容量</param>
    public void Setup(float flickTime, float moveThreshold)
    {
        FlickTimeOutTime = flickTime;
        MoveThreshold = moveThreshold;
        Reset();
    }

    /// <summary>
    /// フリック入力を初期化
    /// </summary>
    public void Reset()
    {
        FlickedAmount = Vector2.zero;
        IsActive = false;
        IsMoving = false;
        FlickTimer = 0;
    }

    /// <summary>
    /// 状態を文字列で返す
    /// </summary>
    public override string ToString()
    {
        return this.FlickedAmount + ", IsActive:" + IsActive + ", IsMoving:" + IsMoving + ", FlickTimer: " + FlickTimer;
    }

    /// <summary>
    /// フリックジェスチャの検出を更新します
    /// </summary>
    public void Update()
    {
        // Passing true ignores UI obstruction, so a touch that begins over UI still arms the
        // detector.
        if (InputManager.IsInputBegan(0, true))
        {
            this.Reset();
            this.IsActive = true;
        }

        if (this.IsMoving)
        {
            FlickTimer += Engine.GameDeltaTime;
            // The timer counts from the frame after IsMoving turns on and further motion never
            // rewinds it, so with 0.1 the flick lasts about 0.1 s however long the finger keeps
            // moving.
            if (FlickTimer >= FlickTimeOutTime)
            {
                this.Reset();
            }
        }

        // After a timeout Reset in this same frame, IsActive is false, so nothing accumulates
        // until the next touch begins.
        if (InputManager.IsInputMoved(0, true))
        {
            if (this.IsActive && !this.IsMoving)
            {
                FlickedAmount += InputManager.GetVurtualDeltaPosition(0);
                
                // Squared lengths avoid a square root: with MoveThreshold 10, an accumulated (6,
                // 8) has sqrMagnitude 100 and counts as moving.
                if (FlickedAmount.sqrMagnitude >= MoveThreshold * MoveThreshold)
                {
                    this.IsMoving = true;
                }
            }
            else if (this.IsMoving)
            {
                FlickedAmount += InputManager.GetVurtualDeltaPosition(0);
            }
        }

        if (InputManager.IsInputEnded(0, true))
        {
            this.Reset();
        }
    }
}
