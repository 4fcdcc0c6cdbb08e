/*
 * Shows a comment bubble tied to a town NPC pawn. SetLocation places it once above a projected
 * world point. Update closes it when a touch starts outside the profile area, and ClosePop
 * detaches it from its pawn and hides it.
 */
using UnityEngine;

namespace UI
{

public class TownCommentPlate : EngineBehaviour
{
	public UnityEngine.UI.Text CommentText;
	public UnityEngine.UI.Text PlayerName;
	public RectTransform ProfileTransform;

	/// <summary>
	/// 親ポーン
	/// </summary>
	public TownNpcPawn ParentPawn { get; private set; }
	private Vector3 worldPosition		= new Vector3();

	/// <summary>
	/// スタート
	/// </summary>
	void Awake(){
		Canvas c = gameObject.GetComponent<Canvas>();
		// The canvas renders through the UI camera, which Update also uses to convert touch
		// positions.
		c.worldCamera = Engine.UiCamera;
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update(){
		if( !IsVisible() ){
			return;
		}

		if ( InputManager.IsInputBegan(0, true) )
		{
			Vector3 pos = Engine.UiCamera.ScreenToWorldPoint( InputManager.GetPosition(0) );
			
			// The touch point is made relative to the profile's position before it is tested
			// against the profile's rect.
			bool inCenter = ProfileTransform.rect.Contains( pos - ProfileTransform.position);
			
			if ( !inCenter )
			{
				ClosePop();
			}
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public bool ClosePop(){
		// アクティブかチェック
		bool activeFlag =	gameObject.activeSelf;
		// 親との関係を切る
		ChangeParentPawn( null );
		// 非表示に
		SetActive( false );

		// Returns whether the plate was shown before closing, so callers can tell whether a tap
		// dismissed anything.
		return activeFlag;
	}


	public void SetActive( bool set )
	{
		gameObject.SetActive( set );
	}

	/// <summary>
	/// 表示可視状態チェック
	/// </summary>
	public bool IsVisible(){
		return gameObject.activeSelf;
	}

	/// <summary>
	/// 親ポーンをセット
	/// </summary>
	public void ChangeParentPawn( TownNpcPawn parent ) {
		ParentPawn = parent;
	}

	/// <summary>
	/// 位置をセット
	/// </summary>
	public void SetLocation( Vector3 worldPos ){
		worldPosition = worldPos;
		Camera uiCamera = Engine.MainCamera.Camera;

			ScreenManager sMan = Engine.ScreenManager;
			// 論理的には(0,0)終点のゲーム画面において、画面中央にあるべきUIが、UIカメラを中央に表示してることによって、
			// (0,0)終点から見ると左下を(0,0)終点画面の(900,600)辺りに表示してる。ので、ずらす
			Vector3 tmp = new Vector3( -sMan.VirtualGameWidth * 0.5f, -sMan.VirtualGameHeight* 0.5f, 0 );
			if ( ProfileTransform != null ){
				// Unlike the coin and name markers, there is no in-front check here. Half the
				// profile height is added so the plate sits above the point.
				tmp.y += ProfileTransform.rect.height * 0.5f;
			}
			// 一応(0,0)終点のゲーム画面座標に変換
			Vector3 pos = uiCamera.WorldToScreenPoint(worldPosition);
			pos = sMan.ScreenPosToVirtualGamePos( pos );
			gameObject.transform.position = pos + tmp;
	}



	/// <summary>
	/// コメントテキスト
	/// </summary>
	public void SetCommentText( string text ){
		if ( CommentText != null ){
			CommentText.text = text;
		}
	}
	public void SetPlayerName( string name ){
		if ( PlayerName != null ){
			PlayerName.text = name;
		}
	}
}

}
