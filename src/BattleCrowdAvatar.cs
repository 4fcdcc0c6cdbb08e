/*
 * Drives one crowd avatar in a battle scene. Setup builds a child avatar object, places it in one
 * of seven random slots across a start point and links it to the nearest road point. Awake
 * registers the avatar with BatchUpdateManager, and BatchUpdate then runs the behaviour for the
 * current mode: a light bounce with wandering walks, a hopping walk to a stage card's position,
 * ballistic jumps, a raise onto a higher floor, or a shrink before hiding. The Start methods only
 * switch the mode and seed the shared jump fields (jumpPower, jumpGravity, jumpStartPosY,
 * waitTime), which the per-tick methods then advance. Until Setup has created the child object,
 * BatchUpdate, SetScale, SetVisible and ChangeTexture do nothing.
 */
using UnityEngine;

/// <summary>
/// ???R????
/// </summary>
public class BattleCrowdAvatar : EngineBehaviour
{
    /// <summary>
    /// Returns the card given to the latest StartMeeting call.
    /// </summary>
    public BattleStageCard CurrentStageCard
    {
        get
        {
            return this.stageCard;
        }
    }
    // ??????????
    public const float kMoveSpeedBase = 0.015f;
    const float kJumpPower = 0.15f;
    /// <summary>
    /// Height of the light bounce above jumpStartPosY. StartMeeting also uses it as the upper bound
    /// of its random start delay.
    /// </summary>
    const float kBaseJumpTargetPosY = 0.65f;
    /// <summary>
    /// Width over which start and meeting points are spread: seven evenly spaced slots from x-1 to
    /// x+1, one third apart.
    /// </summary>
    private static float kPlaneSize = 2f;
    /// <summary>
    /// Moves start points forward and meeting points back along z. Three quarters of it (2.25)
    /// bounds the random sideways offset of wander targets.
    /// </summary>
    private static float kRoadHalfSize = 3f;

    /// <summary>
    /// Stores the speed times 60, and UpdateMove multiplies it by Engine.GameDeltaTime. So
    /// kMoveSpeedBase 0.015 becomes 0.9 units per unit of game time.
    /// </summary>
    public void SetMoveSpeed(float speed)
    {
        moveSpeed = (speed * 60);
    }
    /// <summary>
    /// ?X?P?[???????
    /// </summary>
    public void SetScale(float scale)
    {
        // Does nothing until Setup has created the avatar object.
        if (this.minorRoleObject == null)
        {
            return;
        }

        if (this.childData != null)
        {
            // Only x and y take the scale; z stays 1 whatever the argument.
            this.childData.localScale = new Vector3(scale, scale, 1.0f);
        }
    }

    // Is Leave Enable
    public bool IsEnd()
    {
        return false;
    }
    /// <summary>
    /// Setup
    /// </summary>
    public void Setup(Texture texture, Vector3 startPos, BattleActorManager manager, BattleRoadData road)
    {
        // The road data is used later for nearest-road lookups, and GetTargetPos checks it to
        // decide whether wandering is possible.
        actorManager = manager;
        roadData = road;
        this.avatarTexture = texture;

        string goName = "minorRole";
        // ???K????
        minorRoleObject = new GameObject(goName);
        // The avatar is parented to this transform, so GetPosition and SetPosition, which move
        // this object, move the avatar with it.
        minorRoleObject.transform.parent = transform;
        // ???????
        AvatarManager.InstantiateAvatar(minorRoleObject, avatarTexture);
        // ??????????
        childData = minorRoleObject.transform.GetChild(0);
        // The avatar built by AvatarManager needs a child under minorRoleObject. Its first child
        // is what SetScale resizes, and the first Renderer found below is what ChangeTexture
        // retextures.
        myRenderer = minorRoleObject.transform.GetComponentInChildren<Renderer>();

        // The start point is moved forward by kRoadHalfSize along z before the sideways spread.
        startPos.z += kRoadHalfSize;
        // ???????
        float startPosX = startPos.x - (kPlaneSize * 0.5f);
        // The int overload of Random.Range excludes the upper bound, so offsetRate is 0 to 6 and
        // each step is 2/6. For example, rate 0 gives x-1, rate 3 keeps x and rate 6 gives x+1.
        int offsetRate = Random.Range(0, 7);
        float offset = (kPlaneSize / (7 - 1)) * offsetRate;
        startPos.x = startPosX + offset;
        startBuildingPos = startPos;
        // ???????
        float scale = 2f;
        minorRoleObject.transform.localScale = new Vector3(scale, scale, scale);
        Vector3 initPos = startPos;
        // The start height becomes the floor of the light bounce.
        jumpStartPosY = initPos.y;
        // ????????
        this.transform.position = initPos;

        // JumpReset snaps y to that floor and starts the bounce upward.
        this.JumpReset();
        this.SetMoveSpeed(kMoveSpeedBase);
        // ????????????????????
        this.currentRoadId = this.roadData.GetNearestRoadId(initPos);
        // The nearest road point becomes both the first walk target and the centre of later
        // wandering.
        Vector3 roadPos = roadData.GetPosition(this.currentRoadId);
        this.targetPos = roadPos;
        this.meetingPos = roadPos;

        // The avatar object was scaled by 2 above, and its first child is now scaled by 2 in x and
        // y as well.
        this.SetScale(scale);
        this.minorRoleMode = EMode.Normal;
    }

    // Position
    public Vector3 GetPosition()
    {
        return this.transform.position;
    }
    public void SetPosition(Vector3 pos)
    {
        this.transform.position = pos;
    }

    //--------------------------------------------
    // ?Ж?

    public void SetVisible(bool visible)
    {
        if (this.minorRoleObject == null)
        {
            return;
        }

        // Only a change from hidden (inactive or leaving) to shown moves the avatar to (0, 45, 0)
        // and restores baseScale, undoing the shrink from ExecLeave.
        if (this.IsVisible() == false && visible == true)
        {
            this.SetPosition(new Vector3(0f, 45f, 0f));
            this.SetScale(this.baseScale);
        }

        this.minorRoleObject.SetActive(visible);
    }
    public bool IsVisible()
    {
        if (this.minorRoleObject == null)
        {
            return false;
        }
        // An avatar in Leave mode reports hidden even while its object is still active and
        // shrinking.
        return this.minorRoleObject.activeSelf && (this.minorRoleMode != EMode.Leave);
    }
    /// <summary>
    /// ?e?N?X?`???ύX
    /// </summary>
    public void ChangeTexture(int avatarId)
    {
        if (this.minorRoleObject == null)
        {
            return;
        }

        this.avatarTexture = AvatarManager.GetAvatarTextrue(avatarId);
        // Renderer.material gives this renderer its own material instance, so the new texture does
        // not reach other renderers that share the material.
        this.myRenderer.material.mainTexture = this.avatarTexture;
    }

    // ?~?[?e?B???
    public void StartMeeting(BattleStageCard card)
    {
        this.stageCard = card;

        this.minorRoleMode = EMode.Meeting;
        this.isSuccessMeeting = false;

        // The meeting point is the card model's position moved back by kRoadHalfSize along z, then
        // spread over the same seven x slots as in Setup.
        Vector3 childBuildingPos = this.stageCard.ModelPosition;
        childBuildingPos.z -= kRoadHalfSize;
        this.startBuildingPos = childBuildingPos;
        this.meetingPos = childBuildingPos;

        // ???????
        float startPosX = this.meetingPos.x - (kPlaneSize * 0.5f);
        int offsetRate = Random.Range(0, 7);
        float offset = (kPlaneSize / (7 - 1)) * offsetRate;
        this.meetingPos.x = startPosX + offset;

        this.targetPos = this.meetingPos;
        // The start delay is a random 0 to 0.65 of game time, so avatars set off at different
        // moments.
        this.waitTime = Random.Range(0f, kBaseJumpTargetPosY);

        // ???x??
        float speed = 0.3f + (Random.Range(0, 5) * 0.25f);
        // Random.Range(0, 5) gives 0 to 4, so speed is 0.3 to 1.3 in steps of 0.25. SetMoveSpeed
        // stores this as 18 to 78.
        this.SetMoveSpeed(speed);

        // UpdateJump adds jumpPower to y on each call, while gravity drains it at 1.5 per unit of
        // game time, so the hop rises until the 0.6 is used up.
        this.jumpGravity = -1.5f;
        this.jumpPower = 0.6f;
    }

    public void StartJump()
    {
        // A meeting in progress is not interrupted. Otherwise the jump launches from the meeting
        // point's height.
        if (this.minorRoleMode == EMode.Meeting)
        {
            return;
        }
        this.minorRoleMode = EMode.Jump;

        this.jumpStartPosY = this.meetingPos.y;
        this.jumpGravity = -1.5f;
        this.jumpPower = 0.8f;
    }

    public void StartRaiseUp()
    {
        if (this.minorRoleMode == EMode.Meeting)
        {
            return;
        }
        // Same launch as StartJump, but ExecRaise lifts the floor by 2 once the avatar climbs that
        // high.
        this.minorRoleMode = EMode.RaiseUp;

        this.jumpStartPosY = this.meetingPos.y;
        this.jumpGravity = -1.5f;
        this.jumpPower = 0.8f;
    }
    public void StartRaiseDown()
    {
        // Only acts after StartRaiseUp. The floor returns to the meeting height and jumpPower is
        // kept, so the avatar falls from the raised level under gravity until it lands.
        if (this.minorRoleMode != EMode.RaiseUp)
        {
            return;
        }

        this.minorRoleMode = EMode.RaiseDown;

        this.jumpStartPosY = this.meetingPos.y;
        this.jumpGravity = -1.5f;
    }

    public void StartGlad()
    {
        this.minorRoleMode = EMode.Glad;
        this.JumpReset();
        // Glad has no case in BatchUpdate, so the default light bounce runs with these values: it
        // rises at 21 per unit of time up to 10 above the floor, instead of 9 and 0.65.
        this.jumpPower = 21f;
        this.jumpTargetPosY = this.jumpStartPosY + 10f;
    }

    public void StartSad()
    {
        // Sad also goes to the default branch and keeps bouncing with whatever jump state it
        // already had.
        this.minorRoleMode = EMode.Sad;
    }

    public void StartLeave()
    {
        // Repeated calls do not restart the timer. waitTime now counts down the shrink that
        // ExecLeave performs over leaveTime.
        if (this.minorRoleMode == EMode.Leave)
        {
            return;
        }
        this.minorRoleMode = EMode.Leave;
        this.waitTime = leaveTime;
    }

    //--------------------------------------------
    void Awake()
    {
        // Per-tick work is in BatchUpdate, and registration happens once, when the component
        // wakes.
        BatchUpdateManager.Register(this);
    }


    //-----------------------------------------
    // ???Ъ,????, ???Ъя???????
    public override void BatchUpdate()
    {
        if (this.minorRoleObject == null)
        {
            return;
        }

        // Hidden avatars skip all movement, so their timers and positions stay frozen until they
        // are shown again.
        if (this.minorRoleObject.activeSelf == false)
        {
            return;
        }

        switch (this.minorRoleMode)
        {
            // Normal mode bounces and wanders at the same time: the bounce changes y while
            // UpdateMove moves x and z and keeps y.
            case EMode.Normal: this.UpdateJumpLight(); this.UpdateMove(); break;
            case EMode.Meeting: this.ExecMeeting(); break;
            case EMode.Jump: this.ExecJump(); break;
            case EMode.RaiseUp: this.ExecRaise(); break;
            case EMode.RaiseDown: this.ExecRaise(); break;
            case EMode.Leave: this.ExecLeave(); break;
            // Glad and Sad have no case of their own, so they land here and only bounce in place.
            default: this.UpdateJumpLight(); break;
        }
    }

    // Jump???
    private void JumpReset()
    {
        Vector3 pos = this.GetPosition();
        // Drops the avatar to the current floor before a fresh upward bounce of
        // kBaseJumpTargetPosY at 9 per unit of time.
        pos.y = this.jumpStartPosY;
        this.SetPosition(pos);

        this.jumpPower = 9f;
        this.jumpTargetPosY = this.jumpStartPosY + kBaseJumpTargetPosY;
        this.jumpWaitTime = 0f;
        this.isJumpUp = true;
    }

    // Jump
    private void UpdateJumpLight()
    {
        // ?Ò?
        if (this.jumpWaitTime > 0f)
        {
            // A pause set by JumpEnd holds the avatar at the top or bottom of its bounce.
            this.jumpWaitTime -= Engine.GameDeltaTime;
            return;
        }

        // ????
        Vector3 childPos = this.GetPosition();
        // Here jumpPower is a speed per unit of game time. For example, with power 9 and delta
        // 0.05, y rises 0.45; the next step would pass 0.65, so it is clamped to 0.65 and the
        // bounce turns downward.
        float moveJumpPower = this.jumpPower * Engine.GameDeltaTime;
        float nowPosY = childPos.y;
        float nextPosY = nowPosY + moveJumpPower;

        // ?グ??I???
        if (this.isJumpUp == true)
        {
            // ???????????I?????
            if (nextPosY > this.jumpTargetPosY)
            {
                nextPosY = this.jumpTargetPosY;
                this.JumpEnd();
            }
        }
        // ?????I???
        else
        {
            // ???????????I?????
            if (nextPosY < this.jumpStartPosY)
            {
                nextPosY = this.jumpStartPosY;
                this.JumpEnd();
            }
        }

        // ???????
        childPos.y = nextPosY;
        this.SetPosition(childPos);
    }
    private void JumpEnd()
    {
        this.isJumpUp = !this.isJumpUp;
        // Flipping the sign reverses the bounce without changing its speed.
        this.jumpPower *= -1f;

        if (this.isJumpUp == true)
        {
            this.jumpWaitTime = 0.05f;
            // Random.Range(0, 2) gives 0 or 1, so half of all landings pause 0.25 instead of 0.05.
            int kakurituRand = Random.Range(0, 2);
            if (kakurituRand <= 0)
            {
                this.jumpWaitTime = 0.25f;
            }
        }
        else
        {
            // At the top the pause is 0.025.
            this.jumpWaitTime = 0.025f;
        }
    }

    //--------------------------------------------
    bool UpdateJump()
    {
        // Ballistic step used by the meeting, jump and raise modes. jumpPower is added to y on
        // each call without scaling, while gravity reduces it per unit of game time. For example,
        // power 0.8, gravity -1.5 and delta 1/60 lower the power by 0.025 per call, so the hop
        // peaks after 32 calls, about 13.2 above the floor.
        bool result = false;
        // ????
        Vector3 childPos = this.GetPosition();
        float nowPosY = childPos.y;
        float nextPosY = nowPosY + jumpPower;
        // ???????????I?????
        if (nextPosY < this.jumpStartPosY)
        {
            // Falling below the floor clamps y to it and reports a landing. jumpPower is not reset
            // here, so the caller decides what follows.
            nextPosY = this.jumpStartPosY;
            result = true;
        }
        childPos.y = nextPosY;
        // ???
        this.SetPosition(childPos);

        // ?d?͕???????
        this.jumpPower += (this.jumpGravity * Engine.GameDeltaTime);

        return result;
    }
    /// <summary>
    /// ???????????l??
    /// </summary>
    private Vector3 GetTargetPos()
    {
        // ????????????POP???
        if (roadData == null)
        {
            // Without road data the avatar targets the spot where it already stands.
            return this.GetPosition();
        }
        Vector3 targetPos = this.meetingPos;
        // The float overload of Random.Range includes both ends, so the offset is 0 to 2.25 along
        // x, on a side chosen by a coin toss.
        Vector3 randomVec = new Vector3(Random.Range(0, (kRoadHalfSize * 0.75f)), 0f, 0f);

        if (Random.Range(0, 2) == 0)
        {
            targetPos = targetPos + randomVec;
        }
        else
        {
            targetPos = targetPos - randomVec;
        }

        return targetPos;
    }

    //----------------------------------------------
    /// <summary>
    /// ?J????
    /// ????????????
    /// </summary>
    private void UpdateMove()
    {
        //--------------------------------------
        // ?Ò??Lμ

        if (this.waitTime > 0f)
        {
            // waitTime counts down before each walk; the arrival branch below and the meeting and
            // setup code set it.
            this.waitTime -= Engine.GameDeltaTime;
            return;
        }

        // ?ړ?
        Vector3 myRolePos = this.GetPosition();
        float posY = myRolePos.y;
        // pos is the distance allowed this tick. For example, speed 0.9 times 0.1 of game time
        // gives 0.09.
        float pos = moveSpeed * Engine.GameDeltaTime;
        float clcPos = 0f;
        // ????v?Z
        while(true)
        {
            // Each branch ends with break, so a single pass decides the move. Distance is measured
            // with y at the floor height, so the current bounce height does not count.
            myRolePos.y = jumpStartPosY;
            Vector3 comparePos = this.targetPos - myRolePos;
            clcPos += comparePos.magnitude;
            // When the target is at least one step away, the avatar is placed subPos short of it
            // along the line; for example, 1.0 away with a step of 0.09 leaves it 0.91 short. The
            // floor takes that point's height, and the bounce height posY is restored.
            if (clcPos >= pos)
            {
                float subPos = clcPos - pos;
                comparePos.Normalize();
                myRolePos = this.targetPos + (comparePos * -subPos);
                this.jumpStartPosY = myRolePos.y;
                this.jumpTargetPosY = this.jumpStartPosY + kBaseJumpTargetPosY;
                myRolePos.y = posY;
                this.SetPosition(myRolePos);
                break;
            }
            else
            {
                // A step that would overshoot lands on the target instead, picks a new wander
                // target, waits 0 to 5.25 (15 steps of 0.35) and flags the meeting as reached.
                myRolePos = this.targetPos;
                myRolePos.y = posY;
                this.SetPosition(myRolePos);
                this.targetPos = GetTargetPos();
                // ?????W????
                waitTime = Random.Range(0, 16) * 0.35f;
                isSuccessMeeting = true;
                break;
            }
        }
    }

    /// <summary>
    /// ?~?[?e?B???
    /// </summary>
    private void ExecMeeting()
    {
        bool isEnd = this.UpdateJump();
        if (isEnd == true)
        {
            // Every landing launches a smaller, heavier hop (power 0.5 against gravity 2.1), so
            // the avatar keeps hopping while it walks.
            this.jumpPower = 0.5f;
            this.jumpGravity = -2.1f;
        }
        // Walking stops once UpdateMove has reached the meeting point, but hopping goes on until
        // the next landing.
        if (this.isSuccessMeeting == false)
        {
            this.UpdateMove();
        }
        // Normal mode resumes only on a tick that comes after arrival and also lands, so the
        // avatar is on the floor when the light bounce restarts.
        if (this.isSuccessMeeting == true && isEnd == true)
        {
            this.minorRoleMode = EMode.Normal;
            this.SetMoveSpeed(BattleCrowdAvatar.kMoveSpeedBase);

            // Jump???
            this.jumpStartPosY = this.meetingPos.y;
            // The floor returns to the meeting height before JumpReset snaps to it. Then a delay
            // of 0 to 3.25 (13 steps of 0.25) and a new target beside the meeting point replace
            // the ones UpdateMove chose on arrival.
            this.JumpReset();
            // ??????????
            this.waitTime = Random.Range(0, 14) * 0.25f;
            // ????????????????????
            this.currentRoadId = this.roadData.GetNearestRoadId(this.GetPosition());
            // ??????
            Vector3 randomVec = new Vector3(Random.Range(0, (kRoadHalfSize * 0.75f)), 0f, 0f);
            if (Random.Range(0, 2) == 0)
            {
                this.targetPos = this.meetingPos + randomVec;
            }
            else
            {
                this.targetPos = this.meetingPos - randomVec;
            }
        }
    }

    private void ExecJump()
    {
        bool isEnd = this.UpdateJump();
        if (isEnd == true)
        {
            // A single jump: the first landing returns to Normal with base speed and a bounce from
            // the meeting height.
            this.minorRoleMode = EMode.Normal;
            this.SetMoveSpeed(BattleCrowdAvatar.kMoveSpeedBase);

            // Jump???
            this.jumpStartPosY = this.meetingPos.y;
            this.JumpReset();
        }
    }

    private void ExecRaise()
    {
        bool isEnd = this.UpdateJump();
        if (this.minorRoleMode == EMode.RaiseUp)
        {
            Vector3 pos = this.GetPosition();
            // Once the avatar climbs more than 2 above the floor, the floor itself is lifted to 2
            // above the meeting height, so the fall ends on that raised level.
            if (pos.y > this.jumpStartPosY + 2f)
            {
                this.jumpStartPosY = this.meetingPos.y + 2f;
            }

            if (isEnd == true)
            {
                // On the raised floor, each landing sets a small power of 0.1 and runs the light
                // bounce and the wandering walk, as in Normal mode.
                this.jumpPower = 0.1f;
                this.UpdateJumpLight();
                this.UpdateMove();
            }
        }
        else
        {
            // In RaiseDown the avatar falls to the floor that StartRaiseDown restored, then
            // returns to Normal.
            if (isEnd == true)
            {
                this.minorRoleMode = EMode.Normal;
                this.SetMoveSpeed(BattleCrowdAvatar.kMoveSpeedBase);

                // Jump???
                this.jumpStartPosY = this.meetingPos.y;
                this.JumpReset();
            }
        }
    }

    private void ExecLeave()
    {
        if (this.waitTime <= 0f)
        {
            // When the timer runs out, the avatar is hidden and its mode reset, so a later
            // SetVisible(true) moves it to (0, 45, 0) at full baseScale.
            this.SetVisible(false);
            this.minorRoleMode = EMode.Normal;
        }
        else
        {
            // The scale falls linearly from baseScale to 0. For example, with 0.1 of leaveTime 0.2
            // left, the rate is 0.5 and the scale 0.9.
            float changeValRate = 1f - (this.waitTime / this.leaveTime);
            float nextScale = Mathf.Lerp(this.baseScale, 0f, changeValRate);
            this.SetScale(nextScale);
            this.waitTime -= Engine.GameDeltaTime;
        }
    }

    //----------------------------------------------------------------
    // ?C???X?y?N?^?[
    //----------------------------------------------------------------
    // ???[?h
    private enum EMode
    {
        Normal, // ?ʏ?
        Meeting, // ?Y???
        Jump, //?Y??????
        RaiseUp, //?Y??????? =>
        RaiseDown, //?Y??????? <=
        Glad, // ?????G
        Sad, // ???????
        Leave, // ???E
    }


    //----------------------------------------------------------------
    // ?v???C?x?[?g
    //----------------------------------------------------------------
    // ?田??????
    private Texture avatarTexture;
    // ???b???
    private GameObject minorRoleObject;
    // ?q???f?[?^
    private Transform childData;
    // ??????
    private EMode minorRoleMode;
    // ???R????
    private float moveSpeed;
    // ?Ò??
    private float waitTime;
    // ???R??
    private Vector3 targetPos;
    // ???W?????
    private bool isSuccessMeeting;
    // ??????鎞?????W
    private Vector3 startBuildingPos;
    // ???[?h?f?[?^
    private BattleRoadData roadData;
    // ?????????[?hid
    private int currentRoadId;
    // ?~?[?e?B???? ?J?[?h
    private BattleStageCard stageCard;
    // ???W???
    private Vector3 meetingPos;
    // ????????v???C??
    private float jumpStartPosY;
    // ?Ò?
    private float jumpWaitTime;
    // ?グ??
    private bool isJumpUp;
    // ?Y?????d?͕?
    private float jumpGravity;
    // ?????_?[?N???X
    private Renderer myRenderer;

    //------------
    // ???⯤?W??????
    //------------
    private BattleActorManager actorManager;
    /// <summary>
    /// Scale used when SetVisible shows the avatar again and at the start of the Leave shrink;
    /// Setup uses 2 instead.
    /// </summary>
    private float baseScale = 1.8f;
    private float leaveTime = 0.2f;
    /// <summary>
    /// jumpPower is a speed per unit of game time in UpdateJumpLight but a per-call step in
    /// UpdateJump. Each mode change sets it for the routine that will read it.
    /// </summary>
    private float jumpPower = 9.0f;
    /// <summary>
    /// Top of the light bounce, recomputed from jumpStartPosY by JumpReset, StartGlad and
    /// UpdateMove.
    /// </summary>
    private float jumpTargetPosY = 0.65f;
}
