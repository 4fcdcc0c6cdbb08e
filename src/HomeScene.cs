/*
 * Runs the home screen as a state machine whose states are registered in PostInit. Setup builds
 * the menus, preloads card assets and creates the town editor and camera. Loading then builds the
 * player's own town, opens the first UI scene and moves to Tutorial or Entry. Entry calls
 * UpdateEntry, which picks the first pending dialog: information, login bonus, ranking results,
 * review prompt, mission list, mission clear or progress, or helper counts. Each dialog state goes
 * back to Entry when it closes, so UpdateEntry runs again until nothing is pending and Main is
 * reserved. Main reruns these checks when the player returns to the home menu, and a non-null next
 * level sends it to End, which wipes the screen and loads that level. Each frame, Update refreshes
 * the button blocker, sends any reserved gold collection on a timer and drives FadeParts, which
 * slides HUD pieces away while the player touches or idles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UiScene;
using UnityEngine.SceneManagement;
using Machikoro;

using TownCreation;
using UI;
using Sound;

/// <summary>
/// Scene behaviour that owns the state machine and the FadeParts HUD mover. Other code reaches it
/// by casting Engine.SceneBase to HomeScene, as FadeParts and ProcessGoldCollect do.
/// </summary>
public class HomeScene : SceneBase
{
    /// <summary>
    /// Values are cast to int and used as state-machine ids, and PostInit sizes the machine from
    /// the number of names. UpdateEnableButtons treats any id at or below Loading as "not loaded
    /// yet", so Setup and Loading must stay first.
    /// </summary>
    public enum State
    {
        Setup,
        Loading,
        Tutorial,
        Entry,
        Main,
        Info,
        LoginBonus,
        RankingResult,
        TeamRankingResult,
        ViewReview,
        MissionList,
        MissionResult,
        MissionProgress,
        NumOfSelectedAsHelp,
        OpenPlayerProfile,
        GetAvatar,
        End,
    }
    
    /// <summary>
    /// Phase of the Info state: the general information scene first, then optional recommended shop
    /// products.
    /// </summary>
    private enum InfomationState
    {
        None = 0,
        Infmation = 1,
        ShopInfomation,
    }
    
    /// <summary>
    /// Moves a fixed set of HUD objects away from their start positions while the player is
    /// touching or has been idle, and moves them back afterwards. It drives two eased values in
    /// rbase, one for the HUD pieces and one for the camera-gesture guide.
    /// </summary>
    public class FadeParts
    {
        /// <summary>
        /// Each value's name plus the PartsSuffix entry at the same index is the GameObject name
        /// passed to GameObject.Find, so the two lists must stay in the same order.
        /// </summary>
        public enum PartsType   //名前はObjectの名前に対応
        {
            PlayerStatus,
            TownTimerPrefab,
            TownName,
            EventBanner,
            RankingButton,
            MissionRoot,
            BattleRoot,
            BottomButtonRoot,
            CamGestures
        }
        
        /// <summary>
        /// Indexed by PartsType. For example, index 0 gives "PlayerStatus(Clone)" and index 2 gives
        /// plain "TownName"; "(Clone)" is the suffix Unity gives to instantiated prefabs.
        /// </summary>
        private static string[] PartsSuffix = {
            "(Clone)",
            "(Clone)",
            "",
            "",
            "",
            "",
            "",
            "",
            "(Clone)"
        };
        
        /// <summary>
        /// Seconds without any touch before the idle state begins, measured with
        /// Engine.GameDeltaTime.
        /// </summary>
        private const float rtimerS = 60.0f;
        /// <summary>
        /// -1 means hidden because of touch input; 0 up to rtimerS means counting idle time;
        /// rtimerS or more means idle.
        /// </summary>
        private float rtimer = 0.0f;
        /// <summary>
        /// Touch count seen on the previous frame, used to detect fingers being lifted.
        /// </summary>
        private int rinput = 0;
        public class Parts
        {
            public GameObject obj;
            public Vector3 org;
            public Vector3 pos;
        }
        /// <summary>
        /// One entry per PartsType. A null obj means the object was not found yet, and Update tries
        /// to find it again.
        /// </summary>
        private Parts[] parts;
        private HomeScene homeScene = null;
        /// <summary>
        /// [0] is the current HUD blend and [1] its target; [2] is the current gesture-guide blend
        /// and [3] its target. Targets are always set to exactly 0 or 1.
        /// </summary>
        private float[] rbase = new float[4];
        
        public FadeParts()
        {
            // Array length is the number of PartsType names, nine.
            parts = new Parts[System.Enum.GetNames(typeof(PartsType)).Length];
            for(int i = 0; i < System.Enum.GetNames(typeof(PartsType)).Length; i++){
                parts[i] = new Parts();
                // A missing object leaves obj null; the lookup is repeated in Update.
                parts[i].obj = GameObject.Find(((PartsType)i).ToString() + PartsSuffix[i]);
                if(parts[i].obj != null){
                    parts[i].org = parts[i].obj.transform.position;
                    parts[i].pos = new Vector3(0, 0, 0);
                    // The gesture guide gets a fixed origin height of -320 plus half the virtual
                    // screen height instead of its scene position, and it starts inactive.
                    if(i == (int)PartsType.CamGestures){
                        parts[i].org.y = -320.0f + Engine.ScreenManager.VirtualGameHeight/2;
                        parts[i].pos.y = -270;
                        parts[i].obj.SetActive(false);
                    }
                }
            }
            // Starts with no input history and a zero idle timer. The HomeScene is looked up
            // lazily on the first Update.
            this.Reset();
            homeScene = null;
        }
        public void Reset()
        {
            this.rinput = 0;
            this.rtimer = 0.0f;
        }
        /// <summary>
        /// True while the HUD or the gesture-guide target is 1. Update also uses it, so a single
        /// drag keeps the HUD hidden once hiding has begun.
        /// </summary>
        public bool IsFade()
        {
            return (this.rbase[1] == 1.0f || this.rbase[3] == 1.0f);
        }
        /// <summary>
        /// Steps val toward to by 2.5 × frame time and clamps it to 0..1, so a full slide takes 0.4
        /// s. At 60 fps the step is about 0.042, about 24 frames. Because targets are only 0 or 1,
        /// the clamp makes val land on them exactly, which the equality checks in Update depend on.
        /// </summary>
        private float calc(float val, float to)
        {
            float speed = 2.5f * Engine.GameDeltaTime;
            if(val < to){
                val += speed;
                if(val > 1.0f)val = 1.0f;
            }else if(val > to){
                val -= speed;
                if(val < 0.0f)val = 0.0f;
            }
            return val;
        }
        /// <summary>
        /// Each frame, touch state is turned into rtimer, rtimer chooses the two targets, the
        /// blends are eased toward them and, only while a blend is still changing, the objects are
        /// repositioned.
        /// </summary>
        public void Update()
        {
            if(this.homeScene == null){
                this.homeScene = Engine.SceneBase as HomeScene;
            }
            // Touch tracking runs only while the top UI scene id is 11, the home scene is in Main
            // and no sub-menu, ranking or chat is open. Otherwise Reset zeroes the timer, and the
            // HUD slides back.
            if( EngineSingleton<UiSceneManager>.Instance.TopSceneId == 11 &&
                this.homeScene.CurrentState == HomeScene.State.Main &&
                this.homeScene.IsOpenedSubMenu() == false)
            {
                // No fingers down. Lifting fingers restarts the idle count. A touch-hidden state
                // (-1) also returns to 0, which brings the HUD back. Otherwise time builds up
                // until it reaches rtimerS.
                if(InputManager.InputCount == 0){
                    if(this.rinput > 0){
                        this.rtimer = 0.0f;
                    }else if(this.rtimer < 0.0f){
                        this.rtimer = 0.0f;
                    }else if(this.rtimer < rtimerS){
                        this.rtimer += Engine.GameDeltaTime;
                    }
                }else if(InputManager.InputCount >= 2){
                    if(this.rtimer >= 0.0f){
                        this.rtimer = -1.0f;
                    }
                }else if(InputManager.InputCount == 1){
                    // One finger. Dropping from several fingers to one restarts the idle count and
                    // shows the HUD. A drag while the camera is in edit mode, or any touch while
                    // already fading, hides it. A still touch changes nothing, and the idle count
                    // does not advance.
                    if(this.rinput > 1){
                        this.rtimer = 0.0f;
                    }else if((InputManager.IsInputMoved(0,false) && this.homeScene.TownCamera.IsEditMode()) || this.IsFade()){
                        if(this.rtimer >= 0.0f){
                            this.rtimer = -1.0f;
                        }
                    }
                }
                // Stored for next frame's comparisons.
                this.rinput = InputManager.InputCount;
            }else{
                this.Reset();
            }
            // Touch hiding moves the HUD away and shows the gesture guide.
            if(this.rtimer < 0.0f){
                if(this.rbase[1] < 1.0f){
                    this.rbase[1] = 1.0f;
                }
                if(this.rbase[3] < 1.0f){
                    this.rbase[3] = 1.0f;
                }
            }else if(this.rtimer >= rtimerS){
                if(this.rbase[1] < 1.0f){
                    this.rbase[1] = 1.0f;
                }
                if(this.rbase[3] > 0.0f){
                    this.rbase[3] = 0.0f;
                }
            }else{
                if(this.rbase[1] > 0.0f){
                    this.rbase[1] = 0.0f;
                }
                if(this.rbase[3] > 0.0f){
                    this.rbase[3] = 0.0f;
                }
            }
            // isMove stays false once both blends reach their targets, so settled objects are not
            // moved every frame.
            bool isMove = false;
            if(this.rbase[0] != this.rbase[1]){
                this.rbase[0] = this.calc(this.rbase[0], this.rbase[1]);
                isMove = true;
            }
            if(this.rbase[2] != this.rbase[3]){
                this.rbase[2] = this.calc(this.rbase[2], this.rbase[3]);
                isMove = true;
            }
            if(isMove){
                for(int i = 0; i < this.parts.Length; i++){
                    // Objects missing at construction are searched for again, and their current
                    // position becomes their origin.
                    if(this.parts[i].obj == null){
                        this.parts[i].obj = GameObject.Find(((PartsType)i).ToString() + PartsSuffix[i]);
                        if(this.parts[i].obj != null){
                            this.parts[i].org = this.parts[i].obj.transform.position;
                            this.parts[i].pos = new Vector3(0, 0, 0);
                        }
                    }
                    if(this.parts[i].obj != null){
                        switch((PartsType)i){
                            case PartsType.PlayerStatus :
                            case PartsType.TownTimerPrefab :
                            case PartsType.TownName :
                                // hq shifts the curve. h runs from -0.2 to 1 as the blend goes
                                // from 0 to 1. The offset is (cos(h·π/2) − cos(−0.1π)) × −270. At
                                // blend 0 it is 0. Near blend 0.17 (h = 0) it dips to about −13,
                                // then it rises to about +257 at blend 1, so these top pieces drop
                                // slightly before sliding up.
                                float h;
                                float hq = 0.2f;
                                h = this.rbase[0] * (1.0f + hq) - hq;
                                this.parts[i].pos.y = (Mathf.Cos(h * Mathf.PI / 2) - Mathf.Cos(-hq * Mathf.PI / 2)) * -270f;
                                break;
                            case PartsType.EventBanner :
                                // Blend 1 gives (0 − 1) × 300 = −300, moving the banner left.
                                this.parts[i].pos.x = (Mathf.Cos(this.rbase[0] * Mathf.PI / 2) - 1.0f) * 300f;  //左へ
                                break;
                            case PartsType.RankingButton :
                                // Blend 1 gives +400 to the right; the mission and battle roots
                                // below use +300 and +200.
                                this.parts[i].pos.x = (Mathf.Cos(this.rbase[0] * Mathf.PI / 2) - 1.0f) * -400f;  //右へ
                                break;
                            case PartsType.MissionRoot :
                                this.parts[i].pos.x = (Mathf.Cos(this.rbase[0] * Mathf.PI / 2) - 1.0f) * -300f;  //右へ
                                break;
                            case PartsType.BattleRoot :
                                this.parts[i].pos.x = (Mathf.Cos(this.rbase[0] * Mathf.PI / 2) - 1.0f) * -200f;  //右へ
                                break;
                            case PartsType.BottomButtonRoot :
                                // With hq 0.4, h runs from -0.4 to 1. The offset rises to about
                                // +51 near blend 0.29, then ends at (0 − cos(0.2π)) × 270 ≈ −218,
                                // so the bottom buttons bounce up and then drop down.
                                hq = 0.4f;
                                h = this.rbase[0] * (1.0f + hq) - hq;
                                this.parts[i].pos.y = (Mathf.Cos(h * Mathf.PI / 2) - Mathf.Cos(-hq * Mathf.PI / 2)) * 270f;
                                break;
                            case PartsType.CamGestures :
                                // Uses the inverted gesture blend with no overshoot. Blend 1 gives
                                // h = 0 and offset 0, at the origin. Blend 0 gives h = 1 and
                                // offset +270.
                                hq = 0.0f;
                                h = (1.0f - this.rbase[2]) * (1.0f + hq) - hq;
                                this.parts[i].pos.y = (Mathf.Cos(h * Mathf.PI / 2) - Mathf.Cos(-hq * Mathf.PI / 2)) * -270f;
                                break;
                        }
                        // Positions are always origin plus offset, so repeated frames do not add
                        // up.
                        this.parts[i].obj.transform.position = this.parts[i].org + this.parts[i].pos;

                        if(i == (int)PartsType.CamGestures){    //強引でごめんなさい
	                        // The guide is active only while its blend is non-zero, so it switches
	                        // off when it finishes sliding out.
	                        this.parts[i].obj.SetActive((this.rbase[2] != 0.0f));
                        }
                    }
                }
            }
        }
    }
    
    #region フィールド
    /// <summary>
    /// Footer menu taken from the home menu UI in SetupCoroutine. IsOpenedSubMenu and End_Tick read
    /// it without a null check, so they rely on setup having run.
    /// </summary>
    private UI.HomeMenuRoot homeMenu = null;
    /// <summary>
    /// Player status panel from the global menu UI. It is assigned in SetupCoroutine and used
    /// unconditionally by Setup_Tick and End_Tick.
    /// </summary>
    private UI.PlayerStatusRoot playerStatus = null;
    
    /// <summary>
    /// Seconds accumulated while a gold collection is reserved; compared against
    /// DynamicConfig.TimeToSendGold in Update.
    /// </summary>
    private float goldCollectTimer = 0.0f;
    
    [NonSerialized]
    private int currentTopUISceneId = -1;
    
    /// <summary>
    /// Found under the scene root in Setup_Tick; Setup stays in its tick until it is found.
    /// </summary>
    public CreateTownCameraController TownCamera { get; private set;}
    /// <summary>
    /// Instantiated once from the scene prefab in Setup_Tick. LoadMainTownCoroutine waits for it,
    /// and ResetTown returns false without it.
    /// </summary>
    public TownEditor TownEditor { get; private set;}
    
    // ミッションが達成されたかどうかのチェックをするか (クリアと更新のチェック)
    public bool CheckMissions { get; set;}

    // ミッションが達成されたかどうかのチェックをスキップする
    public bool SkipCheckMissions { get; set;}

    // ミッション一覧取得
    public bool PostMissionList { get; set;}

    // ミッションクリア
    public bool PostMissionClear { get; set;}

    // ミッション進捗
    public bool PostMissionProgress { get; set;}

    /// <summary>
    /// Stops ProcessGoldCollect from sending again while the same reservation is still pending.
    /// Update clears it once no reservation remains.
    /// </summary>
    private bool goldCollectSent = false;
    /// <summary>
    /// Top UI scene id seen on the previous Main tick, used to detect the return to the home menu.
    /// </summary>
    private int prevSceneId = 0;
    /// <summary>
    /// BGM id playing before the ranking results, restored in TeamRankingResult_Exit; 0 or less
    /// means stop instead.
    /// </summary>
    private int oldBGMId = 0;

    /// <summary>
    /// Set at the end of LoadMainTownCoroutine and polled by Loading_Tick.
    /// </summary>
    private bool IsLoadedMainTown { get; set;}
    
    public bool IsOpenedSubMenu()
    {
        // Any open footer sub-menu, ranking panel or chat counts; FadeParts uses this to keep the
        // HUD in place.
        return homeMenu.IsOpenedAnySubMenu() || homeMenu.IsOpenedRanking() || homeMenu.IsViewingChat();
    }

    // trueならMainステート中にエントリー処理をやり直す
    public bool ReqUpdateEntry { get; set;}
    
    // ReqUpdateEntryがtrueになった時にSkipUpdateEntryがtrueならスキップします
    public bool SkipUpdateEntry { get; set;}
    
    /// <summary>
    /// Last state left, written by several Exit methods. GetCurrentViewReviewPoint uses it to tie
    /// the review prompt to ranking results, and GetAvatar returns to it.
    /// </summary>
    private HomeScene.State beforeState = HomeScene.State.Setup;
    
    public State CurrentState{
        get {
            // Casts the machine's integer id back to State, which works because ids are registered
            // from the enum values.
            return (State)stateMachine.CurrentStateId;
        }
    }
    
    /// <summary>
    /// Lets Update refresh the button blocker each frame; Setup_Enter turns it on.
    /// </summary>
    public bool IsAutoUpdateEnbaleButton { get; set;}
    
    #endregion

    
    #region パブリック (Public Methods))
    
    public bool IsFadeParts()
    {
        // False until SetupCoroutine has created fadeParts.
        return (fadeParts != null) && fadeParts.IsFade();
    }
    
    /// <summary>
    /// タウンを初期化、指定したタウンデータのものにする。
    /// </summary>
    /// <param name="TownCreation.TownData">初期化するタウンデータ</param> 
    /// <returns>成功したかどうか</returns> 
    public bool ResetTown(TownData townData)
    {
        // TownEditor exists only after Setup_Tick instantiates it.
        if (this.TownEditor == null)
            return false;
        
        // タウンを初期化。
        return this.TownEditor.ResetTown(townData, TownNpcActorManager.SceneType.TopScene);
    }
    
    /// <summary>
    /// 自分のタウンを読み込む
    /// </summary>
    /// <returns>読み込みに成功したか</returns> 
    public bool LoadMainTown()
    {
        bool isOthersTown = false;
        // The result of LoadTown is not used, so this method reports true whenever it returns;
        // LoadFriendTown below works the same way with the friend deck.
        this.LoadTown(Machikoro.MachikoroClient.ViewModel.GetTownDeck(), isOthersTown);
        return true;
    }
    
    /// <summary>
    /// フレンドのタウンを読み込む。
    /// </summary>
    /// <returns>読み込みに成功したか</returns> 
    public bool LoadFriendTown()
    {
        bool isOthersTown = true;
        this.LoadTown(Machikoro.MachikoroClient.ViewModel.GetFriendDeck(), isOthersTown);
        return true;
    }
    
    /// <summary>
    /// タウンを読み込む
    /// </summary>
    /// <param name="Machikoro.DeckViewModel">読み込むカードデータ</param> 
    /// <param name="bool">自分のタウンかどうか（他人のタウンならtrue）</param> 
    /// <returns>読み込みに成功したか</returns> 
    public bool LoadTown(DeckViewModel deck, bool isOthersTown)
    {
        MachikoroViewModel vm = Machikoro.MachikoroClient.ViewModel;
        // Must run first, because CurrentTownData is read right after it.
        vm.SetTownData(deck, isOthersTown);
        
        var townData = vm.CurrentTownData;
        if (!this.ResetTown(townData))
            return false;

        // Random.Range with int bounds excludes the upper bound, so the start hour is 0 to 23;
        // during the tutorial it is 5 + (0..7), that is 5 to 12.
        int startTime = UnityEngine.Random.Range(0, 24);

        //チュートリアル中は時間帯は決まっている
        bool isTutorial = (EngineSingleton<TutorialManager>.Instance.IsPlaying || !EngineSingleton<TutorialManager>.Instance.IsCompleted);
        if (isTutorial)
        {
            startTime = 5 + UnityEngine.Random.Range(0, 8);
        }

        // Starts the town in normal view at the chosen hour; the leading false is passed through
        // as given.
        this.TownEditor.StartNoneMode(false, TownNpcActorManager.SceneType.TopScene, TownEditor.ViewMode.Normal, startTime);

        return true;
    }
   
    #endregion

    #region プライベート (private Methods)
    /// <summary>
    /// True until Information_Enter sets HasShownInformation, so the information dialog appears
    /// once.
    /// </summary>
    private bool IsViewInfomation()
    {
        // 表示済みなら終了
        if (Machikoro.MachikoroClient.ViewModel.HasShownInformation) return false;

        return true;
    }

    /// <summary>
    /// Both the player-info flag and the local "already shown" flag must agree.
    /// NumOfSelectedAsHelp_Enter sets the local flag, so the dialogs appear once.
    /// </summary>
    private bool NeedsToShowHelperCount()
    {
        // フラグがたってなければ終了
        bool needsToShow = Machikoro.MachikoroClient.ViewModel.PlayerInfo.NeedsToShowHelperCount;
        if (needsToShow == false) return false;

        // 表示済みなら終了
        bool hasShown = Machikoro.MachikoroClient.ViewModel.HasShownHelperCount;
        if (hasShown) return false;

        // ヘルパーなくてもメッセージは表示する
        return true;
    }

    /// <summary>
    /// Registers the enum value as the id and its name as the label.
    /// </summary>
    private void RegisterStateMethods(State state, StateMachine.StateMethod enter, StateMachine.StateMethod tick, StateMachine.StateMethod exit)
    {
        this.stateMachine.RegisterState((int)state, state.ToString(), enter, tick, exit);
    }

    #endregion

    #region 初期化
    /// <summary>
    /// Blocks announcements until Loading_Exit or End_Exit calls ResetDisableAnnounce. Then it
    /// creates the machine sized to the State count and registers enter, tick and exit handlers for
    /// each of the 17 states.
    /// </summary>
    protected override void PostInit()
    {
        this.SetDisableAnnounce();
        Engine.EnvController.SetEnvMode(EnvMode.Town, false);

        this.stateMachine = this.gameObject.AddComponent<StateMachine>();
        this.stateMachine.Reset(System.Enum.GetNames(typeof(State)).Length);

        this.RegisterStateMethods(State.Setup, Setup_Enter, Setup_Tick, Setup_Exit);
        this.RegisterStateMethods(State.Loading, Loading_Enter, Loading_Tick, Loading_Exit);
        this.RegisterStateMethods(State.Entry, Entry_Enter, Entry_Tick, Entry_Exit);
        this.RegisterStateMethods(State.Main, Main_Enter, Main_Tick, Main_Exit);
        this.RegisterStateMethods(State.Tutorial, Tutorial_Enter, Tutorial_Tick, Tutorial_Exit);
        this.RegisterStateMethods(State.Info, Information_Enter, Information_Tick, Information_Exit);
        this.RegisterStateMethods(State.LoginBonus, LoginBonus_Enter, LoginBonus_Tick, LoginBonus_Exit);
        this.RegisterStateMethods(State.NumOfSelectedAsHelp, NumOfSelectedAsHelp_Enter, NumOfSelectedAsHelp_Tick, NumOfSelectedAsHelp_Exit);
        this.RegisterStateMethods(State.RankingResult, RankingResult_Enter, RankingResult_Tick, RankingResult_Exit);
        this.RegisterStateMethods(State.TeamRankingResult, TeamRankingResult_Enter, TeamRankingResult_Tick, TeamRankingResult_Exit);
        this.RegisterStateMethods(State.ViewReview, ViewReview_Enter, ViewReview_Tick, ViewReview_Exit);
        this.RegisterStateMethods(State.OpenPlayerProfile, OpenPlayerProfile_Enter, OpenPlayerProfile_Tick, OpenPlayerProfile_Exit);
        this.RegisterStateMethods(State.MissionList, MissionList_Enter, MissionList_Tick, MissionList_Exit);
        this.RegisterStateMethods(State.MissionResult, MissionResult_Enter, MissionResult_Tick, MissionResult_Exit);
        this.RegisterStateMethods(State.MissionProgress, MissionProgress_Enter, MissionProgress_Tick, MissionProgress_Exit);
        this.RegisterStateMethods(State.GetAvatar, GetAvatar_Enter, GetAvatar_Tick, GetAvatar_Exit);
        this.RegisterStateMethods(State.End, End_Enter, End_Tick, End_Exit);
    }
    #endregion

    #region ステート
    /// <summary>
    /// Turns on per-frame button updates and starts the asynchronous part of setup; Setup_Tick
    /// waits for setupComplete.
    /// </summary>
    public void Setup_Enter(StateMachine sm)
    {
        IsAutoUpdateEnbaleButton = true;
        StartCoroutine(SetupCoroutine());
    }

    /// <summary>
    /// Queues deck card assets for preload, waits one frame, builds each menu UI in turn (waiting
    /// for each creation routine), wires the status panel and footer menu, creates FadeParts and
    /// finally sets setupComplete.
    /// </summary>
    IEnumerator SetupCoroutine()
    {
        // デッキのカードのアセットを先読みする
        DeckViewModel mainDeck = Machikoro.MachikoroClient.ViewModel.GetTownDeck();
        for (int i = 0; i < mainDeck.Cards.Count; i++){
            CardViewModel card = Machikoro.MachikoroClient.ViewModel.GetCard(mainDeck.Cards[i].id);
            // こっちはDelayあり
            ResourceManager.PreLoadBundleWithAsset( card.Bid, true, true);
        }
        
        // UIの読み込みと、データの取得を同時にやって
        // UIサイドではデータを待って初期化します、というシーケンスにする

        yield return null;
        
        // メニューを画面表示。(とりあえず表示しておく)
        UI.HomeMenuUi homeMenuUI = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
        if (homeMenuUI != null)
        {
            yield return homeMenuUI.CreateObjectRoutine();
        }
        
        // 「ショップ」UIはひとまず生成しておく
        UI.ShopMenuUi shopMenuUI = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
        if (shopMenuUI != null)
        {
            yield return shopMenuUI.CreateObjectRoutine();
        }
        
        // 「その他」UIはひとまず生成しておく
        UI.EtcMenuUi etcMenuUI = EngineSingleton<UIManager>.Instance.GetETCMenuUi();
        if (etcMenuUI != null)
        {
            yield return etcMenuUI.CreateObjectRoutine();
        }
        
        // 「チーム」UIはひとまず生成しておく
        UI.TeamMenuUi teamMenuUI = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
        if (teamMenuUI != null)
        {
            yield return teamMenuUI.CreateObjectRoutine();
        }

        // 合成UIはひとまず生成しておく
        UI.BuildingCombinerUI combinerUI = EngineSingleton<UIManager>.Instance.GetCombinerUI();
        if (combinerUI != null)
        {
            yield return combinerUI.CreateObjectRoutine();
        }

        // プレイヤープロフィールを画面に表示。(とりあえず表示しておく)
        UI.GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
        if (globalUi != null)
        {
            // Left null if the global menu UI is missing; Setup_Tick dereferences it later.
            playerStatus = globalUi.PlayerStatus;
        }

        if (homeMenuUI != null)
        {
            homeMenu = homeMenuUI.FooterMenuRoot;
            
            // 画面表示。(とりあえず表示しておく)
            homeMenu.ShowMenu();   
            // メニューに街の名前をセット。
            homeMenu.SetTownName(Machikoro.MachikoroClient.ViewModel.GetMyTownName());
            
            // Closes the ranking panel with no animation so it starts hidden.
            homeMenuUI.RankingMenu.Close(/* animation */ false);
            
            // Needs homeMenu, which is set just above; otherwise it returns without doing
            // anything.
            UpdateMissionListCount();
        }

        // Created after the menus exist so that its GameObject.Find calls can find their objects;
        // anything still missing is retried in FadeParts.Update.
        fadeParts = new FadeParts();

        //メモリ確保と、ゴミ掃除のタイミング#8842(MC-184)
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        TutorialManager tutorial = EngineSingleton<TutorialManager>.Instance;
        if (tutorial.IsHomeMenuUnlocked)
        {
            // Chat is shown only once the home menu is unlocked in the tutorial.
            EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowChat(/*wait*/0);
        }

        // ここまで来たら、シーンの大枠のセットアップ完了
        this.setupComplete = true;
    }

    /// <summary>
    /// Written only at the end of SetupCoroutine.
    /// </summary>
    bool setupComplete = false;
    
    /// <summary>
    /// Waits for SetupCoroutine and for all bundle loads to finish, queues every card's assets,
    /// ensures the town editor and camera exist, then shows the status panel and reserves Loading.
    /// </summary>
    public void Setup_Tick(StateMachine sm)
    {                
        // セットアップ中、またはバンドル読み込み中なら抜ける
        if (!this.setupComplete || ResourceManager.GetBundleLoadingCount() > 0)
            return;
            
        // 全カードのアセットを事前に読み込んでおく
        for (int i = 0; i < Machikoro.MachikoroClient.ViewModel.CardCount; i++)
        {
            // If the camera lookup below fails, the tick returns and this loop runs again on the
            // next tick.
            var card = Machikoro.MachikoroClient.ViewModel.GetCardByIndex(i);
            ResourceManager.PreLoadBundleWithAsset( card.Bid, true /* preload delay */, false /* from query string */);
        }

        // The null check means repeated ticks while the camera is missing do not create a second
        // editor.
        if(this.TownEditor == null)
        {
            GameObject prefab = this.GetScenePrefab("TownEditor");
            GameObject gameObject = EngineBehaviour.InstantiateScenePrefab(prefab);
            this.TownEditor = gameObject.GetComponent<TownEditor>();
        }
        if(TownCamera == null)
        {
            TownCamera = Engine.SceneRoot.GetComponentInChildren<CreateTownCameraController>();
            if(TownCamera == null)
            {
                return;
            }
        }

        // Created here and destroyed in End_Tick.
        EngineSingleton<OptionDataAccesser>.CreateInstance();
        EngineSingleton<OptionDataAccesser>.Instance.Setup();

        //ステータスをここで表示
        playerStatus.ShowMenu();
        playerStatus.SetPlayerInfo(Machikoro.MachikoroClient.ViewModel.PlayerInfo);
        playerStatus.SetVisiblePlayerIcon(true);

        //セットアップ完了
        this.SetUpComplete();

        // カメラ構図の設定
        TownCamera.SetUpViewCameraInfo(/* force cut */ true);

        // 抜けましょう。
        sm.ReserveState((int)State.Loading);
    }
    
    public void Setup_Exit(StateMachine sm)
    {
        // The mission list is requested only when no cleared-mission count exists and no missions
        // are held. Clear and progress posting start enabled, and a failure later turns each one
        // off.
        PostMissionList = (
            MachikoroClient.ViewModel.ClearedMissionCount == null 
            && MachikoroClient.ViewModel.Missions.Count == 0
        );
        PostMissionClear = true;
        PostMissionProgress = true;
    }
    #endregion

    #region ロード(ゲームを進行して良い状態でもここなら中断できるよ)
    /// <summary>
    /// Town building runs as a coroutine; Loading_Tick polls IsLoadedMainTown.
    /// </summary>
    public void Loading_Enter(StateMachine sm)
    {
        // タウン読み込みを開始
        StartCoroutine(LoadMainTownCoroutine());
    }

    /// <summary>
    /// Same steps as LoadTown for the player's own deck, but it waits for TownEditor and for
    /// ResetTownCoroutine instead of resetting at once. The reset result is not checked, and
    /// IsLoadedMainTown is set once StartNoneMode has run.
    /// </summary>
    IEnumerator LoadMainTownCoroutine()
    {
        // タウン管理クラスが揃うまで待機
        while (this.TownEditor == null)
            yield return null;
        
        // 自分のタウンを初期化。
        var vm = Machikoro.MachikoroClient.ViewModel;
        vm.SetTownData(Machikoro.MachikoroClient.ViewModel.GetTownDeck(), /* friend? */ false);
        var townData = vm.CurrentTownData;
        yield return this.TownEditor.ResetTownCoroutine(townData, TownNpcActorManager.SceneType.TopScene);

        // 開始時間帯を決める
        int startTime = UnityEngine.Random.Range(0, 24);   // ランダム
        //チュートリアル中は時間帯は決まっている
        bool isTutorial = (EngineSingleton<TutorialManager>.Instance.IsPlaying || !EngineSingleton<TutorialManager>.Instance.IsCompleted);
        if (isTutorial)
        {
            startTime = 5 + UnityEngine.Random.Range(0, 8);
        }
        this.TownEditor.StartNoneMode(
            false, 
            TownNpcActorManager.SceneType.TopScene, 
            TownEditor.ViewMode.Normal,
            startTime
        );
        
        this.IsLoadedMainTown = true;
    }
    
    public void Loading_Tick(StateMachine sm)
    {               
        // メインタウン読み込み完了まで待機
        if (!this.IsLoadedMainTown)
            return;

        // Sets the initial camera zoom before the first UI scene opens.
        TownCamera.Zoom((float)0.35);

        UiScene.HomeMenuMainViewModel homeMenuMainViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.HomeMenuMainViewModel>((int)UiSceneId.HomeMenuMain);
        homeMenuMainViewModel.Setup();

        // Defaults to the home main menu. A tutorial at PostCombiner1 opens the combiner list in
        // combine mode instead. A start point of Gacha opens the gacha shop with the last gacha
        // id, passing the home main menu as hemmedSceneId.
        int targetSceneId = (int)UiSceneId.HomeMenuMain;

        Machikoro.TutorialProgress tutorialProgress = EngineSingleton<TutorialManager>.Instance.CurrentProgress;
        if (tutorialProgress == Machikoro.TutorialProgress.PostCombiner1)
        {
            targetSceneId = (int)UiSceneId.CombinerList;
            UiScene.UiSceneCombinerListViewModel combinerListViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.UiSceneCombinerListViewModel>(targetSceneId);
            combinerListViewModel.Setup(UI.BuildingCombinerList.EMode.Combine);
        }
        else if (EngineSingleton<MachikoroClient>.Instance.HomeStartPoint == Machikoro.HomeSceneStartPoint.Gacha)
        {
            int gachaId = Machikoro.MachikoroClient.ViewModel.LastGachaId;
            targetSceneId = (int)UiSceneId.ShopMenuGacha;
            int hemmedSceneId = (int)UiSceneId.HomeMenuMain;
            UiScene.ShopMenuGahcaViewModel gahcaViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.ShopMenuGahcaViewModel>(targetSceneId);
            gahcaViewModel.Setup(gachaId, true, hemmedSceneId);
        }

        // Opens the chosen scene with -1 as the second argument. Clearing the next level matters
        // because the Tutorial and Main ticks jump to End whenever a next level is set.
        EngineSingleton<UiSceneManager>.Instance.CreateScene(targetSceneId, -1, false);
        EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        // Resets the start point so a later visit starts at home unless it is set again.
        EngineSingleton<MachikoroClient>.Instance.HomeStartPoint = Machikoro.HomeSceneStartPoint.Home;

        // 配置チュートリアルメッセージは隠しておく
        UI.SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
        if (systemUi != null && systemUi.TipsMenuRoot != null)
        {
            systemUi.TipsMenuRoot.HideMenu();    
        }

        // 3Dカメラ有効化
        Engine.SetEnbaleMainCamera(true);

        // チュートリアルならチュートリアルステートへ
        bool isTutorial = (EngineSingleton<TutorialManager>.Instance.IsPlaying || !EngineSingleton<TutorialManager>.Instance.IsCompleted);
        // Uses the same tutorial test as the town time choice: a tutorial that is playing or not
        // yet completed.
        if (isTutorial)
        {
            sm.ReserveState((int)State.Tutorial);
        }
        else
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    /// <summary>
    /// Ends the announcement block set in PostInit.
    /// </summary>
    public void Loading_Exit(StateMachine sm)
    {
        // ロード中に待機していた禁止を解除する
        this.ResetDisableAnnounce();
    }
    #endregion
    
    #region チュートリアル(ロード後)
    
    /// <summary>
    /// Returns true only when the tutorial manager exists, PlayHomeSceneTutorial succeeds and a
    /// tutorial is now playing.
    /// </summary>
    private bool PlayTutorial()
    {
        TutorialManager tutorialManager = EngineSingleton<TutorialManager>.Instance;
        if (tutorialManager == null)
        {
            return false;
        }
        
        TutorialProgress tutorialProgress = tutorialManager.CurrentProgress;
        if (tutorialProgress == TutorialProgress.GachaResultAndQuest1_1)
        {
            // At the GachaResultAndQuest1_1 step the camera is zoomed fully and aimed at a fixed
            // point; IsPullCamera swaps in a point that is higher and farther back.
            TownCamera.Zoom((float)0f);
            Vector3 target = new Vector3(-1f, -0.5f, -3f);
            if (IsPullCamera())
            {
                target = new Vector3(-1f, 0.15f, -3.75f);
            }
            
            TownCamera.SetTargetLookAt(target, true);
            TownCamera.UpdateTargetRotation();
        }
        
        if (!tutorialManager.PlayHomeSceneTutorial())
        {
            return false;
        }
        
        if (!tutorialManager.IsPlaying)
        {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Removes the transition. A tutorial that is already playing only gets its music; otherwise
    /// the next home tutorial is started, and if none starts, control goes to Entry.
    /// </summary>
    public void Tutorial_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
        if (EngineSingleton<TutorialManager>.Instance.IsPlaying)
        {
            this.PlayTutorialBGM();
            return;
        }
        
        if (!this.PlayTutorial())
        {
            sm.ReserveState((int)State.Entry);
        }
        else
        {
            this.PlayTutorialBGM();
        }
    }
    
    /// <summary>
    /// A next level sends the scene to End. While a tutorial plays nothing happens. When one ends,
    /// the next is tried, and Entry is reserved once none starts.
    /// </summary>
    public void Tutorial_Tick(StateMachine sm)
    {        
        if (EngineSingleton<UiSceneManager>.Instance.NextLevel != null)
        {
            this.stateMachine.ReserveState((int)State.End);
            return;
        }
        
        // チュートリアル再生中は何もしない
        if (EngineSingleton<TutorialManager>.Instance.IsPlaying)
        {
            return;
        }
        
        if (!this.PlayTutorial())
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    /// <summary>
    /// Read by GetCurrentViewReviewPoint and used as GetAvatar's return state.
    /// </summary>
    public void Tutorial_Exit(StateMachine sm)
    {
        this.beforeState = HomeScene.State.Tutorial;
    }
    
    private bool IsPullCamera()
    {
        // True when the current town deck holds a card with data id 18 or 114.
        int deckIndex = Machikoro.MachikoroClient.ViewModel.GetTownDeckIndex();
        return Machikoro.MachikoroClient.ViewModel.IsCardInDeckByCardDataId(deckIndex, 18) || Machikoro.MachikoroClient.ViewModel.IsCardInDeckByCardDataId(deckIndex, 114);
    }
    #endregion
    
    #region エントリ(黒帯消えて数秒間の処理)
    /// <summary>
    /// Entry is also reached again from every dialog state; each entry ends the transition and
    /// restarts the normal home BGM.
    /// </summary>
    public void Entry_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
        this.PlayBGM();
    }
    
    /// <summary>
    /// While the home menu is locked, Entry goes straight to Main. Otherwise it waits for the
    /// transition, refreshes missions and lets UpdateEntry choose the next state.
    /// </summary>
    public void Entry_Tick(StateMachine sm)
    {
        // 自分のホーム->HomeMenuActionモードが解放されていない
        bool needSkipEntry = !EngineSingleton<TutorialManager>.Instance.IsHomeMenuUnlocked;
        if (needSkipEntry)
        {
            sm.ReserveState((int)State.Main);
            return;
        }

        // トランジションが終わるまで時間を潰す
        if (!Engine.TransitionManager.IsReady)
            return;

        // ミッション更新
        Machikoro.MachikoroClient.ViewModel.UpdateMissions();

        UpdateEntry(sm);
    }
    
    public void Entry_Exit(StateMachine sm)
    {
        this.beforeState = HomeScene.State.Entry;
    }
    #endregion
    
    #region 通常(操作可能)
    public void Main_Enter(StateMachine sm)
    {
        // Card overflow has priority and opens its notice scene above the current top scene. A
        // pending profile request is handled only when there is no overflow.
        if (Machikoro.MachikoroClient.ViewModel.IsCardOverflow)
        {
            int welcomeSceneId = (int)UiSceneId.OverMaxCardNum;
            UiScene.OverMaxCardNumMenuViewModel overMaxCardNumMenuViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.OverMaxCardNumMenuViewModel>(welcomeSceneId);
            overMaxCardNumMenuViewModel.Setup();
            EngineSingleton<UiSceneManager>.Instance.CreateScene(welcomeSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
        }
        else if (Machikoro.MachikoroClient.ViewModel.ReqPlayerIdToOpenProfile > 0)
        {
            this.stateMachine.ReserveState((int)State.OpenPlayerProfile);
        }
        
        // Recorded now so the first Main tick does not see a scene change.
        this.prevSceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
    }
    
    public void Main_Tick(StateMachine sm)
    {
        // フェードアウトが始まる前に,次のレベルのセットがされているか
        if (EngineSingleton<UiSceneManager>.Instance.NextLevel != null)
        {
            this.stateMachine.ReserveState((int)State.End);
            return;
        }

        // 更新
        if (this.prevSceneId != EngineSingleton<UiSceneManager>.Instance.TopSceneId)
        {
            if (EngineSingleton<UiSceneManager>.Instance.TopSceneId == (int)UiSceneId.HomeMenuMain &&
                this.prevSceneId > (int)UiSceneId.HomeMenuMain && this.prevSceneId != (int)UiSceneId.OverMaxCardNum)
            {
                if (this.SkipCheckMissions)
                {
                    this.SkipCheckMissions = false;
                }
                else
                {
                    this.CheckMissions = true;
                }
                
                this.ReqUpdateEntry = true;
            }
            this.prevSceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
        }
        // Checks run only while the home main menu is on top. Cleared missions win over progress,
        // and the flag is cleared whether or not a state was reserved.
        if (this.CheckMissions && EngineSingleton<UiSceneManager>.Instance.TopSceneId == (int)UiSceneId.HomeMenuMain)
        {
            Machikoro.MachikoroClient.ViewModel.UpdateMissions();
            if (Machikoro.MachikoroClient.ViewModel.ClearedMissions.Count > 0)
            {
                sm.ReserveState((int)State.MissionResult);
            }
            else if (Machikoro.MachikoroClient.ViewModel.UpdatedMissions.Count > 0 || Machikoro.MachikoroClient.ViewModel.IsMissionStatsUpdated())
            {
                sm.ReserveState((int)State.MissionProgress);
            }

            this.CheckMissions = false;
        }
        // SkipUpdateEntry cancels one pending ReqUpdateEntry and is itself consumed. Otherwise a
        // pending request runs the same dialog chain as Entry once.
        if (this.SkipUpdateEntry)
        {
            this.SkipUpdateEntry = false;
            this.ReqUpdateEntry = false;
        }
        else if (this.ReqUpdateEntry)
        {
            this.UpdateEntry(sm);
            this.ReqUpdateEntry = false;
        }
    }
    
    /// <summary>
    /// Lets a later GetAvatar return to Main.
    /// </summary>
    public void Main_Exit(StateMachine sm)
    {
        this.beforeState = HomeScene.State.Main;
    }
    #endregion
    
    #region ログインボーナス
    public void LoginBonus_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
        // A negative id means no playable bonus, and no scene is opened.
        int loginBonusId = Machikoro.MachikoroClient.ViewModel.GetFirstPlayableLoginBonusId();
        if (loginBonusId >= 0)
        {
            int loginBounsSceneId = (int)UiSceneId.LoginBonusMenu;
            UiScene.LogInBonusMenuViewModel logInBonusMenuViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.LogInBonusMenuViewModel>(loginBounsSceneId);
            bool checkPullDownUi = true;
            // Opens the bonus scene above the current top scene and clears any next level so the
            // scene does not move to End.
            logInBonusMenuViewModel.Setup(loginBonusId, true, checkPullDownUi);
            EngineSingleton<UiSceneManager>.Instance.CreateScene(loginBounsSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
            EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        }
    }
    
    /// <summary>
    /// Polls the bonus view model and returns to Entry, where UpdateEntry checks for another
    /// playable bonus.
    /// </summary>
    public void LoginBonus_Tick(StateMachine sm)
    {
        bool isFinished = false;
        UiScene.LogInBonusMenuViewModel logInBonusMenuViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.LogInBonusMenuViewModel>((int)UiSceneId.LoginBonusMenu);
        isFinished = logInBonusMenuViewModel.IsMenuComplete;
        if (isFinished)
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    public void LoginBonus_Exit(StateMachine sm)
    {
        // UI演出終了をログ送信
        AnalysisManager.CloseLoginBonus();
    }
    #endregion
    
    #region ランキング発表結果リザルト
    public void RankingResult_Enter(StateMachine sm)
    {
        // Saves the current BGM before the result track starts; TeamRankingResult_Exit restores
        // it.
        this.oldBGMId = EngineSingleton<AudioManager>.Instance.BgmId;   // このステートを抜けた際に復帰する
        AudioManager.PlayBgm(16, 0f, false);
        Engine.TransitionManager.EndTransition();
        // Calls OnPlayedRankingResult before checking whether an individual result is pending.
        Machikoro.MachikoroClient.ViewModel.OnPlayedRankingResult();

        Machikoro.RankingType rankingType = Machikoro.RankingType.Individual;
        // With no individual result it goes straight to team results, so the team state runs in
        // both branches.
        if (Machikoro.MachikoroClient.ViewModel.PlaysRankingResult(rankingType))
        {
            int rankingResultSceneId = (int)UiSceneId.RankingResult;
            UiScene.RankingResultViewModel rankingResultViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.RankingResultViewModel>(rankingResultSceneId);
            rankingResultViewModel.Setup(rankingType);
            EngineSingleton<UiSceneManager>.Instance.CreateScene(rankingResultSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
            EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        }
        else
        {
            sm.ReserveState((int)State.TeamRankingResult);
        }
    }
    
    /// <summary>
    /// Individual results always lead to the team results, whose exit restores the music.
    /// </summary>
    public void RankingResult_Tick(StateMachine sm)
    {
        bool isFinished = false;

        UiScene.RankingResultViewModel rankingResultViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.RankingResultViewModel>((int)UiSceneId.RankingResult);
        isFinished = rankingResultViewModel.IsMenuComplete;
        if (isFinished)
        {
            sm.ReserveState((int)State.TeamRankingResult);
        }
    }
    
    /// <summary>
    /// Marks ranking results as the last state, which enables the review prompt in UpdateEntry.
    /// </summary>
    public void RankingResult_Exit(StateMachine sm)
    {
        this.beforeState = HomeScene.State.RankingResult;
    }
    #endregion
    
    #region チームランキング発表結果リザルト
    /// <summary>
    /// Same flow as the individual results with the team ranking type; with nothing to show it
    /// returns to Entry.
    /// </summary>
    public void TeamRankingResult_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();

        Machikoro.RankingType rankingType = Machikoro.RankingType.Team;
        if (Machikoro.MachikoroClient.ViewModel.PlaysRankingResult(rankingType))
        {
            int rankingResultSceneId = (int)UiSceneId.RankingResult;
            UiScene.RankingResultViewModel rankingResultViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.RankingResultViewModel>(rankingResultSceneId);
            rankingResultViewModel.Setup(rankingType);
            EngineSingleton<UiSceneManager>.Instance.CreateScene(rankingResultSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
            EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        }
        else
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    public void TeamRankingResult_Tick(StateMachine sm)
    {
        bool isFinished = false;

        UiScene.RankingResultViewModel rankingResultViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.RankingResultViewModel>((int)UiSceneId.RankingResult);
        isFinished = rankingResultViewModel.IsMenuComplete;
        if (isFinished)
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    public void TeamRankingResult_Exit(StateMachine sm)
    {
        // Records RankingResult, which GetCurrentViewReviewPoint accepts, then restores the saved
        // BGM or stops music when none was saved.
        this.beforeState = HomeScene.State.RankingResult;
        if (this.oldBGMId <= 0)  // 元のBGMが不明な場合は止める
            AudioManager.StopBgm(0f);
        else
            AudioManager.PlayBgm(this.oldBGMId, 0f, false);
    }
    #endregion
    
    #region クエスト一覧取得
    /// <summary>
    /// Starts the mission list request with the busy indicator. UpdateEntry has already cleared
    /// PostMissionList, so the list is requested once.
    /// </summary>
    public void MissionList_Enter(StateMachine sm)
    {
        this.MissionListApiTask = new WebApi.MissionListApiTask();
        UiScene.AppUiSceneView.ExecWebApiTask(this.MissionListApiTask, /* sceneID */ -1, /* isDisplayIndiactor */ true);
    }
    
    /// <summary>
    /// Returns to Entry when the request finishes, whether it succeeded or failed.
    /// </summary>
    public void MissionList_Tick(StateMachine sm)
    {
        if (this.MissionListApiTask.IsFinished)
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    public void MissionList_Exit(StateMachine sm)
    {
    }
    
    WebApi.MissionListApiTask MissionListApiTask = null;
    #endregion
    
    #region クエストクリア
    public void MissionResult_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
        // Shows only the first cleared mission in the info scene above the top scene, then
        // attaches the clear request for that mission's id.
        if (Machikoro.MachikoroClient.ViewModel.ClearedMissions.Count > 0)
        {
            int missionInfoSceneId = (int)UiSceneId.MissionMenuInfo;
            UiScene.MissinMenuInfoViewModel missionInfoViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.MissinMenuInfoViewModel>(missionInfoSceneId);

            Machikoro.MissionViewModel missionViewModel = Machikoro.MachikoroClient.ViewModel.GetMissionViewModel(Machikoro.MachikoroClient.ViewModel.ClearedMissions[0]);
            missionInfoViewModel.Setup( missionViewModel );
            EngineSingleton<UiSceneManager>.Instance.CreateScene(missionInfoSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
            EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
            missionInfoViewModel.AttachMissionClearApiTask(missionViewModel.Id);
        }
    }
    
    /// <summary>
    /// Waits for the mission info scene to finish, then picks the next state from the mission
    /// lists.
    /// </summary>
    public void MissionResult_Tick(StateMachine sm)
    {
        UiScene.MissinMenuInfoViewModel missionInfoViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.MissinMenuInfoViewModel>((int)UiSceneId.MissionMenuInfo);
        if (missionInfoViewModel.IsMenuComplete)
        {
            // エラー処理
            if(missionInfoViewModel.IsError)
            {
                // クリア情報の更新失敗したので、未クリアにしておく
                for (int i = 0; i < Machikoro.MachikoroClient.ViewModel.ClearedMissions.Count; i++)
                {
                    int id = Machikoro.MachikoroClient.ViewModel.ClearedMissions[i];
                    Machikoro.MachikoroClient.ViewModel.UpdatedMissions.Add(id);
                }
                Machikoro.MachikoroClient.ViewModel.ClearedMissions.Clear();
                
                if (Machikoro.MachikoroClient.ViewModel.UpdatedMissions.Count > 0 || Machikoro.MachikoroClient.ViewModel.IsMissionStatsUpdated())
                {
                    sm.ReserveState((int)State.MissionProgress);
                }
                else
                {
                    sm.ReserveState((int)State.Entry);
                }
                this.PostMissionClear = false;
            }
            else
            {
                // On success it reserves MissionResult again while ClearedMissions is not empty,
                // then MissionProgress if anything was updated, otherwise Entry.
                if (Machikoro.MachikoroClient.ViewModel.ClearedMissions.Count > 0)
                {
                    sm.ReserveState((int)State.MissionResult);
                }
                else if (Machikoro.MachikoroClient.ViewModel.UpdatedMissions.Count > 0 || Machikoro.MachikoroClient.ViewModel.IsMissionStatsUpdated())
                {
                    sm.ReserveState((int)State.MissionProgress);
                }
                else 
                {
                    sm.ReserveState((int)State.Entry);
                }
            }
        }
    }
    
    public void MissionResult_Exit(StateMachine sm)
    {
    }
    #endregion
    
    #region クエスト進捗
    public void MissionProgress_Enter(StateMachine sm)
    {
        // Sends mission progress with the busy indicator; the tick polls the task.
        this.MissionProgressApiTask = new WebApi.MissionProgressApiTask();
        UiScene.AppUiSceneView.ExecWebApiTask(this.MissionProgressApiTask, /* sceneID */ -1, /* isDisplayIndiactor */ true);
    }
    
    public void MissionProgress_Tick(StateMachine sm)
    {
        if (this.MissionProgressApiTask.IsFinished)
        {
            // Entry's UpdateEntry runs only on a later tick, so clearing PostMissionProgress after
            // the reservation still takes effect before the next check.
            sm.ReserveState((int)State.Entry);
            // 失敗した場合は以降送信しない
            if (this.MissionProgressApiTask.IsFailed)
            {
                this.PostMissionProgress = false;
            }
        }
    }
    
    public void MissionProgress_Exit(StateMachine sm)
    {
    }
    
    WebApi.MissionProgressApiTask MissionProgressApiTask = null;
    #endregion
    
    #region 協力者リクエスト数を取得
    /// <summary>
    /// Ordered phases; IsViewHelpCount and IsViewCheeredCount compare their integer values, so each
    /// dialog shows at most once per visit.
    /// </summary>
    private enum ViewHelpCountState
    {
        None = 0,
        ViewHelpCount,
        ViewCheeredCount,
        End
    }

    /// <summary>
    /// Resets the phase and opened-scene id, marks the helper count as shown and clears any next
    /// level before choosing the first dialog.
    /// </summary>
    public void NumOfSelectedAsHelp_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
        this.viewHelpCountState = ViewHelpCountState.None;
        this.viewUiSceneId = 0;

        // 表示フラグを設定
        Machikoro.MachikoroClient.ViewModel.HasShownHelperCount = true;
        
        EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        this.UpdateViewNumOfSelectedAsHelp(sm);
    }
    
    public void NumOfSelectedAsHelp_Tick(StateMachine sm)
    {
        // A zero id means no dialog was opened; UpdateViewNumOfSelectedAsHelp has then already
        // reserved Entry.
        if (this.viewUiSceneId <= 0)
            return;

        // When the opened dialog is no longer on top, the next one is chosen.
        if (EngineSingleton<UiSceneManager>.Instance.TopSceneId != this.viewUiSceneId)
        {
            this.UpdateViewNumOfSelectedAsHelp(sm);
        }
    }
    
    public void NumOfSelectedAsHelp_Exit(StateMachine sm)
    {
    }

    /// <summary>
    /// Help count first, then cheered count, then Entry. For example, HelpCount 3 and CheeredCount
    /// 0 open the help dialog first; after it closes, both checks fail, the phase becomes End and
    /// Entry is reserved.
    /// </summary>
    private void UpdateViewNumOfSelectedAsHelp(StateMachine sm)
    {
        if (this.IsViewHelpCount())
        {
            this.StartViewHelpCount();
            this.viewHelpCountState = ViewHelpCountState.ViewHelpCount;
        }
        else if (this.IsViewCheeredCount())
        {
            this.StartViewCheeredCount();
            this.viewHelpCountState = ViewHelpCountState.ViewCheeredCount;
        }
        else
        {
            this.viewHelpCountState = ViewHelpCountState.End;
            sm.ReserveState((int)State.Entry);
        }
    }

    private bool IsViewHelpCount()
    {
        // Already at or past the help-count phase means it was shown.
        if ((int)this.viewHelpCountState >= (int)ViewHelpCountState.ViewHelpCount)
            return false;

        return (Machikoro.MachikoroClient.ViewModel.PlayerInfo.HelpCount > 0);
    }

    private void StartViewHelpCount()
    {
        int numOfSelectedAsHelpScene = (int)UiSceneId.NumOfSelectedAsHelp;
        UiScene.NumOfSelectedAsHelpMenuViewModel numOfSelectedAsHelpViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.NumOfSelectedAsHelpMenuViewModel>(numOfSelectedAsHelpScene);
        numOfSelectedAsHelpViewModel.Setup();
        EngineSingleton<UiSceneManager>.Instance.CreateScene(numOfSelectedAsHelpScene, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
        // Remembered so the tick can tell when this dialog leaves the top.
        this.viewUiSceneId = numOfSelectedAsHelpScene;
    }

    private bool IsViewCheeredCount()
    {
        // Already at or past the cheered phase means it was shown.
        if ((int)this.viewHelpCountState >= (int)ViewHelpCountState.ViewCheeredCount)
            return false;

        return (Machikoro.MachikoroClient.ViewModel.PlayerInfo.CheeredCount > 0);
    }

    private void StartViewCheeredCount()
    {
        int numOfWareAskScene = (int)UiSceneId.NumOfWareAsledToCheer;
        UiScene.NumOfWareAskedToCheerViewModel numOfWareAskedViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.NumOfWareAskedToCheerViewModel>(numOfWareAskScene);
        numOfWareAskedViewModel.Setup();
        EngineSingleton<UiSceneManager>.Instance.CreateScene(numOfWareAskScene, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
        this.viewUiSceneId = numOfWareAskScene;
    }

    private ViewHelpCountState viewHelpCountState = ViewHelpCountState.None;
    private int viewUiSceneId = 0;
    #endregion
    
    #region インフォメーション
    public void Information_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
        
        // 表示フラグを設定
        Machikoro.MachikoroClient.ViewModel.HasShownInformation = true;

        // The shop walk always starts at the first ItemSet product.
        this.shopInfomationIndex = 0;
        int infomationSceneId = (int)UiSceneId.Infomation;
        UiScene.InformationViewModel informationViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.InformationViewModel>(infomationSceneId);
        informationViewModel.Setup();
        EngineSingleton<UiSceneManager>.Instance.CreateScene(infomationSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
        EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
        // The tick waits in this phase until the information scene leaves the top.
        this.infomationState = InfomationState.Infmation;
    }

    public void Information_Tick(StateMachine sm)
    {
        switch(this.infomationState)
        {
        // Not set by Information_Enter; in that phase the state simply returns to Entry.
        case InfomationState.None:
            sm.ReserveState((int)State.Entry);
            break;
        case InfomationState.Infmation: // インフォメーションが終わるまで待つ
            if (EngineSingleton<UiSceneManager>.Instance.TopSceneId != (int)UiSceneId.Infomation)
            {
                // ログ：インフォメーション演出終了
                AnalysisManager.CloseInfo();

                // Recommended products follow only when the local setting asks for them;
                // AnalysisManager.CloseInfo has already been called either way.
                if (Machikoro.MachikoroClient.ViewModel.LocalMiscModel.DisplaysRecommendShopItem)
                {
                    this.StartShopInfomation(sm);
                }
                else
                {
                    sm.ReserveState((int)State.Entry);
                }
            }
            break;
        case InfomationState.ShopInfomation:    // ショップインフォ
            // Waits until the product detail scene is gone from the stack. StartViewShopInfomation
            // has already moved the index ahead, so this check looks at the next candidate.
            if (!EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.ShopMenuEventContentDetail))
            {
                if (HasViewShopInfomation())
                {
                    this.StartViewShopInfomation();
                }
                else
                {
                    sm.ReserveState((int)State.Entry);
                }
            }
            break;
        }
    }
    
    public void Information_Exit(StateMachine sm)
    {
        this.beforeState = HomeScene.State.Info;
    }

    /// <summary>
    /// Shows the product at the current index if it qualifies; otherwise searches forward from the
    /// next index, and with none left returns to Entry.
    /// </summary>
    private void StartShopInfomation(StateMachine sm)
    {
        if (HasViewShopInfomation())
        {
            this.StartViewShopInfomation();
        }
        else
        {
            bool result = this.UpdateNextShopInfomationProduct();
            if (result)
            {
                this.StartViewShopInfomation();
            }
            else
            {
                sm.ReserveState((int)State.Entry);
            }
        }
    }

    /// <summary>
    /// A product qualifies when it is a login-sell product that is not sold out. A null list or an
    /// index past the end gives false.
    /// </summary>
    private bool HasViewShopInfomation()
    {
        List<ShopProductViewModel> shopInfomationProducts = Machikoro.MachikoroClient.ViewModel.GetShopProducts(Machikoro.ShopType.ItemSet);
        if (shopInfomationProducts == null)
            return false;

        if (shopInfomationProducts.Count <= this.shopInfomationIndex)
            return false;

        return (shopInfomationProducts[this.shopInfomationIndex].IsLoginSellProduct && !shopInfomationProducts[this.shopInfomationIndex].IsSoldOut);
    }

    /// <summary>
    /// Advances the index by one and scans forward. On a match the index points at it; on failure
    /// the index stays one past where it was. For example, with A eligible, B sold out and C
    /// eligible and index 0, the call moves the index to 2 (C); a second call leaves it at 3, past
    /// the end.
    /// </summary>
    private bool UpdateNextShopInfomationProduct()
    {
        List<ShopProductViewModel> shopInfomationProducts = Machikoro.MachikoroClient.ViewModel.GetShopProducts(Machikoro.ShopType.ItemSet);
        if (shopInfomationProducts == null)
            return false;
            
        this.shopInfomationIndex += 1;
        for (int i = this.shopInfomationIndex; i < shopInfomationProducts.Count; i++)
        {
            if (shopInfomationProducts[i].IsLoginSellProduct && !shopInfomationProducts[i].IsSoldOut)
            {
                this.shopInfomationIndex = i;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Opens the detail scene for the current product, then moves the index to the next candidate.
    /// With A, B and C as above, A is shown with the index moving to C, then C is shown with the
    /// index moving to 3, and the tick then finds nothing and goes to Entry.
    /// </summary>
    private void StartViewShopInfomation()
    {
        List<ShopProductViewModel> shopInfomationProducts = Machikoro.MachikoroClient.ViewModel.GetShopProducts(Machikoro.ShopType.ItemSet);
        int shopInfomationSceneId = (int)UiSceneId.ShopMenuEventContentDetail;
        UiScene.ShopMenuEventContentDetailViewModel shopViewModel = UiSceneView.GetViewModel<UiScene.ShopMenuEventContentDetailViewModel>(shopInfomationSceneId);
        shopViewModel.Setup(shopInfomationProducts[this.shopInfomationIndex], /* announceState */true);
        EngineSingleton<UiSceneManager>.Instance.CreateScene(shopInfomationSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
        this.UpdateNextShopInfomationProduct();
        this.infomationState = InfomationState.ShopInfomation;
    }

    /// <summary>
    /// Phase and product index for the Info state's shop walk.
    /// </summary>
    private InfomationState infomationState = InfomationState.None;
    private int shopInfomationIndex = 0;
    
    #endregion
    
    #region レビュー
    public void ViewReview_Enter(StateMachine sm)
    {
        Engine.TransitionManager.EndTransition();
    }
    
    /// <summary>
    /// StartViewReviewPoint opens the review scene. This tick leaves for Entry once that scene is
    /// no longer stacked.
    /// </summary>
    public void ViewReview_Tick(StateMachine sm)
    {
        if (!EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.InductionToReview))
        {
            sm.ReserveState((int)State.Entry);
        }
    }
    
    public void ViewReview_Exit(StateMachine sm)
    {
    }
    #endregion
    
    #region 他プレイヤーのプロフィール
    /// <summary>
    /// Phases of fetching another player's profile before the profile scene opens.
    /// </summary>
    private enum OpenProfileState
    {
        None = 0,
        Start,
        WaitApi,
        End
    }
    
    public void OpenPlayerProfile_Enter(StateMachine sm)
    {
        // 何かおかしい
        if (Machikoro.MachikoroClient.ViewModel.ReqPlayerIdToOpenProfile <= 0)
        {
            this.openProfileState = OpenProfileState.End;
            sm.ReserveState((int)State.Main);
            return;
        }
        
        // Requests the profile of the player id in ReqPlayerIdToOpenProfile. If the request does
        // not start, the state goes back to Main.
        WebApi.PlayerPlayerId webApi = new WebApi.PlayerPlayerId(Machikoro.MachikoroClient.ViewModel.ReqPlayerIdToOpenProfile, -1, false);
        if (UiScene.AppUiSceneView.ExecWebApi(webApi, 0, true))
        {
            this.openProfileState = OpenProfileState.Start;
        }
        else
        {
            this.openProfileState = OpenProfileState.End;
            sm.ReserveState((int)State.Main);
        }
    }
    
    public void OpenPlayerProfile_Tick(StateMachine sm)
    {
        switch (this.openProfileState)
        {
            // One tick passes in Start before WaitApi starts looking for the connecting scene.
            case OpenProfileState.Start:
                this.openProfileState = OpenProfileState.WaitApi;
                break;
                
            case OpenProfileState.WaitApi:
                // The request is treated as finished once the connecting scene is no longer
                // stacked. The detail button appears only for other players' profiles, and the
                // profile scene opens above the current top scene.
                if (!EngineSingleton<UiSceneManager>.Instance.IsSceneStacked( (int)UiSceneId.SystemConnecting))
                {
                    this.openProfileState = OpenProfileState.End;
                    if (WebApi.WebApiManager.WebApi.IsSucceeded)
                    {
                        string openingScene = SceneManager.GetActiveScene().name;
                        
                        UiScene.PlayerProfileViewModel profileMenuViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.PlayerProfileViewModel>((int)UiSceneId.PlayerProfile);
                        Machikoro.PlayerProfileViewModel playerProfile = Machikoro.MachikoroClient.ViewModel.PlayerProfile;
                        bool viewDetailButton = !playerProfile.IsMyProfile;
                            
                        bool canSelfBack = true;
                        profileMenuViewModel.Setup(playerProfile, UiScene.ProfileType.HomeProfile, viewDetailButton, canSelfBack, /* subject */ null, (int)UiSceneId.SystemConnecting);
                        EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.PlayerProfile, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
                        sm.ReserveState((int)State.Main);
                    }
                }
                break;
                
            case OpenProfileState.End:
                break;
        }
    }
    
    public void OpenPlayerProfile_Exit(StateMachine sm)
    {
    }
    
    private OpenProfileState openProfileState = OpenProfileState.None;
    #endregion

    #region 集金処理
    /// <summary>
    /// Sends the reserved gold collection once per reservation. It returns true when a request was
    /// issued and false when nothing is reserved, the reservation was already sent, or the
    /// connecting scene is stacked, in which case a later call tries again.
    /// </summary>
    public bool ProcessGoldCollect(bool showUI = false)
    {
        if (Machikoro.MachikoroClient.HasGoldCollectReserve() && !goldCollectSent)
        {
            if (EngineSingleton<UiSceneManager>.Instance.IsSceneStacked((int)UiSceneId.SystemConnecting))
                return false;

            // 集金API
            int townGoldCollectCount = Machikoro.MachikoroClient.GetTownGoldCollectCount();
            int goldAmount = Machikoro.MachikoroClient.GetCollectedTownGold();
            WebApi.TownGetGold webApi = new WebApi.TownGetGold(goldAmount, townGoldCollectCount);
            // showUI is passed as the third argument. Update's timer call uses the default false,
            // and End_Enter passes false as well.
            UiScene.AppUiSceneView.ExecWebApi((WebApi.WebApiBase)webApi, 0, showUI);

            this.goldCollectSent = true; // 次の書き込み直後はデータ取れないので、通信遅延のカバーをしておく

            // コイン獲得時にはクエスト達成チェックを行う
            if (goldAmount > 0)
            {
                // Collected coins count toward IncomeCoins missions. When any mission changed, the
                // current HomeScene is flagged so Main_Tick runs its mission check.
                int updatedMissionNum = Machikoro.MachikoroClient.ViewModel.UpdateMissionViewModel(Machikoro.MissionType.IncomeCoins, /* cardDataId */ -1, goldAmount);
                if (updatedMissionNum > 0)
                {
                    var homeScene = Engine.SceneBase as HomeScene;
                    if (homeScene != null)
                    {
                        homeScene.CheckMissions = true;
                    }
                }
            }

            return true;
        }

        return false;
    }
    
    #endregion
    
    #region アバター取得
    
    /// <summary>
    /// Without a town editor there is nothing to collect, so the state goes to End, which returns
    /// to the previous state on the next tick.
    /// </summary>
    public void GetAvatar_Enter(StateMachine sm)
    {
        if (this.TownEditor == null)
        {
            this.avatarGetState = AvatarGetState.End;
            return;
        }

        this.avatarGetState = AvatarGetState.Start;
    }
    
    public void GetAvatar_Tick(StateMachine sm)
    {
        switch (this.avatarGetState)
        {
            case AvatarGetState.Start:
                // Records the top UI scene so the Get phase can wait for control to come back to
                // it.
                this.currentTopUISceneId = EngineSingleton<UiSceneManager>.Instance.TopSceneId;
                break;
                
            case AvatarGetState.Get:
                // Acts only once the recorded scene is on top again. It then reads the last web
                // API result: success opens the avatar info scene above that scene and clears the
                // editor's hit avatar id, while failure goes to Error and then End.
                if (EngineSingleton<UiSceneManager>.Instance.TopSceneId == this.currentTopUISceneId)
                {
                    WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
                    if (webApi != null && webApi.IsSucceeded)
                    {
                        int avatarGetInfoUISceneId = (int)UiSceneId.AvatarGetInfo;
                        UiScene.AvatarGetInfoViewModel avatarGetInfoViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.AvatarGetInfoViewModel>(avatarGetInfoUISceneId);
                        avatarGetInfoViewModel.Setup(this.TownEditor.HitAvatarId, true /* isFromHomeScene */); 
                        EngineSingleton<UiSceneManager>.Instance.CreateScene(avatarGetInfoUISceneId, this.currentTopUISceneId, false);
                        this.TownEditor.ResetHitAvatarID();
                        this.avatarGetState = AvatarGetState.End;
                    }
                    else
                    {
                        this.avatarGetState = AvatarGetState.Error;
                    }
                }
                break;
                
            case AvatarGetState.Error:
                this.avatarGetState = AvatarGetState.End;
                break;
                
            case AvatarGetState.End:
                // Returns to the state that was left before GetAvatar, as recorded by the Exit
                // methods.
                sm.ReserveState((int)this.beforeState);
                break;
        }
        
    }
    
    public void GetAvatar_Exit(StateMachine sm)
    {
        // Turns town input back on when leaving GetAvatar; this reads TownEditor without a null
        // check.
        this.TownEditor.EnableTownInput(true);
    }
    
    enum AvatarGetState
    {
        Start = 0,
        Error,
        Get,
        End,
    }
    /// <summary>
    /// Phase of the GetAvatar state; GetAvatar_Enter sets it to Start or End.
    /// </summary>
    AvatarGetState avatarGetState = AvatarGetState.Start;
    #endregion

    #region 終了(次のシーンへ遷移)
    public void End_Enter(StateMachine sm)
    {
        // Starts the wipe out, blocks buttons through the preventable background, sends any
        // pending gold quietly and fades the BGM over 1.5 s.
        Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
        Engine.TransitionManager.StartTransition();
        this.setButtonsEnable(false);

        // 残っている集金を送っておく
        this.ProcessGoldCollect(false);
        AudioManager.StopBgm(1.5f);
    }

    /// <summary>
    /// Waits for the wipe to finish, then unblocks buttons, hides the home HUD, shop, clock, chat
    /// and talk window, and loads the pending next level.
    /// </summary>
    public void End_Tick(StateMachine sm)
    {
        // トランジションが終わるまで待つ
        if (!Engine.TransitionManager.IsCompleted)
            return;

        this.setButtonsEnable(true);
        playerStatus.HideMenu();
        homeMenu.HideMenu();

        UI.ShopMenuUi shopMenuUI = EngineSingleton<UIManager>.Instance.GetShopMenuUi();
        if (shopMenuUI != null)
        {
            shopMenuUI.Hide();
        }

        // Pairs with the CreateInstance in Setup_Tick.
        EngineSingleton<OptionDataAccesser>.DestroyInstance();
        EngineSingleton<UIManager>.Instance.GetHomeMenuUi().TownClockRoot.HideMenu();
        EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChat();

        UI.TalkMessageWindowRoot talkMessageWindow = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
        if (talkMessageWindow != null)
        {
            talkMessageWindow.HideMenu();
        }

        if (EngineSingleton<UiSceneManager>.Instance.NextLevel != null)
        {
            this.LoadLevel(EngineSingleton<UiSceneManager>.Instance.NextLevel);
        }
    }

    /// <summary>
    /// Unblocks buttons and ends the announcement block if End is left for another state.
    /// </summary>
    public void End_Exit(StateMachine sm)
    {
        this.setButtonsEnable(true);
        this.ResetDisableAnnounce();
    }
    #endregion
    
    #region HomeScene側から起動するウェブAPIの実行
    private void ExecCheckHitAvatar()
    {
    }
    #endregion

    #region 表示制御系

    [NonSerialized]
    FadeParts fadeParts = null;
    
    protected override void Update()
    {
        // Base update runs first, then the button blocker, the gold timer and FadeParts.
        base.Update();

        // ボタンの有効無効切り替え

        if(this.IsAutoUpdateEnbaleButton){
            this.UpdateEnableButtons();
        }
        
        // The timer grows only while a reservation exists and restarts after each send attempt.
        // With no reservation, goldCollectSent is cleared so the next reservation can be sent.
        if (MachikoroClient.HasGoldCollectReserve())
        {
            goldCollectTimer += Engine.GameDeltaTime;
            if (goldCollectTimer >= DynamicConfig.TimeToSendGold)
            {
                goldCollectTimer = 0.0f;
                ProcessGoldCollect();
            }
        }
        else
        {
            goldCollectSent = false;
        }
        
        if(fadeParts != null){
            fadeParts.Update();
        }
    }

    /// <summary>
    /// Picks one next state in priority order: information, login bonus, ranking results, review
    /// prompt, mission list, mission clear, mission progress, helper counts, then Main. Each dialog
    /// state returns to Entry, so this runs again until nothing is left.
    /// </summary>
    private void UpdateEntry(StateMachine sm)
    {
        MachikoroViewModel vm = Machikoro.MachikoroClient.ViewModel;
        if (IsViewInfomation())
        {
            // インフォメーションがまだ表示していない時だけ
            sm.ReserveState((int)State.Info);
        }
        else if (vm.GetFirstPlayableLoginBonusId() >= 0)
        {
            // 遊べるログインボーナスがある
            sm.ReserveState((int)State.LoginBonus);
        }
        else if (vm.PlaysRankingResult())
        {
            sm.ReserveState((int)State.RankingResult);
        }
        else
        {
            // レビューを表示するかチェック
            if (GetCurrentViewReviewPoint() >= 0)
            {
                this.StartViewReviewPoint(sm);
            }
            else
            {
                // The mission list waits until missions are unlocked in the tutorial, and
                // PostMissionList is cleared so it is requested only once.
                if (this.PostMissionList && EngineSingleton<TutorialManager>.Instance.IsMissionUnlocked)
                {
                    this.PostMissionList = false;
                    sm.ReserveState((int)State.MissionList);
                }
                // クリアしたらクリア済みダイアログを表示
                else if (Machikoro.MachikoroClient.ViewModel.ClearedMissions.Count > 0 && this.PostMissionClear)
                {
                    sm.ReserveState((int)State.MissionResult);
                }
                else if ((Machikoro.MachikoroClient.ViewModel.UpdatedMissions.Count > 0 || Machikoro.MachikoroClient.ViewModel.IsMissionStatsUpdated()) && this.PostMissionProgress)
                {
                    // 更新されていたのでプログレスダイアログを表示
                    sm.ReserveState((int)State.MissionProgress);
                }
                else if (this.NeedsToShowHelperCount())
                {
                    sm.ReserveState((int)State.NumOfSelectedAsHelp);
                }
                else
                {
                    // ループしないようにチェック
                    if (sm.CurrentStateId != (int)State.Main)
                        sm.ReserveState((int)State.Main);
                }
            }
        }
    }

    // まだ見せていない最上位のレビューポイントを返す。表示するものがなければ-1
    private int GetCurrentViewReviewPoint()
    {
        // レビュー表示はランキング結果ダイアログを閉じた直後に表示されます
        if (this.beforeState != HomeScene.State.RankingResult && this.beforeState != HomeScene.State.TeamRankingResult)
            return -1;

        // The prompt is offered only when the local review model reports no review yet.
        if (!Machikoro.MachikoroClient.ViewModel.LocalReviewModel.HasNotReviewed)
            return -1;

        // リーグが一定以上ならレビュー誘導を表示する
        if ((int)Machikoro.MachikoroClient.ViewModel.PlayerInfo.Ranking.League >= (int)Machikoro.RankingLeagueType.S && !Machikoro.MachikoroClient.ViewModel.LocalReviewModel.ReviewPointDoneList[6])
        {
            // Review point 6 is offered when the league is S or above and point 6 is not yet
            // marked done in ReviewPointDoneList.
            return 6;
        }

        return -1;
    }

    // レビュー誘導を表示する
    private void StartViewReviewPoint(StateMachine sm)
    {
        // The state is reserved first. GetCurrentViewReviewPoint runs again for the scene data,
        // and since nothing has changed in between it returns the same point.
        sm.ReserveState((int)State.ViewReview);
        
        int inductionReviewSceneId = (int)UiSceneId.InductionToReview;
        UiScene.InductionToReviewViewModel inductionReviewViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.InductionToReviewViewModel>(inductionReviewSceneId);
        
        inductionReviewViewModel.Setup( new int[] { GetCurrentViewReviewPoint() } );
        EngineSingleton<UiSceneManager>.Instance.CreateScene(inductionReviewSceneId, EngineSingleton<UiSceneManager>.Instance.TopSceneId, false);
    }
    
    /// <summary>
    /// Decides each frame whether the preventable background blocks input. Nothing changes during
    /// End. Buttons are blocked before loading ends, during Entry, with no current state, or in the
    /// first 0.075 s of any state, and also while the top UI scene view is not ticking.
    /// </summary>
    private void UpdateEnableButtons()
    {
        bool enable = true;
        
        if(this.stateMachine != null)
        {
            // 終了中は何もしない
            if(this.stateMachine.CurrentStateId == (int)State.End)
            {
                return;
            }
            else
            {
                // 読み込み前
                if (this.stateMachine.CurrentStateId <= (int)State.Loading)
                {
                    enable = false;
                }
                // エントリー中
                else if (this.stateMachine.CurrentStateId == (int)State.Entry)
                {
                    enable = false;
                }
                else
                {
                    bool invalidState = (this.stateMachine.CurrentState == null);
                    if (invalidState)
                    {
                        enable = false;
                    }
                    else if (Mathf.Abs(this.stateMachine.CurrentState.StateTime) < 0.075f)
                    {
                        enable = false;
                    }
                }
            }
        }

        // チュートリアル中はボタン状態を変更しない
        if(!enable && this.stateMachine != null && this.stateMachine.CurrentStateId == (int)State.Tutorial)
        {
            return;
        }
                
        UiSceneView topView = EngineSingleton<UiSceneManager>.Instance.TopSceneView;
        if(topView != null && !topView.IsStateTick)
        {
            enable = false;
        }
        
        this.setButtonsEnable(enable);
    }
    
    /// <summary>
    /// Enabling hides the blocking background and disabling shows it; with no system UI or
    /// background, nothing happens.
    /// </summary>
    private void setButtonsEnable(bool enable)
    {
        UI.SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
        UI.PreventableButtonBGMenu preventableBg = (systemUi == null) ? null : systemUi.PreventableButtonBG;
        
        if (preventableBg != null)
        {
            if (enable)
            {
                preventableBg.HideMenu();
            }
            else
            {
                preventableBg.ShowMenu();
            }
        }
    }
    /// <summary>
    /// Shows a two-button popup for a yes/no question and a one-button popup otherwise.
    /// </summary>
    private void StartMessage(string text, bool isYesNo)
    {
        UI.PopUpInfo info;
        if (isYesNo)
        {
            info = new UI.PopUpInfo(UI.EPopUpLayout.Button2, text);
        }
        else
        {
            info = new UI.PopUpInfo(UI.EPopUpLayout.Button1, text);
        }
        EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info, true, false);
    }
    #endregion

    //ミッションリスト数更新
    public void UpdateMissionListCount()
    {
        // Needs the footer menu from SetupCoroutine; without it the badge is not updated.
        if(homeMenu == null){
            return;
        }

        MachikoroClient.ViewModel.UpdateMissions();

        int num = 0;
        List<MissionViewModel> missions = MachikoroClient.ViewModel.Missions;
        // Counts active missions that are cleared or new, each once. For example, three active
        // missions, one cleared and one both new and cleared, give 2.
        for (int i = 0; i < missions.Count; ++i)
        {
            MissionViewModel mission = missions[i];
            if (!mission.IsActive)
            {
                continue;
            }

            //こちら未読アイコン数
            if (mission.IsCleared || mission.IsNew)
            {
                num += 1;
            }
        }


        homeMenu.SetMissionCount(num);
    }
    
    private void PlayBGM()
    {	
        // Normal home BGM, also used as the default in PlayTutorialBGM.
        AudioManager.PlayBgm(13, 0f, false);
    }
    
    private void PlayTutorialBGM()
    {	
        // Picks the track by comparing tutorial progress as integers, so it depends on the
        // TutorialProgress values being in step order.
        TutorialProgress tutorialProgress = EngineSingleton<TutorialManager>.Instance.CurrentProgress;

        int bgm = 13;

        // #4846 チュートリアルの流れが変わったのでBGMも修正
        if ((int)tutorialProgress <= (int)TutorialProgress.GachaResultAndQuest1_1)
        {
            bgm = (int)BgmId.BGM_10_2;    //ポン！
        }
        else if ((int)tutorialProgress <= (int)TutorialProgress.Quest1_3)
        {
            bgm = (int)BgmId.BGM_01;        //安らかな音色
        }
        else if ((int)tutorialProgress <= (int)TutorialProgress.Quest1_3)
        {
            bgm = (int)BgmId.BGM_10_2;    //ポン！
        }
        else 
        {
            bgm = (int)BgmId.BGM_10_2;    //初期BGM
        }

        AudioManager.PlayBgm(bgm, 0f, false);
    }
}
