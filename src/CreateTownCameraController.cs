/*
 * Drives the town-building camera by keeping a target look-at point, distance and rotation, and
 * handing them to the shared main camera in each Update through ApplyCamera. A zoom rate in [0,1]
 * sets both distance and tilt between near and far values. The edit and preview presets set these
 * limits, and a double tap switches between them. In edit camera mode, ExecEditMode reads touches
 * each frame: one finger drags the look-at point over the ground with flick inertia, and two
 * fingers pinch to zoom and, in preview, twist to yaw. UpdateTargetLookAtPos clamps the look-at
 * point so that the screen corners, projected onto the ground, stay near a tiled board.
 * Input-ignore counters and a wait flag keep a mode-switching tap from turning into a drag.
 */
using UnityEngine;

public class CreateTownCameraController : EngineBehaviour
{
	private Vector3 targetLookAt;
	private float targetDistance;
	/// <summary>
	/// Zoom maps rate 0 to targetZoomDistanceMin and rate 1 to targetZoomDistanceMax.
	/// </summary>
	private float targetZoomDistanceMin;
	private float targetZoomDistanceMax;
	/// <summary>
	/// A rate of 1 is the farthest view and 0 the nearest; it is also the weight of the far tilt in
	/// UpdateTargetRotation.
	/// </summary>
	private float targetZoomRate;

	/// <summary>
	/// Built in UpdateTargetRotation as yaw about world up times tilt about the right axis.
	/// </summary>
	private Quaternion targetRotation = Quaternion.identity;

	private Camera targetCamera;		// カメラ
	private MainCamera targetMainCamera;	// カメラ

	private bool resetsCamera;			// カメラをリセットする

	private Vector3 startHitPos;		// ドラッグ開始ヒット位置
	/// <summary>
	/// While no input is held, Update moves the look-at point by this much along targetHitVec each
	/// frame and subtracts 0.5, stopping once it is 0.1 or less.
	/// </summary>
	private float hitMovePower;			// ドラッグ慣性量
	private Vector3 targetHitVec;		// ドラッグ方向

	/// <summary>
	/// Counted in ExecEditMode calls; while above zero, ExecEditMode only tracks touch begin/end
	/// and then returns.
	/// </summary>
	private int neglectInputCount;		// 指定時間インプットを行わない時間

	/// <summary>
	/// Only when this is set does a drag give inertia; ResetInputData sets it and pinches clear it.
	/// </summary>
	private bool isStartFlick;
	private float startFlickWaitTime;

	public Vector3 EditLookAt = new Vector3( 0.0f, 0.0f, -1.0f );
	public float EditRotateDeg = 90.0f;
	public float EditDistanceFar = 60.0f;
	public float EditDistanceNear = 21.0f;

	public Vector3 PreviewLookAt = new Vector3( 0.0f, 0.0f, -1.0f );
	/// <summary>
	/// PreviewRotateDegFar and PreviewDistanceFar give the zoom-rate-1 preview view; the
	/// Near0/Near1 pairs are blended by the screen adjuster rate below.
	/// </summary>
	public float PreviewRotateDegFar = 52.0f;
	public float PreviewRotateDegNear0 = 18.0f;
	public float PreviewRotateDegNear1 = 60.0f;
	public float PreviewDistanceFar = 54.0f;
	public float PreviewDistanceNear0 = 30.0f;
	public float PreviewDistanceNear1 = 14.85f;

	public float CameraAreaTopOffset = -150.0f;
	public float CameraAreaBottomOffset = 150.0f;
	public float CameraAreaBottomOffsetOnEditMode = 360.0f;

	/// <summary>
	/// With a screen adjuster rate of 0.5 this gives (18 + 60) / 2 = 39 degrees.
	/// </summary>
	public float PreviwRotateDegNear {
		get{
			return Mathf.Lerp( PreviewRotateDegNear0, PreviewRotateDegNear1, Engine.ScreenManager.ScreenAdjusterRate  );
		}
	}
	/// <summary>
	/// With a screen adjuster rate of 0.5 this gives (30 + 14.85) / 2 = 22.425.
	/// </summary>
	public float PreviwDistanceNear{
		get{
			return Mathf.Lerp( PreviewDistanceNear0, PreviewDistanceNear1, Engine.ScreenManager.ScreenAdjusterRate  );
		}
	}
	public float ZoomRate{
		get{return targetZoomRate;}
	}
	public float TargetDistance{
		get{return targetDistance;}
	}

	/// <summary>
	/// The setup methods overwrite these from the edit or preview preset; UpdateTargetRotation and
	/// the debug reset read them.
	/// </summary>
	private Vector3 DefaultLookAt = new Vector3( 0.0f, 0.0f, 0.0f );
	private float DefaultRotateDegFar  = 90.0f;
	private float DefaultRotateDegNear = 90.0f;
	private float DefaultDistance = 48.75f;

	private float startZoomRate;
	public Vector3 TargetLookAtPos{
		get{return targetLookAt;}
	}

	// 見てるモードか作るモードか.
	public enum EViewTypw
	{
		Edit = 0,
		Preview,
	}

	private EViewTypw viewType;
	public EViewTypw ViewType{
		get{return viewType;}
	}


	//謹慎処分
	//begin→一旦Noneになる→beginの場合は、ドラッグではなくクリック
	private bool isWaitInput;


	/// <summary>
	/// Makes defaultDistance the far zoom limit as well as the current distance, so targetDistance
	/// matches zoom rate 1 until Zoom is called again. Zeroing y keeps the look-at point on the
	/// ground plane that UpdateTargetLookAtPos raycasts against.
	/// </summary>
	public void SetTargetInfo( float defaultDistance, float zoomDistance ){
		targetDistance = DefaultDistance = defaultDistance;
		targetLookAt.y = 0.0f;
		targetZoomDistanceMax = DefaultDistance;
		targetZoomDistanceMin = zoomDistance;
	}

	public void SetInterpRate( float interpRate )
	{
		if( targetMainCamera != null )
		{
			targetMainCamera.InterpRate = interpRate;
		}
	}

	/// <summary>
	/// The defaults must be set before SetTargetInfo and UpdateTargetRotation read them. The
	/// closing Zoom(ZoomRate) re-derives the distance for the current rate; for example, a rate of
	/// 0.5 gives 21 + (60 - 21) * 0.5 = 40.5.
	/// </summary>
	public void SetUpEditCameraInfo( bool isReset = false ){

		if( targetMainCamera != null )
		{
			targetMainCamera.InterpRate = 0.75f;
		}

		float defRot = EditRotateDeg;
		float defDist = EditDistanceFar;
		DefaultRotateDegFar = DefaultRotateDegNear = defRot;
		DefaultLookAt = EditLookAt;

		targetLookAt = DefaultLookAt;
		SetTargetInfo( defDist, EditDistanceNear );
		targetRotateY = 0.0f;
		UpdateTargetRotation();
		UpdateTargetLookAtPos();
		Zoom( ZoomRate );

		if( isReset ){
			Reset();
		}

		viewType = EViewTypw.Edit;

	}
		
	/// <summary>
	/// Unlike the edit setup, this does not call Zoom, so the distance stays at PreviewDistanceFar
	/// while the tilt already follows the current zoom rate. The double-tap path calls Zoom(0.35)
	/// right after it.
	/// </summary>
	public void SetUpViewCameraInfo( bool isReset = false ){

		if( targetMainCamera != null )
		{
			targetMainCamera.InterpRate = 0.35f;
		}

		isStartFlick = false;

		float defRot = PreviewRotateDegFar;
		float defDist = PreviewDistanceFar;
		DefaultRotateDegFar = PreviewRotateDegFar;
		DefaultRotateDegNear = PreviwRotateDegNear;
		DefaultLookAt = PreviewLookAt;

		targetLookAt = DefaultLookAt;
		targetDistance = DefaultDistance;
		targetRotateY = 0.0f;
		SetTargetInfo( defDist, PreviwDistanceNear );
		UpdateTargetRotation();
		UpdateTargetLookAtPos();
		if( isReset ){
			Reset();
		}

		viewType=EViewTypw.Preview;
	}

	//カメラを触っているプレイヤーID
	private int targetInputID;
	/// <summary>
	/// UpdatePinch and UpdateChangeAngle read this ID and the next one as the two pinch fingers.
	/// </summary>
	public void SetTargetInputID( int targetID)
	{
		targetInputID = targetID;
	}

	private int inputFingerCount;
	private bool isMoved;
	/// <summary>
	/// Stops inertia and makes ApplyCamera snap the main camera to the target at once, instead of
	/// interpolating.
	/// </summary>
	public void Reset(){
		hitMovePower = 0.0f;
		resetsCamera = true;
		ApplyCamera();
	}

	// Cameraの情報をMainCameraにセットする
	private void ApplyCamera(){
		if( targetMainCamera != null ){
			targetMainCamera.SetTargetCamera( targetLookAt, targetRotation, targetDistance );
			if( resetsCamera ){
				resetsCamera = false;
				targetMainCamera.Reset();
			}
		}
	}

	// カメラモード
	private enum EMode
	{
		Normal,
		Edit,
	}
	EMode cameraMode = EMode.Edit;

	public void StartNormalMode(){
		cameraMode = EMode.Normal;
	}

	/// <summary>
	/// Ignores the next 8 ExecEditMode frames. Clearing isMoved keeps IsEditMode false until a real
	/// drag.
	/// </summary>
	public void StartEditMode(){
		cameraMode = EMode.Edit;
		neglectInputCount = 8;
		isMoved = false;
	}

	/// <summary>
	/// True only after a drag has moved the look-at point while in edit camera mode.
	/// </summary>
	public bool IsEditMode(){
		return cameraMode == EMode.Edit && isMoved==true;
	}

	/// <summary>
	/// Does nothing while a longer countdown is running, so a pending countdown is never shortened
	/// to one frame.
	/// </summary>
	public void IgnoreInput(){
		// 指定時間入力を無視する.
		if( neglectInputCount > 0 ){ return; }
		neglectInputCount = 1;
	}

	public void cancelIgnoreInput()
	{
		neglectInputCount = 0;
	}

	public void WaitInput()
	{
		isWaitInput = true;
	}

	// デバッグ用
	private string[] debugButtoneList = new string[] { "CReset" };
	private bool[] isDebugInput = new bool[ (int)EDebugButton.Num ];
	private enum EDebugButton{
		Reset = 0,
		Num,
	}

	// ズーム
	public void Zoom( float zoomRate ){
		hitMovePower = 0.0f;
		targetZoomRate = zoomRate;
		float rate = (targetZoomDistanceMax-targetZoomDistanceMin)*zoomRate;
		targetDistance = targetZoomDistanceMin + rate;
		UpdateTargetRotation();
		UpdateTargetLookAtPos();
	}

	// ターゲット位置の設定
	public void SetTargetLookAt( Vector3 targetPos, bool isForce=false ){
		targetLookAt = targetPos;
		if( isForce == false ){
			UpdateTargetLookAtPos();
		}
	}

	// ターゲット位置の移動.
	public void MoveTargetLookAt( Vector3 moveVec ){
		Vector3 targetPos = targetLookAt + moveVec;
		SetTargetLookAt( targetPos );
	}

	// Rotationの更新.
	public void UpdateTargetRotation(){
		float rate = (1.0f-ZoomRate);
		float rot  = (DefaultRotateDegFar*ZoomRate)+(DefaultRotateDegNear*rate);

		Quaternion tltQw = Quaternion.AngleAxis( rot, Vector3.right );
		Quaternion tlyQt = Quaternion.AngleAxis( targetRotateY, Vector3.up );
		targetRotation = tlyQt*tltQw;
	}

	// ランドマップのサイズから、位置の調整する
	public void UpdateTargetLookAtPos(){

		bool isOld = isOldInput;

		// カメラにコレまでの情報をミラーリング
		if( targetMainCamera != null )
		{
			Vector3 pos = targetMainCamera.CurrentPosition;
			Vector3 look = targetMainCamera.CurrentLookAt;
			float dis = targetMainCamera.CurrentDistance;
			Quaternion rot = targetMainCamera.CurrentRotation;
			targetMainCamera.SetTargetCamera( targetLookAt, targetRotation, targetDistance );
			targetMainCamera.UpdateMatrix();
			targetMainCamera.CurrentDistance = dis;
			targetMainCamera.CurrentLookAt =look ;
			targetMainCamera.CurrentPosition = pos;
			targetMainCamera.CurrentRotation = rot;
		}

		// The board is 15 x 15 tiles of 2.5 units (37.5 across), or 21 x 21 (52.5) while input was
		// held on the previous frame. Releasing therefore tightens the clamp.
		float tileW= 2.5f;
		float tileH= 2.5f;
		int colNum = 15;
		int rowNum = 15;
		if( isOld ){
			colNum += 6;
			rowNum += 6;
		}
		float camAreaTop = CameraAreaTopOffset;
		float camAreaBottom = CameraAreaBottomOffset;

		float tboardWidth  = tileW*colNum;
		float tboardHeight = tileH*rowNum;
		float tboardOffH   = tileW * 0.5f;
		float tboardOffV   = tileW * 0.5f;

		// 枠の大きさ
		float tlimitW    = (tboardWidth*0.5f)+tboardOffV;
		float tlimitWMin = -tlimitW;

		float tlimitH   = (tboardHeight*0.5f)+tboardOffV;
		float tlimitHMin = -tlimitH;
		float tortateLmintH = tboardHeight*0.5f-(tileH*2.5f);

		// ウィンドウの４隅を一端世界空間へ変換
		Vector3 posLT, posRT, posLB, posRB;

		float cornerBT = camAreaTop;		// トップのオフセット.
		float cornerBB = camAreaBottom;		// ボトムのオフセット.

		// Top is moved in by CameraAreaTopOffset and bottom by CameraAreaBottomOffset. The four
		// points are the top and bottom edges at x = width and x = 0 in virtual screen units.
		float lb = Engine.ScreenManager.VirtualGameWidth;
		float rt = 0.0f;
		float tp = Engine.ScreenManager.VirtualGameHeight+cornerBT;
		float bm = cornerBB;

		float z = 1.0f;

		Vector2 lt = new Vector2( lb,tp );
		Vector2 rb = new Vector2( lb,bm );
		Vector2 lb2= new Vector2( rt,tp );
		Vector2 rb2= new Vector2( rt,bm );

		posLT = Engine.ScreenManager.VirtualGamePosToScreenPos( lt );
		posRT = Engine.ScreenManager.VirtualGamePosToScreenPos( rb );
		posLB = Engine.ScreenManager.VirtualGamePosToScreenPos( lb2 );
		posRB = Engine.ScreenManager.VirtualGamePosToScreenPos( rb2 );

		posLT.z = posRT.z = posLB.z = posRB.z = z;
		Ray rayLT, rayRT, rayLB, rayRB;
		Camera cam = Engine.MainCamera.Camera;
		rayLT = cam.ScreenPointToRay( posLT );
		rayRT = cam.ScreenPointToRay( posRT );
		rayLB = cam.ScreenPointToRay( posLB );
		rayRB = cam.ScreenPointToRay( posRB );

		Vector3 posHLT = Vector3.zero;
		Vector3 posHRT = Vector3.zero;
		Vector3 posHLB = Vector3.zero;
		Vector3 posHRB = Vector3.zero;
		bool isHitLT = false;
		bool isHitRT = false;
		bool isHitLB = false;
		bool isHitRB = false;
		// A ray that does not reach the y = 0 plane leaves its hit point at zero and its flag
		// false.
		Plane ground = new Plane( new Vector3(0,1,0), 0.0f );
		float distance;

		isHitLT = ground.Raycast( rayLT, out distance );
		if( isHitLT ){
			posHLT = rayLT.GetPoint( distance );
		}
		isHitRT = ground.Raycast( rayRT, out distance );
		if( isHitRT ){
			posHRT = rayRT.GetPoint( distance );
		}
		isHitLB = ground.Raycast( rayLB, out distance );
		if( isHitLB ){
			posHLB = rayLB.GetPoint( distance );
		}
		isHitRB = ground.Raycast( rayRB, out distance );
		if( isHitRB ){
			posHRB = rayRB.GetPoint( distance );
		}

		float limitMinW = 0.0f;
		float limitMinH = 0.0f;
		if( isHitLT && isHitLB ){
			limitMinW = (posHLT-posHLB).magnitude;
		}
		// limitMinH is how wide the bottom screen edge is on the ground. Half of it is taken off
		// each side, so the bottom edge stays within the board. For example, a width of 16 gives a
		// range of [-12, 12]. A span of 40 or more leaves no range, so x is centred at 0.
		if( isHitRT && isHitRB ){
			limitMinH = (posHRT-posHRB).magnitude;
		}
		float limitW = tlimitW - (limitMinH*0.5f);
		float limitWMin = tlimitWMin + (limitMinH*0.5f);

		if( limitWMin < limitW ){
			targetLookAt.x = Mathf.Clamp( targetLookAt.x, limitWMin, limitW );
		} else {
			targetLookAt.x = 0.0f;
		}
		// Each tdiff is the offset from the current look-at to the midpoint of a screen edge on
		// the ground: the bottom edge for Z1 and the top edge for Z2. The lower limit keeps the
		// bottom edge inside the board. The upper limit blends from the top-edge limit when zoomed
		// out to a 12.5-unit limit on the bottom edge when zoomed in. An empty range falls back to
		// ±6.25.
		if( targetMainCamera ){
			float instanceZ1 = ((posHRT+posHRB)*0.5f).z;
			float tdiffZ1 = targetMainCamera.CurrentLookAt.z - instanceZ1;
			float instanceZ2 = ((posHLT+posHLB)*0.5f).z;
			float tdiffZ2 = targetMainCamera.CurrentLookAt.z - instanceZ2;

			float min = tlimitHMin + tdiffZ1;
			float rate = 1.0f - ZoomRate;
			float maxFar = tlimitH + tdiffZ2;
			float maxNear = tortateLmintH + tdiffZ1;
			float max = Mathf.Lerp( maxFar, maxNear, rate );

			if( min < max ){
				targetLookAt.z = Mathf.Clamp( targetLookAt.z, min, max );
			} else {
				float tlimitTop = tileH*2.5f;
				targetLookAt.z = Mathf.Clamp( targetLookAt.z, -tlimitTop, tlimitTop );
			}
		}
	}

	/// <summary>
	/// The presets run while targetMainCamera is still null, so they skip the main-camera steps.
	/// The camera is bound and snapped afterwards, and the default edit camera mode then starts the
	/// 8-frame input ignore.
	/// </summary>
	void Awake(){
		targetLookAt = DefaultLookAt;
		targetDistance = DefaultDistance;
		targetZoomDistanceMin = 15.0f;
		targetZoomDistanceMax = DefaultDistance;
		targetZoomRate = 1.0f;

		targetInputID = 0;
		inputFingerCount = 0;

		if( viewType == EViewTypw.Preview ){
			SetUpViewCameraInfo(false);
		} else {
			SetUpEditCameraInfo(false);
		}

		// カメラ
		targetCamera = Engine.MainCamera.Camera;
		targetMainCamera = Engine.MainCamera;
		targetMainCamera.SetToDefault();
		targetMainCamera.InterpRate = 0.75f;
		targetMainCamera.SetTargetCamera( targetLookAt, targetRotation, targetDistance );
		targetMainCamera.Reset();
		if( cameraMode == EMode.Edit ){
			StartEditMode();
		}
	}

	/// <summary>
	/// Edit input is skipped while the tutorial manager reports it is playing. Inertia starting at
	/// 3 moves 3, 2.5, 2, 1.5, 1 and 0.5 units, 10.5 in all, then stops.
	/// </summary>
	void Update(){
		if( cameraMode == EMode.Edit && EngineSingleton<Machikoro.TutorialManager>.Instance.IsPlaying == false )
		{
			ExecEditMode();
			ExecEditModeDebugInput();
		}

		bool isInput = !InputManager.IsInputNone( targetInputID, isFirstTouch );
		if( !isInput ){

			// 慣性
			if( hitMovePower > 0.1f ){
				Vector3 vec = (targetHitVec * hitMovePower);
				vec.y = 0.0f;
				MoveTargetLookAt( vec );
				hitMovePower -= 0.5f;
			} else if( isOldInput ){
				// Cleared before reclamping, so UpdateTargetLookAtPos uses the smaller released
				// board and pulls the view back inside it.
				isOldInput = isInput;
				UpdateTargetLookAtPos();
			}
		}

		// カメラ情報反映
		ApplyCamera();

		//謹慎終了
		isWaitInput = false;
		// Read next frame by UpdateTargetLookAtPos to choose the board size.
		isOldInput = isInput;

	}

	/// <summary>
	/// Re-anchors the drag to the world point under the finger, so a change of finger count does
	/// not make the view jump. When the flick timer is not running, it arms flick and starts a
	/// 0.65-second window; while the timer runs, each call only counts it down.
	/// </summary>
	private void ResetInputData()
	{
		Vector3 pos;
		pos = InputManager.GetPosition( targetInputID );
		pos.z = DefaultDistance;
		startHitPos = targetCamera.ScreenToWorldPoint( pos );
		inputFingerCount = InputManager.InputCount;

		if( startFlickWaitTime > 0.0f ){
			startFlickWaitTime -= Engine.GameDeltaTime;
		} else {
			isStartFlick = true;
			startFlickWaitTime = 0.65f;
		}
	}


	enum EPinch
	{
		None,
		Start,
		Pincing,
		End,
	}
	private EPinch pinchMode;
	private Vector3 pinchTouch1;
	private Vector3 pinchTouch2;

	private Vector3 oldInputPos1;
	private Vector3 oldInputPos2;
	private float targetRotateY;
	private float startTargetRotateY;
	private bool isStartRotate;
	private void ExecEditMode(){
		
		// The tap count resets once 0.25 seconds pass without a second tap.
		if( doubleTouchWaitTime > 0.0f ){
			doubleTouchWaitTime -= Engine.GameDeltaTime;
			if( doubleTouchWaitTime <= 0.0f ){
				// タッチ判定リセット.
				doubleTouchCount = 0;
			}
		}

		// Begin and end are still tracked while ignoring, so isFirstTouch is correct when dragging
		// resumes.
		if( neglectInputCount > 0 ){
			neglectInputCount--;
			if( InputManager.IsInputBegan( targetInputID ) == true ){
				isFirstTouch = true;
			} else if( InputManager.IsInputNone( targetInputID ) == true ){
				isFirstTouch = false;
			}
			return;
		}

		// タッチの数が変わった場合は、初期化しなきゃいけない
		if( inputFingerCount != InputManager.InputCount ){
			ResetInputData();
		}


		//ピンチ処理
		bool isPinch = false;
		// In preview, an active pinch uses up the frame. In edit, the drag is re-anchored after it
		// so the finger does not jump on release.
		if( UpdatePinch() )
		{
			isPinch = true;

			//見てるモードの場合
			if( viewType== EViewTypw.Preview)
			{
				return;
			}
		}

		Vector3 pos;
		Vector3 vec, targetPos, hitPos;
		pos = InputManager.GetPosition( targetInputID );
		if( isPinch )
		{
			ResetInputData();
		}

		//押しているか
		bool isInput = !InputManager.IsInputNone( targetInputID, isFirstTouch );

		// Releasing clears the drag, flick timer and rotation-start state.
		if( isInput == false ){
			inputFingerCount = 0;
			startFlickWaitTime = 0;
			isStartRotate = false;
			isFirstTouch = false;
			isMoved = false;
		} else if( InputManager.IsInputBegan(targetInputID) == true ){
			//最初のタッチ
			isFirstTouch = true;

			if( UpdateDoubleClick() ){
				return;
			}
		} else if( isFirstTouch == true && isInput==true )
		{
			if( isWaitInput )
			{
				//謹慎処分の状態はただ押したのではなくクリックや見てるモードへの切り替えボタン入力を待つ.
				//その為、ここで処理をしない(きっとドラッグないでおしっぱでクリックなしで終わるからきっと大丈夫)
				return;
			}

			// vec is start minus current, so the look-at point moves against the finger and the
			// ground follows the drag. Moves of 0.1 units or less are ignored.
			pos.z = DefaultDistance;
			hitPos = targetCamera.ScreenToWorldPoint( pos );
			vec = startHitPos - hitPos;
			vec.y = 0.0f;
			targetPos = targetLookAt + vec;
			if( (targetPos-targetLookAt).sqrMagnitude <= 0.010f ){
				// 移動もしくはピンチ開始直後
				return;
			}
			SetTargetLookAt( targetPos );
			isMoved = true;
			hitMovePower = 0.0f;

			// The last frame's displacement becomes the inertia, kept within 0.85 to 3.
			if( isStartFlick ){
				targetHitVec = vec;
				targetHitVec.Normalize();
				hitMovePower = vec.magnitude;
				if( hitMovePower < 0.85f ){
					hitMovePower = 0.0f;		// スピード足りない
				} else if( hitMovePower > 3.0f ){
					hitMovePower = 3.0f;		// 速すぎ..
				}
			}
		}

	}

	private bool isDebugStartRotate;
	/// <summary>
	/// Scrolling up lowers the rate, bringing the view closer. For example, an axis value of 0.1 at
	/// rate 1 gives 0.9, and results are kept within [0, 1].
	/// </summary>
	private bool UpdateDebagZoom(){
		float ax = Input.GetAxis( "Mouse ScrollWheel" );

		float value = this.ZoomRate;
		bool isZoom = false;
		if( ax > 0.0f ){
			isZoom = true;
			value = ZoomRate - ax;
		} else if( ax < 0.0f ){
			isZoom = true;
			value = ZoomRate + Mathf.Abs(ax);
		}

		if( isZoom == true ){
			if( value >= 1.0f ){
				value = 1.0f;
			} else if( value <= 0.0f ){
				value = 0.0f;
			}
			Zoom( value );
		}

		return isZoom;
	}

	// ドラッグ＆スライド角度変更
	private bool UpdateDebugChangeAngle(){
		if( !Input.GetKey( KeyCode.LeftAlt )
			&& !Input.GetKey( KeyCode.RightAlt ) ){
			isDebugStartRotate = false;
			return false;
		}
		if( InputManager.IsInputNone( targetInputID ) == true ){
			isDebugStartRotate = false;
			return true;
		}

		Vector3 pos1 = InputManager.GetPosition( targetInputID );
		if( !isDebugStartRotate ){
			isDebugStartRotate = true;
			oldInputPos1 = pos1;
			startTargetRotateY = targetRotateY;
			return true;
		}
		Vector3 vec = pos1 - oldInputPos1;
		float speed = 0.5f;
		float rot = vec.x * speed;
		targetRotateY = startTargetRotateY+rot;
		if( targetRotateY >= 37.5f ){
			targetRotateY = 37.5f;
		} else if( targetRotateY <= -37.5f ){
			targetRotateY = -37.5f;
		}
		UpdateTargetRotation();
		UpdateTargetLookAtPos();
		return true;
	}

	private bool isOldInput;
	
	//ピンチ
	private bool UpdatePinch()
	{
		int i1 = targetInputID;
		int i2 = targetInputID+1;
		if( !InputManager.IsInputNone( i1 )
			&& !InputManager.IsInputNone( i2 )
			)
		{
			isStartFlick = false;
			if( pinchMode == EPinch.None ){
				pinchTouch1 = InputManager.GetPosition( i1 );
				pinchTouch2 = InputManager.GetPosition( i2 );
				pinchMode = EPinch.Pincing;
				oldInputPos1 = pinchTouch1;
				oldInputPos2 = pinchTouch2;
				startTargetRotateY = targetRotateY;
				startZoomRate = ZoomRate;
			} 

			//閲覧モードの場合はズーム単独の場合もあるので、ドリフトさせる。
			if( viewType == EViewTypw.Preview )
			{
				UpdateChangeAngle();
			}

			float rate = 1.0f;
			float prevSqrDist = Vector2.Distance( (Vector2)pinchTouch1, (Vector2)pinchTouch2 );
			float sqrDist = Vector2.Distance( InputManager.GetPosition( i1 ), InputManager.GetPosition( i2 ) );
			float shortestSize = 2.0f;	//最初のタッチからの誤差の許容範囲
			if( prevSqrDist >= shortestSize ){
				rate = sqrDist / prevSqrDist;
				rate = Mathf.Lerp( rate, 1.0f, 0.1f );
			}

			float targetZR = ZoomRate;
			if( rate >= 1.0f ){
				targetZR = startZoomRate - (rate-1.0f);
			} else {
				targetZR = startZoomRate + (1.0f-rate);
			}

			if( targetZR <= 0.0f ){
				targetZR = 0.0f;
			}
			if( targetZR > 1.0f ){
				targetZR = 1.0f;
			}
			if( System.Math.Abs( targetZR-ZoomRate ) <= 0.015f ){
				if (viewType == EViewTypw.Edit)
				{
					return false;
				}
			} else {
				Zoom( targetZR );
			}
			return true;
		} else if( pinchMode != EPinch.None ){
			if( pinchMode == EPinch.End ){
				pinchMode = EPinch.None;
			} else {
				//終了処理 次フレーム終了 指を少し離すとピンチが終わってしまうので...
				pinchMode = EPinch.End;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each finger's angle is swept around the other finger's start position, and the two are
	/// summed onto the start yaw. Until the rotation starts, steps of 6.5 degrees or less are
	/// discarded as a dead zone.
	/// </summary>
	private void UpdateChangeAngle(){
		int i1 = targetInputID;
		int i2 = targetInputID+1;
		Vector3 pos1 = InputManager.GetPosition( i1 );
		Vector3 pos2 = InputManager.GetPosition( i2 );
		float rot1 = GetMoveAngle( oldInputPos2, oldInputPos1, pos1 );
		float rot2 = GetMoveAngle( oldInputPos1, oldInputPos2, pos2 );

		float prevTarget = targetRotateY;

		float speed = 1.0f;
		float rot = (rot1*speed) + (rot2*speed);
		targetRotateY = startTargetRotateY+rot;
		if( targetRotateY >= 37.5f ){
			targetRotateY = 37.5f;
		} else if( targetRotateY <= -37.5f ){
			targetRotateY = -37.5f;
		}

		if( isStartRotate == false ){
			if( Mathf.Abs( targetRotateY - prevTarget ) <= 6.5f ){
				targetRotateY = prevTarget;
				return ;
			} else {
				isStartRotate = true;
			}
		}

		UpdateTargetRotation();
		UpdateTargetLookAtPos();
	}

	// 角度を取得する
	private float GetMoveAngle( Vector3 pivotPoint, Vector3 startPos, Vector3 targetPos ){
		float vx = pivotPoint.x - startPos.x;
		float vy = pivotPoint.y - startPos.y;
		float vr1 = Mathf.Atan2( vy, vx ) * Mathf.Rad2Deg;
		
		vx = pivotPoint.x - targetPos.x;
		vy = pivotPoint.y - targetPos.y;
		float vr2 = Mathf.Atan2( vy, vx ) * Mathf.Rad2Deg;
		
		float vr = vr2 - vr1;
		while( vr > 180.0f ){ vr -= 360.0f; }
		while( vr < -180.0f ){ vr += 360.0f; }
		return vr;
	}

	// カメラリセット
	private void ExecEditModeDebugInput(){
		// Restores the preset look-at, far distance and zoom rate 1, then snaps the camera.
		if( isDebugInput[ (int)EDebugButton.Reset ] == true ){
			targetLookAt = DefaultLookAt;
			targetDistance = DefaultDistance;
			hitMovePower = 0.0f;
			targetZoomRate = 1.0f;
			UpdateTargetRotation();
			Reset();
			isDebugInput[ (int)EDebugButton.Reset ] = false;
		}
	}


	//タッチ誤判定修正の為、ダブルクリックを検出する.
	//クリックをしても入力のないフレームが存在し、それがタッチがないと判定されるため、数フレーム保持する.
	private float doubleTouchWaitTime;
	private int doubleTouchCount;
	private bool isFirstTouch;

	//ダブルクリックで切り替え
	private bool UpdateDoubleClick()
	{
		if( InputManager.IsInputBegan( targetInputID ) == true ){
			doubleTouchCount++;
			doubleTouchWaitTime = 0.25f;
			if( doubleTouchCount >= 2 )
			{

				//見てるモードと作るモードの切り替え
				if( viewType == EViewTypw.Preview )
				{
					SetUpEditCameraInfo();
					targetLookAt = PreviewLookAt;
					Zoom(1.0f);
				}
				else
				{
					SetUpViewCameraInfo();
					Zoom(0.35f);

				}
				doubleTouchCount =0;
				doubleTouchWaitTime = 0.0f;

				isWaitInput = true;
				hitMovePower = 0.0f;
				inputFingerCount = 0;
				startFlickWaitTime = 0;
				isStartRotate = false;
				neglectInputCount = 10;		// ドラッグと行わない時間

				return true;
			}
		}

		return false;
	}


	private const float kBaseDistance = 48.75f;

}
