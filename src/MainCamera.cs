/*
 * A camera that keeps a current look-at point, rotation and distance, moves them toward a target
 * each LateUpdate by InterpRate, and derives its position from them in UpdateMatrix. Awake
 * captures the scene's starting pose as the default. SetTargetCamera sets a new target for a
 * smooth move, while Reset and SetRotationCamera jump to a pose at once. CameraPivotY shifts the
 * look-at point away from screen centre by moving the camera along its own up axis.
 */
using UnityEngine;

/// <summary>
/// メインカメラ. 注視点・回転・距離の目標へ InterpRate の割合で毎フレーム近づく.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MainCamera : EngineBehaviour
{
	/// <summary>
	/// Cached by the Camera property on first use. RequireComponent ensures a Camera sits on the
	/// same object.
	/// </summary>
	private Camera targetCamera;

	private Vector3 defaultLookAt;
	private Quaternion defaultRotation = Quaternion.identity;
	private float defaultDistance = 10.0f;
	private float defaultFieldOfView = 60.0f;

	private Vector3 targetLookAt;
	private Quaternion targetRotation = Quaternion.identity;
	private float targetDistance = 10.0f;

	/// <summary>1フレームで目標へ近づく割合（1 で即座に）.</summary>
	public float InterpRate = 1.0f;
	/// <summary>注視点を画面の縦方向のどこに置くか（0.5 で中央）.</summary>
	public float CameraPivotY = 0.5f;

	public Vector3 CurrentLookAt { get; set; }
	public Quaternion CurrentRotation { get; set; }
	public float CurrentDistance { get; set; }
	public Vector3 CurrentPosition { get; set; }

	public Camera Camera
	{
		get
		{
			if (targetCamera == null)
			{
				targetCamera = GetComponent<Camera>();
			}
			return targetCamera;
		}
	}

	public float FarClipPlane
	{
		// A write-only pass-through to the camera's far clip plane.
		set { Camera.farClipPlane = value; }
	}

	void Awake()
	{
		// The default look-at is the point defaultDistance (10) units ahead of the starting
		// transform. With CameraPivotY at 0.5, the first UpdateMatrix therefore puts the camera
		// back at its starting position.
		defaultLookAt = transform.position + transform.rotation * Vector3.forward * defaultDistance;
		defaultRotation = transform.rotation;
		defaultFieldOfView = Camera.fieldOfView;
		SetToDefault();
		// Copying the target into the current pose here means the first LateUpdate interpolates
		// from the real pose rather than from default property values.
		Reset();
	}

	public void SetActiveCamera(bool active)
	{
		// This only disables rendering. The component stays enabled, so LateUpdate keeps moving
		// the transform.
		Camera.enabled = active;
	}

	/// <summary>起動時の姿勢を目標にする.</summary>
	public void SetToDefault()
	{
		SetTargetCamera(defaultLookAt, defaultRotation, defaultDistance);
		// Field of view is restored at once; only the pose is interpolated.
		Camera.fieldOfView = defaultFieldOfView;
	}

	public void SetTargetCamera(Vector3 lookAt, Quaternion rotation, float distance)
	{
		targetLookAt = lookAt;
		targetRotation = rotation;
		// Only the target changes here; LateUpdate moves the current pose toward it over the
		// following frames.
		targetDistance = distance;
	}

	/// <summary>補間せずに目標の姿勢へ移す.</summary>
	public void Reset()
	{
		CurrentLookAt = targetLookAt;
		CurrentRotation = targetRotation;
		CurrentDistance = targetDistance;
		UpdateMatrix();
	}

	/// <summary>位置と回転を直接指定する（注視点は前方へ現在の距離）.</summary>
	public void SetRotationCamera(Vector3 position, Quaternion rotation)
	{
		// Keeps the current distance when it is positive and otherwise falls back to
		// defaultDistance; for example, 0 becomes 10.
		float distance = CurrentDistance > 0.0f ? CurrentDistance : defaultDistance;
		// The look-at point is placed distance units ahead of the given position. With
		// CameraPivotY at 0.5, UpdateMatrix then puts the camera exactly at that position.
		SetTargetCamera(position + rotation * Vector3.forward * distance, rotation, distance);
		// Applying the pose at once keeps LateUpdate from blending toward it.
		Reset();
	}

	public void SetFieldOfView(float fieldOfView)
	{
		Camera.fieldOfView = fieldOfView;
	}

	/// <summary>カメラのアニメーションを再生する(animName はクリップの名前).</summary>
	public void SetCameraAnimation(AnimationClip clip, string animName)
	{
		// Reuses the Animation component if one exists, and adds one on the first call otherwise.
		Animation anim = GetComponent<Animation>();
		if (anim == null)
		{
			anim = gameObject.AddComponent<Animation>();
		}
		// The clip becomes the default clip, so the component plays it whatever its state name.
		anim.clip = clip;
		anim.Play();
	}

	/// <summary>現在の注視点・回転・距離から位置を求めてカメラに反映する.</summary>
	public void UpdateMatrix()
	{
		// Vertical offset along the camera's up axis, equal to (CameraPivotY - 0.5) * distance. At
		// 0.5 there is no offset; at 0.7 with distance 10 the camera moves 2 units up, so the
		// look-at point sits lower on screen.
		Vector3 pivotOffset = CurrentRotation * Vector3.up * ((CameraPivotY - 0.5f) * CurrentDistance);
		// The camera sits distance units behind the look-at point along its view direction, plus
		// the pivot offset. For example, look-at at the origin, identity rotation and distance 10
		// give position (0, 0, -10).
		CurrentPosition = CurrentLookAt + pivotOffset - CurrentRotation * Vector3.forward * CurrentDistance;
		transform.position = CurrentPosition;
		transform.rotation = CurrentRotation;
	}

	/// <summary>
	/// Runs after every Update, so targets set during Update take effect in the same frame.
	/// </summary>
	void LateUpdate()
	{
		// Clamped to 0..1: a rate above 1 snaps to the target and a negative rate freezes the
		// camera. At 0.1 the camera covers a tenth of the remaining gap each frame.
		float rate = Mathf.Clamp01(InterpRate);
		CurrentLookAt = Vector3.Lerp(CurrentLookAt, targetLookAt, rate);
		CurrentRotation = Quaternion.Slerp(CurrentRotation, targetRotation, rate);
		CurrentDistance = Mathf.Lerp(CurrentDistance, targetDistance, rate);
		// The rate is applied per frame and not scaled by Time.deltaTime, so the speed of approach
		// follows the frame rate.
		UpdateMatrix();
	}
}
