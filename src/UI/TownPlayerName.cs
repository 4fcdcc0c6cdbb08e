/*
 * Places a player name label over a world point, using the same front-of-camera and near-plane
 * test as the coin marker. The test and placement run only when SetLocation is called, so the
 * label stays put until the next call.
 */
using UnityEngine;

namespace UI
{

public class TownPlayerName : EngineBehaviour
{
	/// <summary>
	/// テキスト
	/// </summary>
	public UnityEngine.UI.Text NameText;
	/// <summary>
	/// メインカメラ内にあるかどうか
	/// </summary>
	public bool IsInMainCamera	{ get; private set; }

	private Vector3 worldPosition		= new Vector3();
	private Vector3 defaultScale		= Vector3.one;

	public void SetActive( bool set ) {
		gameObject.SetActive( set );
	}
	
	public bool IsVisible() {
		return gameObject.activeSelf;
	}
	
	/// <summary>
	/// 位置をセット
	/// </summary>
	public void SetLocation( Vector3 worldPos ) {
		worldPosition = worldPos;
		Camera uiCamera = Engine.MainCamera.Camera;
		MainCamera camCtrl = Engine.MainCamera;
		Vector3 wpos = worldPosition - camCtrl.transform.position;
		IsInMainCamera = false;
		if ( Vector3.Dot( camCtrl.transform.forward, wpos ) >=0 ){
			float disSq =  (uiCamera.nearClipPlane*uiCamera.nearClipPlane);
			if ( disSq  < wpos.sqrMagnitude ){
				IsInMainCamera = true;
			}
		}
		// カメラの中にある範囲内だけUIで表示する
		if ( IsInMainCamera ){
			ScreenManager sMan = Engine.ScreenManager;
			Vector3 tmp = new Vector3( -sMan.VirtualGameWidth * 0.5f, -sMan.VirtualGameHeight* 0.5f, 0 );
			Vector3 pos = uiCamera.WorldToScreenPoint(worldPosition);
			pos = sMan.ScreenPosToVirtualGamePos( pos );
			Transform trans = gameObject.transform;
			trans.position = pos + tmp;
			// The visible scale comes from SetDefaultScale. Labels that fail the test get zero
			// scale and stay active.
			trans.localScale = defaultScale;
		} else {
			gameObject.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// プレイヤ名のセットアップ
	/// </summary>
	public void SetPlayerName( string name ){
		if ( NameText != null ){
			NameText.text = name;
		}
	}

	/// <summary>
	/// デフォルトの表示倍率を変更する
	/// </summary>
	public void SetDefaultScale( float scale ){
		if ( scale == 1 ){
			defaultScale = Vector3.one;
		} else {
			// Only x and y are scaled and z stays 1; for example, 0.8 gives (0.8, 0.8, 1).
			defaultScale = new Vector3( scale, scale, 1 );
		}
	}
}

}
