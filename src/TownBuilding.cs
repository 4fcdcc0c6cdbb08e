/*
 * Each instance builds one town building from card data: a model or a construction sign, its
 * Animation clips, a light colour blend and a floating coin icon. Setup must run first, because it
 * assigns the time manager, the model, the Animation component and the coin icon that every later
 * step relies on. BatchUpdateManager calls BatchUpdate every frame, and BatchUpdate runs a small
 * state machine. Showing a hidden building enters Start, which waits two frames, replays the
 * actions recorded during dim updates, and then moves to Viewing. Viewing advances hour-based
 * actions, colour, the animation sequence and the coin icon on each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;

public class TownBuilding : EngineBehaviour
{
	public enum AnimationType
	{
		OneShot,
		Loop,
	}

	GameObject building;
	Animation animationData;
	/// <summary>
	/// The loop animation to return to once any one-shot has finished.
	/// </summary>
	string currentAnimation = string.Empty;
	/// <summary>
	/// The one-shot clip that the AnimMode sequence is waiting to play or waiting to finish.
	/// </summary>
	string lastOneShotAniamtion = string.Empty;
	TownTimeManager timeManager;
	int currentTime;
	/// <summary>
	/// Actions recorded by StartReqActionToDim, replayed by StartRecAnimation, and cleared by Setup
	/// and ResetData.
	/// </summary>
	List<TownBuildingActionData> animTask = new List<TownBuildingActionData>();
	/// <summary>
	/// -1 means no hour action is pending; otherwise it holds the hour whose actions fire once
	/// actionStartMinut runs out.
	/// </summary>
	int reqActionTime = -1;
	float actionStartMinut;

	BuildingControl buildingControl;
	ConstructionSign constructionSign;
	/// <summary>
	/// Starts as the all-zero colour, so the first light mode change blends up from it.
	/// </summary>
	Color nowColor = new Color();
	Color afterColor;
	/// <summary>
	/// Remaining blend duration that ChangeColor consumes.
	/// </summary>
	float changeTime;
	AnimMode animMode;

	State currentState;
	/// <summary>
	/// Frames left to idle in State.Start before the replay.
	/// </summary>
	int startWaitFrame;

	enum State
	{
		None,
		Start,
		Viewing,
	};

	/// <summary>
	/// Runs StartOnceReset → StartOnceAnim → OnceWait → ResetAnim → StartLoop → None, one step per
	/// Viewing frame.
	/// </summary>
	enum AnimMode
	{
		None,
		StartOnceReset,
		StartOnceAnim,
		OnceWait,
		ResetAnim,
		StartLoop,
	};

	public CardViewModel CardData { get; private set; }
	public int BuildingIndex { get; private set; }
	public bool IsDecoration { get { return CardData != null ? (CardData.Type == CardType.Deco) : false; } }
	public bool IsForTeam { get; private set; }
	/// <summary>
	/// A team building at model level 0 shows the construction sign instead of its model.
	/// </summary>
	public bool IsBringBuilt { get { return (CardData == null) ? false : (IsForTeam && CardData.ModelLevel == 0); } }
	public Vector2 Size { get; private set; }
	SceneBase SceneBase { get { return Engine.SceneBase; } }
	static float GameDeltaTime { get { return Engine.GameDeltaTime; } }

	/// <summary>
	/// Returns the zero vector when no model is loaded.
	/// </summary>
	public Vector3 GetPosition()
	{
		if (building == null) {
			return new Vector3();
		}
		return building.transform.position;
	}

	public Vector3 GetLocalPosition()
	{
		if (building == null) {
			return new Vector3();
		}
		return building.transform.localPosition;
	}

	public void SetPosition(Vector3 pos)
	{
		if (building == null) {
			return;
		}
		building.transform.position = pos;

		UpdateCoinLocation();
	}

	public bool IsVisible()
	{
		if (building == null) {
			return false;
		}
		return building.activeSelf;
	}

	public void SetVisible(bool visible)
	{
		if (building == null) {
			return;
		}
		// True only when visibility actually changes; only a hidden-to-visible change restarts the
		// Start state, and hiding parks the state machine in None.
		bool beforeState = (building.activeSelf != visible);
		building.SetActive(visible);
		this.UpdateCoinLocation();
		if (visible == false) {
			this.currentState = State.None;
		} else {
			if (beforeState == true) {
				this.StartStateStart();
			}
		}
	}

	public void Getup(bool isQuick)
	{
		// The quick path skips the "appear" animation and only repositions the coin icon.
		if ( isQuick == true ) {

		} else {
			ChangeAnimation("appear", true, AnimationType.OneShot);
		}
		this.UpdateCoinLocation();
	}

	public void Down()
	{
		ChangeAnimation("avoid", true, AnimationType.OneShot);
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="data">建物データ</param>
	/// <param name="pos">位置</param>
	/// <param name="index">登録インデックス。プレイヤーIDなど</param>
	/// <param name="manager">建物を管理するタイマー。タイマーと紐づける事で、時間によるアニメーション、エフェクトを建物ごとに制御できる</param>
	/// <returns>成功したらtrueを返す</returns>
	public bool Setup(CardViewModel data, Vector3 pos, int index, TownTimeManager manager, bool forTeam)
	{
		// Rejects the card before any state is changed.
		if (data.Bid == null) {
			return false;
		}

		this.timeManager = manager;
		this.IsForTeam = forTeam;

		this.BuildingIndex = index;
		this.CardData = data;
		// Delete also destroys the coin icon, so the icon is rebuilt further down.
		if (building != null) {
			Delete();
		}

		GameObject buildingPrefab = null;
		if (IsBringBuilt == true) {
			// 建設予定用の看板
			buildingPrefab = SceneBase.GetScenePrefab("construction_sign");
		} else {
			buildingPrefab = ResourceManager.GetCardModelPrefab(data.Bid);
		}

		// Each town unit is 2.5 world units, e.g. Width 2 and Depth 3 give (5, 7.5).
		this.Size = new Vector2(2.5f * data.Town.Width, 2.5f * data.Town.Depth);

		//建物をロード
		building = new GameObject("building");
		building.transform.parent = this.transform;
		EngineBehaviour.InstantiatePrefab(buildingPrefab, building, true);
		buildingControl = building.GetComponentInChildren<BuildingControl>();
		if (buildingControl != null) {
			// 建物見た目調整
			buildingControl.SetTownSettings();
		}
		constructionSign = building.GetComponentInChildren<ConstructionSign>();
		if (constructionSign != null) {
			// アイコン更新
			constructionSign.SetCardIcon(CardData);
		}
		SetPosition(pos);
		building.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

		//魔法カードが作る建物
		if (data.IsMagicCard == true && buildingControl != null) {
			// 見た目非表示
			buildingControl.gameObject.SetActive(false);
		}

		//アニメーション初期化
		animationData = building.GetComponentInChildren<Animation>();
		animTask.Clear();

		HomeScene homeScene = this.SceneBase as HomeScene;

		// アイコン作成
		if (townCoinUI == null) {
			// The icon is only built in a HomeScene; elsewhere townCoinUI stays null and every
			// coin method returns early.
			if ( homeScene != null ) {
				GameObject tempTown = EngineSingleton<UIManager>.Instance.GetTownUICanvas();
				// UIプレハブからUIオブジェクトを作成
				GameObject progObj = EngineBehaviour.InstantiatePrefab(homeScene.GetUiPrefab("TownCoinIcon"), tempTown, true);
				TownCoin coinScript = progObj.GetComponentInChildren<TownCoin>(true);
				townCoinUI = coinScript;

				RegisterButtons(progObj);
			}
		}

		// チュートリアル用
		bool isConp = EngineSingleton<TutorialManager>.Instance.IsCompleted;
		// Coins only show once the tutorial is completed.
		SetCoinVisible(isConp);

		return true;
	}

	public void SetCoinVisible(bool set)
	{
		// The flag is stored even when there is no icon, and UpdateCoin reads it later.
		this.showTownCoin = set;
		if (townCoinUI == null) {
			return;
		}
			
		townCoinUI.SetActive(showTownCoin);

		if (showTownCoin == true) {
			//今の表示状態を再現できるように再更新
			townUpdateTimer = 0;//今すぐ更新
			UpdateCoin();
			UpdateCoinLocation();
		}
	}

	public void Delete()
	{
		if (building != null) {
			GameObject.Destroy(building);
			building = null;
		}
		if (townCoinUI != null) {
			GameObject.DestroyObject(townCoinUI.gameObject);
			townCoinUI = null;
		}
	}

	/// <summary>
	/// 建物にタッチした時の処理
	/// </summary>
	public int Touch()
	{
		// A 0.75 second cooldown, counted down only in ExecStateViewing; touches inside it return
		// 0 and play nothing.
		if ( this.lastTouchTimer > 0 ) {
			return 0;
		}
		this.ChangeAnimation("touch", true, AnimationType.OneShot);
		int gotCoin = 0;
		this.lastTouchTimer = 0.75f;

		// タウンコイン獲得成功
		if ( townCoinUI != null && townCoinUI.IsVisible() && townCoinUI.IsTouched() == false && townCoinUI.IsInMainCamera ) {
			// タウンコイン
			townUpdateTimer = 60f;
			AudioManager.PlaySystemSound(622, 1.0f);
			float goldMul = MachikoroClient.ViewModel.GetMyTownGoldMultiplier();
			// The amount is read before LocalCollectTownGold, so the icon shows the amount
			// collected.
			gotCoin = MachikoroClient.GetTownGoldOfBuilding(CardData.UniqueId, goldMul);
			townCoinUI.SetCoin(gotCoin);
			townCoinUI.Touched();

			// クライアント側のTownLastCollectedTimeを更新する
			MachikoroClient.LocalCollectTownGold(CardData.UniqueId);

			int missonChange1 = MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.TownCoinTouchCount, -1, 1);
			if ( missonChange1 > 0 ) {
				// ミッション変化
				HomeScene homeScene = this.SceneBase as HomeScene;
				if (homeScene != null ) {
					homeScene.CheckMissions = true;
				}
			}
		} else {

			// Without a coin, the building's own sound plays, except on a construction sign.
			if (this.CardData != null && IsBringBuilt == false) {
				// タウン内のタッチSE再生
				AudioManager.PlaySystemSound((int)CardData.SeId, 1.0f);
			}
		}

		// This mission counts every accepted touch, whether or not a coin was collected.
		int missonChange2 = MachikoroClient.ViewModel.UpdateMissionViewModel(MissionType.CheckTouchTownBldg, CardData.Id, 1);
		if ( missonChange2 > 0 ) {
			// ミッション変化
			HomeScene homeScene = this.SceneBase as HomeScene;
			if (homeScene != null ) {
				homeScene.CheckMissions = true;
			}
		}



		return gotCoin;
	}

	/// <summary>
	/// ライトの色を変更する
	/// </summary>
	/// <param name="lightMode">ライトのモード</param>
	public void ChangeLightMode(TownBuildingLightMode lightMode)
	{
		if (buildingControl == null) {
			return;
		}

		// Light modes map to zero-based colour indices, so mode value 1 reads index 0.
		int index = (int)lightMode - 1;
		this.afterColor = buildingControl.GetColor(index);
		// A target equal to the current colour is applied at once; otherwise ChangeColor blends
		// over the 0.5 seconds set below.
		if (this.nowColor.Equals(afterColor) == true) {
			buildingControl.SetColor(this.nowColor);
		}
		changeTime = 0.5f;
	}

	/// <summary>
	/// ライトの色を変更する
	/// </summary>
	void ChangeColor()
	{
		if (buildingControl == null) {
			return;
		}

		// The blend is finished when all four channels match.
		if (nowColor.r == afterColor.r && nowColor.g == afterColor.g && nowColor.b == afterColor.b && nowColor.a == afterColor.a) {
			changeTime = 0.0f;
			return;
		}

		// With no time left but a colour still pending, one frame's delta makes t equal
		// FastForwardRate, clamped to 1, so the colour jumps.
		if (this.nowColor.Equals(afterColor) == false && changeTime == 0.0f) {
			changeTime = GameDeltaTime;
		}
		// t is the share of the remaining gap closed this frame, e.g. changeTime 0.5, delta 0.1
		// and rate 1 give t 0.2 and leave 0.4; then 0.25, and so on until t reaches 1 on the
		// target.
		float t = timeManager.FastForwardRate * GameDeltaTime / changeTime;
		if ( t > 1 ) {
			t = 1.0f;
		}
		//色変更後の時間
		changeTime = GameDeltaTime > changeTime ? 0.0f : (changeTime - GameDeltaTime);

		nowColor.r = nowColor.r - (nowColor.r - afterColor.r) * t;
		nowColor.g = nowColor.g - (nowColor.g - afterColor.g) * t;
		nowColor.b = nowColor.b - (nowColor.b - afterColor.b) * t;
		nowColor.a = nowColor.a - (nowColor.a - afterColor.a) * t;
		buildingControl.SetColor(nowColor);
	}

	/// <summary>
	/// モデルのアニメーションを変更
	/// </summary>
	/// <param name="animationName">アニメーションの名前</param>
	/// <param name="type">アニメーションの種類(ワンショットorループ)</param>
	/// <param name="progress">アニメーションの再生位置</param>
	public void ChangeAnimation(string animationName, bool isForce, AnimationType type, float progress = 0)
	{
		// Missing components or clips are ignored silently.
		if (animationData == null) {
			return;
		}

		if (animationData.GetClip(animationName) == null) {
			return;
		}

		// A loop becomes currentAnimation behind a "default" reset and starts at StartLoop two
		// frames later. A one-shot is parked in lastOneShotAniamtion and the previous loop is
		// restored, so the sequence returns to that loop afterwards.
		var beforeAnimation = currentAnimation;
		currentAnimation = animationName;
		animMode = AnimMode.None;

		//現在のアニメーションのwrapModeを変更する
		if (type == AnimationType.OneShot) {
			animationData[animationName].wrapMode = WrapMode.Once;
		} else {
			animationData[animationName].wrapMode = WrapMode.Loop;
		}
		//アニメーションを0フレーム目まで移動する
		animationData.Rewind(animationName);

		//デフォルトアニメーションを即座に再生して0フレーム目に移動する
		string defaultAnimation = "default";
		//オブジェクトのスケールを1に戻す
		if (buildingControl != null) {
			buildingControl.ResetScale();
		}
		animationData.PlayQueued(defaultAnimation, QueueMode.PlayNow);
		animMode = AnimMode.ResetAnim;

		//ワンショットアニメーションの場合はリセットしたアニメーションの再生が終わった後に再生する
		if (type == AnimationType.OneShot) {
			lastOneShotAniamtion = currentAnimation;
			currentAnimation = beforeAnimation;
			animMode = AnimMode.StartOnceReset;
		}

		// Applies the fast-forward rate to every clip, including the one queued later.
		ChangeAnimationSpeed(timeManager.FastForwardRate);
	}

	void StartCurrentLoopAnimation()
	{
		if (animationData == null) {
			return;
		}

		if (animationData.GetClip(currentAnimation) == null) {
			return;
		}
		//オブジェクトのスケールを1に戻す
		if (buildingControl != null) {
			buildingControl.ResetScale();
		}
		//現在のアニメーションをループに設定する
		animationData[currentAnimation].wrapMode = WrapMode.Loop;
		// CompleteOthers lets the "default" reset finish before the loop starts.
		animationData.PlayQueued(currentAnimation, QueueMode.CompleteOthers);

		ChangeAnimationSpeed(timeManager.FastForwardRate);
	}

	/// <summary>
	/// モデルのアニメーションの速度変更
	/// </summary>
	/// <param name="speed">再生速度</param>
	public void ChangeAnimationSpeed(float speed)
	{
		if (animationData == null) {
			return;
		}

		foreach (AnimationState state in animationData) {
			state.speed = speed;
		}
	}

	void Awake()
	{
		// Registration is what makes BatchUpdate run each frame.
		BatchUpdateManager.Register(this);
	}

	void OnDisable()
	{
	}

	public override void BatchUpdate ()
	{
		switch (currentState) {
			case State.None:
			ExecStateNone();
			break;
			case State.Start:
			ExecStateStart();
			break;
			case State.Viewing:
			ExecStateViewing();
			break;
		}
	}

	void StartStateStart()
	{
		currentState = State.Start;
		// Two idle frames before the replay.
		startWaitFrame = 2;
	}

	void ExecStateNone()
	{
	}

	void ExecStateStart()
	{
		if (startWaitFrame > 0) {
			startWaitFrame--;
			return;
		}
		// Replays actions recorded by DimUpdate; animTask is not cleared here.
		StartRecAnimation();
		ChangeColor();

		currentState = State.Viewing;
	}

	void ExecStateViewing()
	{
		UpdateTime();
		ChangeColor();

		ExecAnimMode();
		UpdateCoin();

		// アニメ制御用
		if ( lastTouchTimer > 0 ) {
			lastTouchTimer -= GameDeltaTime;
		}

		// タウンコインチェック
		if ( townCoinUI != null && townCoinUI.IsComplete() ) {
			townCoinUI.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the first light mode and the loop name (default "loop") without playing anything;
	/// ResetAnimation plays it.
	/// </summary>
	public void ResetData()
	{
		animTask.Clear();
		TownBuildingData data = (CardData == null) ? null : CardData.Town.BuildingData;

		if (data == null) {
			return;
		}

		//ライトモードをデフォルトに戻す
		if (data.FirstLightMode != TownBuildingLightMode.None) {
			ChangeLightMode(data.FirstLightMode);
		}

		//初期アニメーションが登録されていない場合はループアニメーションを設定
		if (data.FirstAnimation == null || data.FirstAnimation == string.Empty) {
			currentAnimation = "loop";
		} else {
			currentAnimation = data.FirstAnimation;
		}
	}

	/// <summary>
	/// 外側から建物のアニメを更新したい場合はこれを呼ぶ
	/// </summary>
	public void ResetAnimation()
	{
		ChangeAnimation(currentAnimation, true, AnimationType.Loop);
	}

	/// <summary>
	/// Reacts to hour changes immediately, with no random delay, and records actions instead of
	/// playing them.
	/// </summary>
	public void DimUpdate()
	{
		UpdateTime(true);
		ChangeColor();
	}

	public void DimUpdateEnd()
	{
	}

	/// <summary>
	/// アニメーション処理の内容を実行する
	/// </summary>
	void ExecAnimMode()
	{
		if (animationData == null) {
			return;
		}

		switch (animMode) {
			case AnimMode.None:
			break;

			// This step gives the "default" reset one frame to apply before the one-shot starts.
			case AnimMode.StartOnceReset:
			//リセットアニメーションが再生完了されている事を確認
			animMode = AnimMode.StartOnceAnim;
			break;

			case AnimMode.StartOnceAnim:
			animationData.PlayQueued(lastOneShotAniamtion, QueueMode.PlayNow);
			// "touch" keeps the speeds that ChangeAnimation already set.
			if (lastOneShotAniamtion != "touch") {
				ChangeAnimationSpeed(timeManager.FastForwardRate);
			}
			animMode = AnimMode.OnceWait;
			break;

			case AnimMode.OnceWait:
			// When the one-shot ends, "default" resets the pose and ResetAnim → StartLoop returns
			// to currentAnimation.
			if (animationData.IsPlaying(lastOneShotAniamtion) == false) {
				string defaultAnimation = "default";
				if (animationData.GetClip(defaultAnimation) != null) {
					animationData.PlayQueued(defaultAnimation, QueueMode.PlayNow);
				}
				animMode = AnimMode.ResetAnim;
			}
			break;

			case AnimMode.ResetAnim:
			//Loop Animation
			animMode = AnimMode.StartLoop;
			break;

			case AnimMode.StartLoop:
			StartCurrentLoopAnimation();
			animMode = AnimMode.None;
			break;
		}
	}

	/// <summary>
	/// 時間更新
	/// </summary>
	/// <param name="dim">dim描画時はtrue各建物の変化が更新される。</param>
	void UpdateTime(bool dim = false)
	{
		if (timeManager == null) {
			return;
		}

		// Non-dim updates stop while the time manager is disabled.
		if ((dim == false) && (!timeManager.IsEnable)) {
			return;
		}

		if ( dim ) {
			if (currentTime != timeManager.CurrentHour) {
				currentTime = timeManager.CurrentHour;
				UpdateReqAction(currentTime, dim);
			}
			return;
		}

		//指定の時間になる直前、0～30秒遅らせて処理を初期化
		if (reqActionTime >= 0) {
			actionStartMinut -= timeManager.TimeIncrement;
			if (actionStartMinut <= 0) {
				currentTime = reqActionTime;
				UpdateReqAction(currentTime, dim);
				reqActionTime = -1;
			}
		} else {
			if (currentTime != timeManager.CurrentHour) {
				StartReqAction(timeManager.CurrentHour);
			}
		}
	}

	void StartReqAction(int time)
	{
		reqActionTime = time;
		actionStartMinut = UnityEngine.Random.Range(0f, 0.5f);
	}

	/// <summary>
	/// 発動条件を満たしているかを調べる
	/// </summary>
	/// <param name="time">現在の時刻</param>
	void UpdateReqAction(int time, bool dim = false)
	{
		TownBuildingActionData[] actions = (CardData == null) ? null : CardData.Town.BuildingData.ActionList;

		if (actions == null) {
			return;
		}

		int length = actions.Length;
		for (int i = 0; i < length; i++) {
			if (actions[i] == null) {
				continue;
			}
			if (actions[i].StartTime == time) {
				//発生率の確率
				int random = UnityEngine.Random.Range(0, 100);
				if (random <= actions[i].Rate * 100) {
					if (dim) {
						StartReqActionToDim(actions[i]);
					} else {
						StartReqAction(actions[i]);
					}
					break;
				}
			}
		}
	}

	void StartReqAction(TownBuildingActionData actionData)
	{
		if ((actionData == null) || (animationData == null)) {
			return;
		}
		//アニメーション再生
		if (actionData.AnimationName != null) {
			//ワンショットアニメーションが再生中ならば止めない
			bool isRewind = true;
			// isRewind is false while the last one-shot is still playing.
			if (lastOneShotAniamtion != null && animationData.GetClip(lastOneShotAniamtion) != null && animationData.IsPlaying(lastOneShotAniamtion)) {
				isRewind = false;
			}
			AnimationType animationType = (actionData.IsLoop) ? AnimationType.Loop : AnimationType.OneShot;
			ChangeAnimation(actionData.AnimationName, isRewind, animationType);
		}

		//ライトモードの変更
		if (actionData.lightMode != TownBuildingLightMode.None) {
			ChangeLightMode(actionData.lightMode);
		}
	}

	void StartReqActionToDim(TownBuildingActionData actionData)
	{
		if (actionData == null) {
			return;
		}

		// Recorded for StartRecAnimation rather than played now.
		animTask.Add(actionData);

		//ライトモードの変更
		if (actionData.lightMode != TownBuildingLightMode.None) {
			ChangeLightMode(actionData.lightMode);
		}
	}

	/// <summary>
	/// 時間進行に合わせて、アニメーションをおこなう
	/// </summary>
	void StartRecAnimation()
	{
		if (animationData == null || animTask == null) {
			return;
		}

		int startTime = timeManager.DefaultStartTime;
		int currentTimeHour = timeManager.CurrentHour;

		// Tasks replay in order, and each call restarts the sequence: a loop after a one-shot
		// cancels that one-shot, while a one-shot after a loop plays and then returns to that
		// loop.
		int lastPlayAnimation = -1;
		int length = animTask.Count;
		for (int i = 0; i < length; i++) {
			if (animTask[i] == null) {
				continue;
			}
			if (animationData.GetClip(animTask[i].AnimationName) == null) {
				continue;
			}


			if (animTask[i].IsLoop) {
				ChangeAnimation(animTask[i].AnimationName, (lastPlayAnimation < 0), AnimationType.Loop);
			} else {
				ChangeAnimation(animTask[i].AnimationName, true, AnimationType.OneShot);
				lastPlayAnimation = i;
			}
		}
	}









	//建物のタウンコイン関連
	TownCoin townCoinUI;
	/// <summary>
	/// Seconds until UpdateCoin next checks the gold.
	/// </summary>
	float townUpdateTimer;
	bool showTownCoin;
	//タウンコインタッチ用
	float lastTouchTimer;
	/// <summary>
	/// Checks the gold every 60 seconds and shows the icon at 10 or more when coins are enabled.
	/// </summary>
	void UpdateCoin()
	{
		if (townCoinUI == null) {
			return;
		}
		if (townUpdateTimer > 0) {
			townUpdateTimer -= GameDeltaTime;
			return;
		}

		if ( CardData != null ) {
			float goldMul = MachikoroClient.ViewModel.GetMyTownGoldMultiplier();
			int gotCoin = MachikoroClient.GetTownGoldOfBuilding(CardData.UniqueId, goldMul);
			// 10以上になったら表示
			if ( gotCoin >= 10 && showTownCoin == true ) {

				townCoinUI.SetActive(true);
				townCoinUI.SetCoin(gotCoin);
				UpdateCoinLocation();
			} else{
				townCoinUI.SetActive(false);
			}
		}
		// The timer is reset even when there is no card data.
		townUpdateTimer = 60f;
	}

	void UpdateCoinLocation()
	{
		if (building != null && townCoinUI != null) {
			// Keeps the icon 3 units above the model.
			const float height = 3f;
			Vector3 pos = building.transform.position + new Vector3(0f, height, 0f);
			townCoinUI.SetLocation(pos);
		}
	}

	#region 入力関係
	/// <summary>
	/// A gather-coin press collects unless InputManager reports no input for 0; other buttons go to
	/// base.ButtonClicked.
	/// </summary>
	public override bool ButtonEntered (ButtonBase buttonPressed)
	{
		if ( buttonPressed.ButtonID == EButtonID.Town_GatherCoin ){
			if (InputManager.IsInputNone(0))
			{
				//処理無し
				return false;
			}
			if ( townCoinUI != null) {
				Touch();
			}
			return true;
		}

		if (base.ButtonClicked(buttonPressed))
		{
			return true;
		}

		return false;
	}

	public override bool ButtonClicked(ButtonBase buttonPressed)
	{
		// The base class gets first chance before the gather-coin check.
		if (base.ButtonClicked(buttonPressed))
		{
			return true;
		}

		if ( buttonPressed.ButtonID == EButtonID.Town_GatherCoin ){
			if ( townCoinUI != null) {
				Touch();
			}
			return true;
		}

		return false;
	}
	#endregion
}
