/*
 * Places a four-arrow building cursor on the UI over a world point in the town editor. Each frame
 * while visible, Update scales the arrows by the camera zoom. It then projects the base point and
 * two offset points through the main camera into virtual-screen coordinates measured from the
 * screen centre, and spreads the arrows around the root by the projected footprint. Callers set
 * the point with SetPosition and the footprint with SetCursorTargetSize; Start hides the cursor
 * until SetVisible(true).
 */
using UnityEngine;
using UnityEngine.UI;

public class TownEditorBuildingCursor : EngineBehaviour
{
	public GameObject CursorRoot;
	public GameObject[] Cursors;
	public GraphicRaycaster RayCaster;

	private Vector3 basePos;
	//矢印
	private SArrow[] arrowList = new SArrow[4];
	//設定位置
	private int targetWidthSize		= 2;
	/// <summary>
	/// Footprint in cells; UpdateArrowBasePos treats each cell as 2.5 world units.
	/// </summary>
	private int targetHeightSize	= 2;
	private float arrowScale		= 1.0f;
	/// <summary>
	/// Starts true so the SetVisible(false) in Start passes the early return and really deactivates
	/// CursorRoot.
	/// </summary>
	private bool isVisible 			= true;

	private CreateTownCameraController townCamera;

	struct SArrow{
		public GameObject GameObject;
		public Vector3 pos;
	}

	public void SetPosition(Vector3 pos){
		basePos = pos;
	}

	public void SetCursorTargetSize(int width, int height)
	{
		targetWidthSize		= width;
		targetHeightSize	= height;
	}

	public void EnableTouch(bool set){
		RayCaster.enabled = set;
	}

	public void SetVisible( bool visible )
	{
		if (isVisible == visible)
		{
			return;
		}
		isVisible = visible;
		CursorRoot.SetActive(visible);
	}

	//--------------------------------------------------------------------------------------------
	void Awake(){
		// Slot order follows Cursors: UpdateArrowBasePos moves slot 0 down, 3 up, 1 left and 2
		// right.
		for (int i=0; i<Cursors.Length; i++) {
			arrowList [i].GameObject = Cursors [i];
		}
	}
	//--------------------------------------------------------------------------------------------
	void Start()
	{
		townCamera = Engine.SceneRoot.GetComponentInChildren<CreateTownCameraController>();
		SetCursorTargetSize(2,2);
		this.SetVisible(false);
	}

	//-----------------------------------------------------------------------------------------------
	void Update() {

		if (Engine.SceneRoot == null){ return; }

		if(isVisible){
			// Size runs first because UpdateArrowBasePos reads arrowScale to pad the arrow
			// offsets.
			UpdateArrowSize();
			UpdateArrowBasePos();
			UpdateArrowPos();
		}
	}

	//--------------------------------------------------------------------------------------------
	//ベース座標
	private void UpdateArrowBasePos(){
		Camera cam = Engine.MainCamera.Camera;
		if(cam == null){ return; }

		float halfHalf = 0.25f;

		// A 2-cell footprint gives 2.5 * 2 / 2 = 2.5 units, half its span; halfHalf then pulls
		// each sample point 0.25 units inward.
		float width = 2.5f * targetWidthSize /2;
		float height = 2.5f * targetHeightSize /2;
		Vector3 ws_pos;
		Vector3 vs_pos;

		// BaseArrow
		ws_pos = basePos;
		vs_pos = cam.WorldToScreenPoint(ws_pos);
		vs_pos = Engine.ScreenManager.ScreenPosToVirtualGamePos(vs_pos);
		// Subtracting half the virtual size makes the point relative to the screen centre, as
		// localPosition expects.
		vs_pos.x -= Engine.ScreenManager.VirtualGameWidth * 0.5f;
		vs_pos.y -= Engine.ScreenManager.VirtualGameHeight * 0.5f;
		vs_pos.z = 0;
		CursorRoot.transform.localPosition = vs_pos;

		// RightArrow
		ws_pos = basePos + new Vector3(width - halfHalf, 0, 0);
		Vector3 l_arrowVs_pos = cam.WorldToScreenPoint(ws_pos);
		l_arrowVs_pos = Engine.ScreenManager.ScreenPosToVirtualGamePos(l_arrowVs_pos);
		l_arrowVs_pos.x -= Engine.ScreenManager.VirtualGameWidth * 0.5f;
		l_arrowVs_pos.y -= Engine.ScreenManager.VirtualGameHeight * 0.5f;
		l_arrowVs_pos.z = 0;

		// TopArrow
		ws_pos = basePos + new Vector3(0, 0, height - halfHalf);
		Vector3 t_arrowVs_pos = cam.WorldToScreenPoint(ws_pos);
		t_arrowVs_pos = Engine.ScreenManager.ScreenPosToVirtualGamePos(t_arrowVs_pos);
		t_arrowVs_pos.x -= Engine.ScreenManager.VirtualGameWidth * 0.5f;
		t_arrowVs_pos.y -= Engine.ScreenManager.VirtualGameHeight * 0.5f;
		t_arrowVs_pos.z = 0;

		//全ての矢印の座標を0にする
		for(int i = 0; i < arrowList.Length; i++){
			arrowList[i].pos = Vector3.zero;
		}

		//Arrow垂直
		Vector3 upBase = l_arrowVs_pos - vs_pos;
		//Arrow横
		Vector3 rightBase = t_arrowVs_pos - vs_pos;

		Vector2 arrow_size = new Vector2(120 * arrowScale, 120 * arrowScale);
		
		//----------------------------------------------------
		float lim_X = upBase.x + arrow_size.x * 0.5f;
		float lim_Y = rightBase.y + arrow_size.y * 0.5f;

		arrowList[0].pos.y += -lim_Y;
		arrowList[3].pos.y += lim_Y;

		arrowList[1].pos.x += -lim_X;
		arrowList[2].pos.x += lim_X;
	}

	//--------------------------------------------------------------------------------------------
	//各矢印の座標を反映
	private void UpdateArrowPos(){
		for (int i = 0; i < arrowList.Length; i++) {
			Vector3 pos = arrowList[i].pos;
			arrowList[i].GameObject.transform.localPosition = pos;
		}
	}

	//--------------------------------------------------------------------------------------------
	//矢印のサイズ
	private void UpdateArrowSize(){
		if (townCamera == null) { return; }

		//ズームレベルによって値が変動する
		float rate = townCamera.ZoomRate;

		// ZoomRate 1 gives 0.65; ZoomRate 0 keeps full size.
		float scale = 1.0f - (rate * 0.35f);
		arrowScale =scale;

		for (int i = 0; i < arrowList.Length; i++) {
			arrowList[i].GameObject.transform.localScale = new Vector3(arrowScale, arrowScale, arrowScale);
		}
	}
}
