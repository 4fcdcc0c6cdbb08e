/*
 * Points the shared main camera at a fixed title view. Awake copies the public look-at, distance
 * and angle into target fields, hands them to the main camera and snaps it there. Update sends the
 * same targets again every frame, and snaps once more after Reset is called.
 */
using UnityEngine;

public class TitleCameraController : EngineBehaviour {

    public Vector3 LookAt = new Vector3(0.0f, 0.0f, -1.0f);
    public float RotateDeg = 90f;
    public float Distance = 48.75f;

    private Vector3 targetLookAt;
    private float targetDistance;
    private Quaternion targetRotation = Quaternion.identity;
    private Camera targetCamera;
    private MainCamera targetMainCamera;

    private bool resetsCamera;

    public void Reset() {
        resetsCamera = true;
    }

    private Vector3 currentTargetLookAt;
    private float currentTargetDistance;
    private float currentTargetRotate;

    // Use this for initialization
    void Awake() {

        UpdateCameraInfo();

        targetCamera = Engine.MainCamera.Camera;
        targetMainCamera = Engine.MainCamera;
        targetMainCamera.InterpRate = 0.75f;
        targetMainCamera.SetTargetCamera(targetLookAt, targetRotation, targetDistance);
        targetMainCamera.Reset();
    }

    // Update is called once per frame
    void Update() {

        // Unity's object truth test skips this work once the main camera has been destroyed.
        if ((bool)targetMainCamera) {

            targetMainCamera.SetTargetCamera(targetLookAt, targetRotation, targetDistance);

            if (resetsCamera) {

                resetsCamera = false;
                targetMainCamera.Reset();
            }
        }
    }

    void UpdateCameraInfo() {

        targetLookAt = LookAt;
        targetDistance = Distance;
        // Tilts about the X axis; the default 90 degrees turns forward (0,0,1) into (0,-1,0), so
        // the camera looks straight down.
        targetRotation = Quaternion.AngleAxis(RotateDeg, Vector3.right);
    }

    // 変更の可能性がある場合
    bool IsUpdate() {

        return currentTargetLookAt != LookAt ||
               currentTargetDistance != Distance ||
               currentTargetRotate != RotateDeg;
    }
}
