/*
 * Floats a coin marker over a world position. Each frame, LateUpdate projects the stored point
 * through the main camera into virtual screen coordinates, and hides the marker with zero scale
 * when the point is not in front. SetCoin shows the icon with its value prepared. Touched swaps to
 * the value and animates it upward, which IsTouched and IsComplete report on.
 */
using UnityEngine;

namespace UI
{
public class TownCoin : EngineBehaviour
{
	public GameObject CoinIcon;
	public ImageFontValueRoot CoinValue;
	
	private Vector3 worldPosition = new Vector3();
	/// <summary>
	/// メインカメラ内にあるかどうか
	/// </summary>
	public bool IsInMainCamera	{ get; private set; }

	public void SetActive( bool set )
	{
		gameObject.SetActive( set );
	}
	
	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}

	//=============================================
	// Unltyコールバック
	//=============================================

	// 	エフェクト類のレンダリングが終わった後、カメラのレンダリング前の最後のタイミングで位置更新
	private void LateUpdate()
	{
		Camera uiCamera = Engine.MainCamera.Camera;
		MainCamera camCtrl = Engine.MainCamera;
		Vector3 wpos = worldPosition - camCtrl.transform.position; //positionはカメラ位置
		IsInMainCamera = false;
		//カメラの正面への投射ベクトルを調べ0か正ならカメラ内（厳密には画角90度に入ってる）
		if (Vector3.Dot(camCtrl.transform.forward,wpos)>=0)
		{
			float disSq =  (uiCamera.nearClipPlane*uiCamera.nearClipPlane);
			// Points nearer than the near clip distance are also excluded. With a near plane of
			// 0.3, a point 0.2 ahead gives 0.04 against 0.09 and stays hidden.
			if (disSq<wpos.sqrMagnitude){
				IsInMainCamera = true;
			}
		}
		// カメラの中にある範囲内だけUIで表示する
		if ( IsInMainCamera )
		{
			// 論理的には(0,0)終点のゲーム画面において、画面中央にあるべきUIが、UIカメラを中央に表示してることによって、
			// (0,0)終点から見ると左下を(0,0)終点画面の(900,600)辺りに表示してる。ので、ずらす
			ScreenManager sMan = Engine.ScreenManager;
			Vector3 tmp = new Vector3( -sMan.VirtualGameWidth * 0.5f, -sMan.VirtualGameHeight* 0.5f, 0 );
			// 一応(0,0)終点のゲーム画面座標に変換
			Vector3 pos = uiCamera.WorldToScreenPoint(worldPosition);
			pos = sMan.ScreenPosToVirtualGamePos( pos );
			Transform trans = gameObject.transform;
			trans.position = pos + tmp;
			trans.localScale = Vector3.one;
		} else {
			// Hiding by scale keeps the object active, so IsVisible still reports true.
			gameObject.transform.localScale = Vector3.zero;
		}
	}


	/// <summary>
	/// 位置をセット
	/// </summary>
	public void SetLocation( Vector3 worldPos )
	{
		worldPosition = worldPos;
	}


	/// <summary>
	/// Coinのセットアップ
	/// </summary>
	public void SetCoin( int coin )
	{
		CoinIcon.gameObject.SetActive( true );
		CoinValue.gameObject.SetActive( false );
		CoinValue.SetValue( coin, 0.0f );
		CoinValue.SetColor( EFontValueColor.Yellow );
	}

	/// <summary>
	/// コインを触かれた時などに演出を開始
	/// </summary>
	public void Touched()
	{
		CoinIcon.gameObject.SetActive( false );
		CoinValue.gameObject.SetActive( true );
		// The first call places the value at its start offset at once. The second moves it 70
		// units up over 1.0.
		CoinValue.SetTransAnim( new Vector3( 0, 0, 0 ), 0.0f );
		CoinValue.SetTransAnim( new Vector3( 0, 70, 0 ), 1.0f );
	}

	public bool IsTouched()
	{
		return CoinValue.gameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// 演出したか終了したかを返す
	/// </summary>
	public bool IsComplete()
	{
		if( ! CoinValue.gameObject.activeInHierarchy ){
			return false;
		}
		
		return CoinValue.IsAnimationDone();
	}
}
}
