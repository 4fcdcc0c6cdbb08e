/*
 * Holds the battle camera's target settings and aims the camera at the board, a dice column, newly
 * placed cards or card effects. Inspector presets (CameraParams) are turned into CameraSettings,
 * and every setter writes into the selected settings object. Update copies those values to the
 * main camera each frame unless an animation holds it. A two-slot stack lets a temporary view be
 * pushed from the base slot and popped back without losing the base values. Start builds the
 * stack, so calls that use CurrentCamera need Start to have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Battle;

public class BattleCameraController : EngineBehaviour
{
	#region internal

	// ========================================================================

	/// <summary>
	/// カメラのモード。
	/// </summary>
	public enum CameraMode
	{
		RotationCamera,
		LookAtCamera,
		OffsetCameara,
		AnimCamera,
	}

	/// <summary>
	/// カメラパラメータ。
	/// </summary>
	[Serializable]
	public class CameraParams
	{
		public CameraMode	Mode;			/// カメラのモード
		public Vector3		Pos;			/// 位置
		public Vector3		EulerRotation;	/// オイラー（Pos値が原点でのみ有効）
		public Vector3		LookAt;			/// 注視点（Pos != 原点の時に注視点を指定する）
		public float		Distance;		/// 注視点から離す距離（オフセット適用の場合）
		public float		FieldOfView;	/// 視野（ズーム具合）
		public float		InterpRate;		/// 補間率

		public	bool		IsAnimCamera { get { return Mode == CameraMode.AnimCamera; } }
		// 参照用プロパティ
		public Quaternion	Rotation	{ get; set; }
		public float		FarClip		{ get; set; }
	}

	/// <summary>
	/// カメラ設定。
	/// </summary>
	public class CameraSettings
	{
		public bool			IsAnimCamera;	/// アニメーションによる制御なので、インパクトしない
		public Vector3		Pos;			/// 位置
		public Quaternion	Rotation;		/// 回転
		public float 		FieldOfView;	/// 視野（ズーム具合）
		public float 		FarClip;		/// クリップ値（負荷軽減のためのパラメータ、破綻させない）
		public float		InterpRate;		/// 補間率

		/// <summary>
		/// Clears IsAnimCamera, so applying any new camera ends the hold set by SetAnimCamera.
		/// </summary>
		public void Set( Vector3 pos, Quaternion rot, float fov, float farClip, float interpRate )
		{
			IsAnimCamera	= false;
			Pos 			= pos;
			Rotation 		= rot;
			FieldOfView		= fov;
			FarClip			= farClip;
			InterpRate		= interpRate;
		}

		/// <summary>
		/// PushCamera uses this to start the pushed slot from the previous view.
		/// </summary>
		public void Set( CameraSettings src )
		{
			IsAnimCamera	= src.IsAnimCamera;
			Pos 			= src.Pos;
			Rotation 		= src.Rotation;
			FieldOfView 	= src.FieldOfView;
			FarClip			= src.FarClip;
			InterpRate		= src.InterpRate;
		}
	}

	// ========================================================================

	#endregion

	#region public
	public			CameraParams	DefaultCamera;			/// 初期カメラ

	public			CameraParams	InitialLandmarkCamera;	/// ゲーム開始時ランドマーク設置時のカメラ位置

	public			CameraParams	BuildCamera;			/// 建築時のカメラ位置
	
	/// <summary>
	/// Indexed by dice value index, after the battle context has checked it.
	/// </summary>
	public			CameraParams[]	DiceAreaCamera			= new CameraParams[ 12 ];	/// ダイス目位置からのカメラ位置

	public			float			ZoomFov					= 6.0f;						/// ズーム具合
	public			bool			RealTimeUpdate			= false;

	public			float			ZoomInterpRate			= 0.09f;					/// ズーム補間係数
	/// <summary>
	/// Zoom factors for card-effect spans of 1 to 5 rows, indexed by row count minus one.
	/// </summary>
	float[]							ZoomRateList			= new float[]{ 1.2f, 1.25f, 1.5f, 2.0f, 2.7f };  /// ズーム長さ

	#endregion

	#region private

	[SerializeField]
	private			int				currentDiceArea			= -1;						/// スクリーン上から得たダイス目位置

	// 定数
	float							DefaultFov				= 30.0f;		// デフォルトの視野
	float							DefaultFarClip			= 1000.0f;		// デフォルトのクリップ値
	float							StartAnimFarClip		= 2000.0f;		// スタート時クリップ値（可能なら効果的に使用、常に有効ではない）
	float							BlockWidth				= 6.4f;			// カードの幅（Cubeのサイズより。もしあるなら参照するようにする）

	#endregion

	#region プロパティ
	/// <summary>
	/// Set by Reset and cleared by Update after it resets the main camera once.
	/// </summary>
	bool	ResetsCamera				{ get; set; }	// カメラリセットを支持する
	bool	isAnimCamera				{ get; set; }
	public int  CurrentDiceArea {
		get { return currentDiceArea; }
	}
    // 今使用しているカメラ
	CameraSettings	CurrentCamera { get; set; }
	// 土台となるカメラ
	CameraSettings	BaseCamera{ get { return CameraStack[ 0 ]; } }
	/// <summary>
	/// 0 while the base slot is active and 1 after PushCamera. It never exceeds 1, which matches
	/// the two slots made in Start.
	/// </summary>
	public	int StackedCameraCount				{ get; private set; }	// 重複して呼ばれた時に無視するように
	List< CameraSettings >	CameraStack			{ get; set; }		// 一時的使用用カメラスタック

	MainCamera		TargetMainCamera			{ get; set; }
	BattleScene		BattleScene	{ get; set; }
    BattleContext   BattleContext { get { return BattleScene.Battle; } }
    #endregion

    #region パブリックメソッド
    // カメラリセット
    public void   Reset()
	{
		ResetsCamera	= true;
	}

    // 基本カメラを選択する
	public void SelectBaseCamera()
	{
		CurrentCamera	= BaseCamera;
	}

    // 現在の使用可能最大数のカメラを選択する
	public void	SelectTopCamera()
	{
		CurrentCamera	= CameraStack[ StackedCameraCount ];
	}

    // スタックしているカメラ数を増やす
	public void	PushCamera()
	{
		// ベースカメラの時だけ
		if ( StackedCameraCount == 0 )
		{
            // スタック数を増やす前に保持
            var prevCamera = CurrentCamera;

            // スタックを増やし、新しいカメラスタックを選択
            StackedCameraCount++;
			// Only a push from the base slot does anything, so one PopCamera always returns to the
			// base. Copying the previous settings into slot 1 avoids a jump, and later setters
			// change only slot 1.
			SelectTopCamera();

            // 前の値を使用するように
            CurrentCamera.Set( prevCamera );
		}
	}

    // スタックしているカメラを減らす
	public void	PopCamera()
	{
		if ( StackedCameraCount > 0)
		{
			StackedCameraCount--;

			// Reselects slot 0, whose values were left untouched while slot 1 was active.
			SelectTopCamera();
		}
	}

    // 初期カメラ位置へ移動
    public void SetDefaultCamera( float interpRate = 1.0f )
	{
		// interpRate scales the preset's rate only in RotationCamera mode; look-at presets keep
		// their own rate.
		SetCameraParam( CurrentCamera, DefaultCamera, interpRate );
	}

    // ダイス目エリアのカメラ位置へ移動
    public void	SetDiceAreaCamera( int diceValueIndex )
	{
    	if ( BattleContext.IsValidDiceValueIndex( diceValueIndex ) == false )
			return;

		var camera = DiceAreaCamera[ diceValueIndex ];
        // This writes into the shared preset, so this dice camera keeps a field of view of 13 from
        // now on.
        camera.FieldOfView = 13; // 13-22

		// カメラ変更
		SetCameraParam( CurrentCamera, camera );
	}

    // 建築エリアのカメラ位置へ移動
    public void	SetBuildCamera()
	{
		// カメラ変更
		SetCameraParam( CurrentCamera, BuildCamera );
	}

    /// <summary>
    /// Frames a span of rows: max row minus min row plus one, or 1 without a valid max, and the
    /// span must be 1 to 5. Example: 3 rows give 0.75 × 1.5 = 1.125, placing the camera (0, 67.5,
    /// -191.25) from a point 4 above the midpoint.
    /// </summary>
    public void SetCardEffectCamera(Location min, Location max) {
        var stage = this.BattleScene.battleStage;
        var worldLengthMin = stage.GetLocPosition(min);
        var worldLengthMax = worldLengthMin;
        var length = 1;
        if (max.IsValid) {
            worldLengthMax = stage.GetLocPosition(max);
            length = max.RowIndex - min.RowIndex + 1;
        }
        var zoomScale = 0.75f * ZoomRateList[length - 1];
        var lookAt = new Vector3(0, 4f, 0);
        var cameraOffset = new Vector3(0, 60, -170.0f) * zoomScale;
        var minmax = (worldLengthMin + worldLengthMax)*0.5f;
        var worldLookAt = minmax + lookAt;
        var worldCameraPos = worldLookAt + cameraOffset ;
        // Only the camera's world x is quartered, pulling it toward x = 0 while the look-at point
        // stays on the cards.
        worldCameraPos.x *= 0.25f;
        var interpRate = 0.15f;
        SetLookAtCameraParam(CurrentCamera, worldCameraPos, worldLookAt, ZoomFov, interpRate);        
    }

    public void SetInitialLandmarkSpawnCamera(UInt64 landmarkCardId) {
        var battleContext = this.BattleScene.Battle;
        var locationJumpedFrom = battleContext.Stage.GetLocation(landmarkCardId);
        SetInitialCardSpawnCamera(locationJumpedFrom, landmarkCardId);
    }

    public void SetTurnLandmarkConfirmCamera(UInt64 landmarkCardId) {
        SetInitialLandmarkSpawnCamera(landmarkCardId);
    }

    public void SetTurnLandmarkSpawnCamera(UInt64 landmarkCardId) {
        var battleContext = this.BattleScene.Battle;
        var locationJumpedFrom = battleContext.Stage.GetLocation(landmarkCardId);

        // The preset's LookAt and Pos are used as offsets from the card rather than as world
        // positions, with a field of view of 4.
        var param = InitialLandmarkCamera;
        var lookAt = param.LookAt;
        var cameraPos = param.Pos;
        var fov = 4f;
        var zoomInterpRate = param.InterpRate;

        SetSpawnCamera(locationJumpedFrom, landmarkCardId, lookAt, cameraPos, fov, zoomInterpRate);
    }

    public void SetInitialCardSpawnCamera(Location loc, UInt64 battleCardId) {
        var param = InitialLandmarkCamera;
        var lookAt = param.LookAt;
        var cameraPos = param.Pos;
        var fov = param.FieldOfView;
        var zoomInterpRate = param.InterpRate;
        SetSpawnCamera(loc, battleCardId, lookAt, cameraPos, fov, zoomInterpRate);
    }

	public void SetTurnCardSpawnCamera(Location loc, ulong battleCardId) {
        var lookAt = new Vector3(0, 2f, 0);
        var cameraPos = new Vector3(0, 60, -160.0f);
        var fov = 4f;
        SetSpawnCamera(loc, battleCardId, lookAt, cameraPos, fov, ZoomInterpRate);
    }

    public void SetTurnCardComboCamera(Location loc, UInt64 battleCardId) {
        var lookAt = new Vector3(0, -2, 0);
        var cameraPos =new Vector3(0, 60, -160.0f);
        var fov = 7f;
        SetSpawnCamera(loc, battleCardId, lookAt, cameraPos, fov, ZoomInterpRate);
    }

    /// <summary>
    /// An invalid location leaves the camera unchanged.
    /// </summary>
    public void SetSpawnCamera(Location loc, UInt64 battleCardId, Vector3 lookAtOffset, Vector3 cameraOffset, float fov, float interpRate) {
        var battleContext   = this.BattleScene.Battle;
        var battleStage     = this.BattleScene.battleStage;
        var battleCardModel = battleContext.GetBattleCard(battleCardId);

        if (loc.IsValid) {
            var worldLength = battleStage.GetLocPosition(loc);
            // Wide cards are centred by averaging the first and last column positions. Example:
            // width 3 averages loc and loc shifted by (2, 0).
            if (battleCardModel.Battle.Width >= 2) {
                var max = new Location(battleCardModel.Battle.Width - 1, 0);
                worldLength += battleStage.GetLocPosition(loc + max);
                worldLength *= 0.5f;
            }

			var worldLookAt = worldLength + lookAtOffset;
			var worldCameraPos = worldLookAt + cameraOffset ;
			SetLookAtCameraParam(CurrentCamera, worldCameraPos, worldLookAt, fov, interpRate);        
        }
    }

    // カメラアニメーション再生
    public void	SetAnimCamera( string animName )
	{
		// 再生前の準備
		SetCameraParam( CurrentCamera, DefaultCamera );
		// Applying the default preset first leaves its values in place for when the hold ends. The
		// flag then stops Update from writing, and the far clip widens to StartAnimFarClip.
		CurrentCamera.IsAnimCamera	= true;
		CurrentCamera.FarClip		= StartAnimFarClip;

		// カメラアニメーション取得
		AnimationClip	animClip = ResourceManager.GetAnimationClip( animName );

		if ( TargetMainCamera != null )
		{
			// アニメーション情報入力
			TargetMainCamera.SetCameraAnimation( animClip, animName );
			TargetMainCamera.FarClipPlane = CurrentCamera.FarClip;
		}
	}

	public void SetLookAtCamera(Vector3 pos, Vector3 lookAt, float fov) {
		SetLookAtCameraParam(CurrentCamera, pos, lookAt, fov, ZoomInterpRate);
	}

    #endregion

    #region 継承メソッド

    private void Start()
	{
		StackedCameraCount		= 0;
		CameraStack				= new List< CameraSettings >();
		CameraStack.Add( new CameraSettings() );
		CameraStack.Add( new CameraSettings() );

		this.BattleScene = Engine.SceneBase as BattleScene;
		SelectBaseCamera();
		SetDefaultCamera( 1.0f );
	}

    private void Update()
	{
		// まだ入っていなかった場合は入力を行う
		if ( TargetMainCamera == null )
			TargetMainCamera	= Engine.MainCamera;

		if ( TargetMainCamera != null && CurrentCamera != null )
		{
			// アニメーション再生中はインパクトしない
			if ( CurrentCamera.IsAnimCamera == false )
			{
				// 行列作成
				var src				= CurrentCamera;
				var pos				= src.Pos;
				var rotation		= src.Rotation;
				var fov				= src.FieldOfView;	// 視野

				// カメラ設定
				TargetMainCamera.SetRotationCamera( pos, rotation );
				TargetMainCamera.SetFieldOfView( fov );
				TargetMainCamera.FarClipPlane	= src.FarClip;
				TargetMainCamera.InterpRate		= src.InterpRate;

				// カメラリセットをかける
				if ( ResetsCamera )
				{
					ResetsCamera = false;
					TargetMainCamera.Reset();
				}
			}
		}
	}

	#endregion

	#region プライベートメソッド

	// カメラ設定
    private void SetCameraParam(CameraSettings dest, CameraParams src, float iterpRate = 1.0f )
	{
		// AnimCamera has no case, so such a preset leaves dest unchanged.
		switch ( src.Mode )
		{
		case CameraMode.RotationCamera:
			SetRotationCameraParam( dest, src.Pos, Quaternion.Euler( src.EulerRotation ), src.FieldOfView, src.InterpRate * iterpRate );
			break;
		case CameraMode.OffsetCameara:
			// 未実装なので、注視点対応LookAtCamerasと同じ
		case CameraMode.LookAtCamera:
			SetLookAtCameraParam( dest, src.Pos, src.LookAt, src.FieldOfView, src.InterpRate );
			break;
		}
	}


	// 外側を向いた回転カメラ
	private void SetRotationCameraParam(CameraSettings dest, Vector3 pos, Quaternion rot, float fov, float interpRate )
	{
		// Always uses DefaultFarClip, which replaces any far clip raised by SetAnimCamera.
		dest.Set( pos, rot, fov, DefaultFarClip, interpRate );
	}

	// 注視点対応LookAtCamera
	private void SetLookAtCameraParam(CameraSettings dest, Vector3 pos, Vector3 lookAt, float fov, float interpRate )
	{
		dest.Set( pos, Quaternion.LookRotation( lookAt - pos ), fov, 
                 DefaultFarClip, interpRate );
	}

	#endregion
}
