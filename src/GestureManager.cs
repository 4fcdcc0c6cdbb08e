/*
 * Derives swipe, pinch and double-tap gestures from InputManager's per-frame touch states and
 * exposes them through static properties on the singleton instance. Each Update first decays the
 * accumulated swipeVector, then recomputes the double tap and the pinch, then walks every input
 * index to start, advance or finish a per-touch swipe record in swipeList. Finished swipes add to
 * swipeVector, which persists until ResetSwipe. swipeState and the start and current positions are
 * shared by all touches, so any touch ending clears the swipe range.
 */
using System.Collections.Generic;
using UnityEngine;

public class GestureManager : EngineSingleton<GestureManager>
{
    private enum EPinchState
    {
        Pinch_None,
        Pinch_Standby,
        Pinch_Start,
        Pinch_Continue,
        Pinch_End,
    }

    private enum ESwipeState
    {
        Swipe_None,
        Swipe_Update,
    }
    
    private struct SwipeInfo
    {
        public Vector3 position;
        public Vector3 swipeDir;
        public float totalSwipe;
        public int swipeCount;
        public int swipeResetFrame;
    }

    /// <summary>
    /// Number of slow moved frames a swipe tolerates in a row before its totals are discarded.
    /// </summary>
    public int SwipeResetFrame = 3;
    /// <summary>
    /// Per-frame movement, in GetPosition units, that counts as a swipe step; FinishSwipe also
    /// divides the average step by it.
    /// </summary>
    public float SwipeThreashold = 2f;
    /// <summary>
    /// Distances compared against GetSwipeRange by IsMoveMin, IsMoveNormal and IsMoveMax.
    /// </summary>
    private const int minRange = 20;
    private const int normalRange = 40;
    private const int maxRange = 60;

    /// <summary>
    /// Keyed by input index; an entry is added on the touch's Began frame and removed on its Ended
    /// frame.
    /// </summary>
    private Dictionary<int, SwipeInfo> swipeList = new Dictionary<int, SwipeInfo>();
    private Vector3 swipeVector;

    public static Vector3 SwipeVector { get { return EngineSingleton<GestureManager>.Instance.swipeVector; } }
    public static void ResetSwipe() { EngineSingleton<GestureManager>.Instance.swipeVector = Vector3.zero; }
    
    private int pinchAcceptCount;
    private Vector3 pinchTouch1;
    private Vector3 pinchTouch2;
    private EPinchState pinchState;
    private float pinchRate = 1;
    
    public static float PinchRate { get { return EngineSingleton<GestureManager>.Instance.pinchRate; } }
    public static bool IsPinching { get { return EngineSingleton<GestureManager>.Instance.pinchState == EPinchState.Pinch_Start || EngineSingleton<GestureManager>.Instance.pinchState == EPinchState.Pinch_Continue; } }
    public static bool IsPinchStart { get { return EngineSingleton<GestureManager>.Instance.pinchState == EPinchState.Pinch_Start; } }
    public static bool IsPinchEnd { get { return EngineSingleton<GestureManager>.Instance.pinchState == EPinchState.Pinch_End; } }

    private ESwipeState swipeState;
    private Vector3 swipeStartPos = Vector3.zero;
    private Vector3 swipeCurrentPos = Vector3.zero;

    public static bool IsSwipeng { get { return EngineSingleton<GestureManager>.Instance.swipeState != ESwipeState.Swipe_None; } }
    public static bool IsMoveMin { get { return EngineSingleton<GestureManager>.Instance.GetSwipeRange() > minRange; } }
    public static bool IsMoveNormal { get { return EngineSingleton<GestureManager>.Instance.GetSwipeRange() > normalRange; } }
    public static bool IsMoveMax { get { return EngineSingleton<GestureManager>.Instance.GetSwipeRange() > maxRange; } }
    
    private bool isDoubleTap;
    public static bool IsDoubleTap { get { return EngineSingleton<GestureManager>.Instance.isDoubleTap; } }
    private void Update()
    {
        // Only a vector longer than 1 is shrunk, toward length 1 at a rate scaled by frame time:
        // length 3 with GameDeltaTime 0.5 becomes 2. Lengths at or below 1 stay until ResetSwipe.
        float s = swipeVector.magnitude;
        if (s > 1)
        {
            s = Mathf.Lerp(s, 1f, Engine.GameDeltaTime * 1f);
            swipeVector.Normalize();
            swipeVector *= s;
        }

        UpdateDoubleTap();
        UpdatePinch();

        // Register Swipe
        for (int i = 0; i < InputManager.InputCount; ++i)
        {
            if (InputManager.IsInputBegan(i, true))
            {
                if (swipeList.ContainsKey(i) == false)
                {
                    RegisterSwipe(i, (Vector3)InputManager.GetPosition(i));
                }
            }
            else if (InputManager.IsInputMoved(i, true))
            {
                if (swipeList.ContainsKey(i) == true)
                {
                    UpdateSwipe(i, (Vector3)InputManager.GetPosition(i));
                }
            }
            else if (InputManager.IsInputEnded(i, true))
            {
                if (swipeList.ContainsKey(i) == true)
                {
                    FinishSwipe(i);
                }
            }
        }
    }

    private void RegisterSwipe(int index, Vector3 pos)
    {
        SwipeInfo info = new SwipeInfo();
        info.position = pos;
        swipeList.Add(index, info);
    }

    private void UpdateSwipe(int index, Vector3 pos)
    {
        SwipeInfo info = swipeList[index];
        // dir points from the new position back to the previous one, so it is opposite to the
        // finger's motion.
        Vector3 dir = info.position - pos;
        if (dir.magnitude >= SwipeThreashold)
        {
            // Only the first qualifying step sets the direction; later steps add only to the
            // length total.
            if (info.swipeCount == 0)
            {
                info.swipeDir = dir.normalized;
            }
            info.totalSwipe += dir.magnitude;
            ++info.swipeCount;
            info.swipeResetFrame = SwipeResetFrame;
        }
        else
        {
            // With SwipeResetFrame 3, three slow frames only count down and the fourth discards
            // the totals, so a pause restarts the swipe.
            if (info.swipeResetFrame > 0)
            {
                --info.swipeResetFrame;
            }
            else
            {
                info.totalSwipe = 0;
                info.swipeCount = 0;
            }
        }
        info.position = pos;
        swipeList[index] = info;

        // The range origin is the first moved position seen from any touch, not the position where
        // the touch began.
        if(swipeState == ESwipeState.Swipe_None)
        {
            swipeStartPos = pos;
            swipeState = ESwipeState.Swipe_Update;
        }
        swipeCurrentPos = pos;
    }

    private void FinishSwipe(int index)
    {
        SwipeInfo info = swipeList[index];
        if (info.swipeCount > 0)
        {
            // Strength is the average step divided by the threshold: 5 steps totalling 30 with
            // threshold 2 give 6 / 2 = 3, so swipeDir scaled by 3 is added to swipeVector.
            float avg = info.totalSwipe / info.swipeCount;
            float div = avg / SwipeThreashold;
            Vector3 v = info.swipeDir * div;
            Vector3 v3 = swipeVector;
            swipeVector = v + v3;
        }
        
        swipeList.Remove(index);
        swipeState = ESwipeState.Swipe_None;
        swipeStartPos = Vector3.zero;
        swipeCurrentPos = Vector3.zero;
    }

    private float GetSwipeRange() { return Vector3.Distance(swipeStartPos, swipeCurrentPos); }

    private void UpdateDoubleTap()
    {
        // True only on the frame where touch 0 begins with a tap count of 2, and not when that
        // touch began over UI.
        isDoubleTap = false;
        if (InputManager.InputCount >= 1)
        {
            if (InputManager.GetTapCount(0) == 2)
            {
                if(InputManager.IsInputBegan(0))
                {
                    isDoubleTap = true;
                }
            }
        }
    }

    private void UpdatePinch()
    {
        // pinchAcceptCount is a frame window opened when one touch begins alone. Each frame
        // without exactly two touches shrinks it, so the second touch qualifies if it begins
        // within about ten frames of the first.
        if (pinchAcceptCount > 0 && InputManager.InputCount != 2)
        {
            --pinchAcceptCount;
        }

        if (InputManager.InputCount == 1)
        {
            // Register Accept
            if (InputManager.IsInputBegan(0))
            {
                pinchTouch1 = InputManager.GetPosition(0);
                pinchAcceptCount = 10;
            }
        }
        if(InputManager.InputCount == 2)
        {
            if(InputManager.IsInputBegan(1) && pinchAcceptCount > 0)
            {
                pinchState = EPinchState.Pinch_Standby;
                pinchTouch2 = InputManager.GetPosition(1);
                pinchAcceptCount = 0;
            }

            // Standby and every later state pass this check. pinchTouch1 and pinchTouch2 are not
            // updated while pinching, so the rate is relative to where each finger began, not to
            // the previous frame.
            if(pinchState >= EPinchState.Pinch_Standby)
            {
                if (InputManager.IsInputMoved(0) || InputManager.IsInputMoved(1) )
                {
                    float distanceBefore = Vector2.Distance(pinchTouch1, pinchTouch2);
                    float currentDistance = Vector2.Distance(InputManager.GetPosition(0), InputManager.GetPosition(1));
                    if(distanceBefore > 0)
                    {
                        if(IsPinching == false)
                        {
                            pinchState = EPinchState.Pinch_Start;
                        }
                        else
                        {
                            pinchState = EPinchState.Pinch_Continue;
                        }
                            
                        // Ratio to the starting distance, eased 10% toward 1: going from 100 to
                        // 150 gives 1.5, which is stored as 1.45.
                        pinchRate = currentDistance / distanceBefore;
                        pinchRate = Mathf.Lerp(pinchRate, 1f, 0.1f);
                    }
                }
            }
        }
        else
        {
            // Pinch_End lasts a single frame, because on the next frame IsPinching is false and
            // the state drops to Pinch_None.
            if (IsPinching)
            {
                pinchState = EPinchState.Pinch_End;
            }
            else
            {
                pinchState = EPinchState.Pinch_None;
            }
            pinchRate = 1;
        }
    }
}
