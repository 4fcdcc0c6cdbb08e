/*
 * Keeps a game clock in hours from 0 to 24, advanced each frame while enabled and passed to the
 * sky control when one is set. The per-frame step is GameDeltaTime × TimeSpeed × FastForwardRate.
 * With base speed 0.05 and rate 1, one second moves the clock 3 minutes, so a day lasts 480
 * seconds. ResetLightReq is raised whenever the time is jumped, and nothing here clears it.
 */
using UnityEngine;

public class TownTimeManager : EngineBehaviour
{
    /////////////////////////////////
    // Public
    /////////////////////////////////

    public int DefaultStartTime
    {
        get { return kDefaultStartTime; }
    }

    public float TimeSpeed { get; set; }

    private TownSkyControl bgSkyControl = null;

    public void SetSkyControl(TownSkyControl skyControl)
    {
        bgSkyControl = skyControl;
    }

    public bool ResetLightReq
    {
        get;
        set;
    }

    public float CurrentTime
    {
        get;
        private set;
    }
    
    public void SetCurrentTime(float time)
    {
        CurrentTime = time;
        ResetLightReq = true;
    }

    public int CurrentHour
    {
        get { return (int)CurrentTime; }
    }

    /// <summary>
    /// Taken from the fraction of the hour: 7.51 gives 0.51 × 60 = 30.6, so 30.
    /// </summary>
    public int CurrentMinute
    {
        get
        {
            float time = CurrentTime - CurrentHour;
            time *= 60.0f;
            return (int)time;
        }
    }

    /// <summary>
    /// In the same example the leftover 0.6 of a minute × 60 gives 36.
    /// </summary>
    public int CurrentSecond
    {
        get
        {
            float time = CurrentTime - CurrentHour;
            time *= 60.0f;
            int currentMinute = (int)time;
            time -= currentMinute;
            time *= 60.0f;
            return (int)time;
        }
    }

    public float TimeIncrement { get; private set;}

    public bool IsEnable { get; private set; }
    public void Enable()
    {
        IsEnable = true;
    }
    public void Disable()
    {
        IsEnable = false;
    }

    public void ResetTime(int startTime = kDefaultStartTime)
    {
        CurrentTime = startTime;
        ResetLightReq = true;
    }

    /// <summary>
    /// 時間を倍速するレート
    /// </summary>
    public float FastForwardRate { get;  set; }

    /////////////////////////////////
    // Internal
    /////////////////////////////////

    const int kDefaultStartTime = 5;             // 開始時間
    const float kTimeSpeedBase = 0.05f;         //初期の時間速度

    /// <summary>
    /// Starts disabled at 5:00 with base speed and rate 1; Update advances nothing until Enable is
    /// called.
    /// </summary>
    void Awake()
    {
        TimeSpeed = kTimeSpeedBase;             //timeのスピードはまだいじれない仕様なので0.05fに設定
        IsEnable = false;   // デフォルトは無効
        FastForwardRate = 1.0f;
        ResetTime(kDefaultStartTime);
    }

    // Update is called once per frame
    void Update()
    {
        if(!IsEnable)
        {
            return;
        }

        UpdateTime();
    }

    public void UpdateTimeBase(float increment)
    {
        TimeIncrement = increment;
        
        CurrentTime += increment;     
        // Wraps into 0 to 24, leaving exactly 24.0 unchanged; a negative step wraps forward, so
        // 0.02 - 0.05 becomes 23.97.
        while (CurrentTime > 24.0f)
            CurrentTime -= 24.0f;
        while (CurrentTime < 0.0f)
            CurrentTime += 24.0f;
        if (bgSkyControl != null)
        {
            bgSkyControl.SetTime(CurrentTime);
        }
    }

    public void UpdateTime()
    {
        UpdateIncrement();
        UpdateTimeBase(TimeIncrement);
    }

    public void UpdateIncrement()
    {
        TimeIncrement = (Engine.GameDeltaTime * TimeSpeed * FastForwardRate);
    }

}
