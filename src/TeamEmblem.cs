/*
 * Renders a team emblem from three ids. Each id is looked up in the team database, and the
 * record's asset name is resolved to a sprite. The background, icon and frame images are then
 * filled in independently. The data-object overload only unpacks its fields into the id overload.
 */
using UnityEngine.UI;

/// <summary>
/// チームエンブレム表示 
/// </summary>
public class TeamEmblem : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image 				    bg;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image 				    icon;
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image 				    bandIcon;


	public void UpdateData( Machikoro.TeamEmblemData emblemData) {
		if( emblemData == null ) {
			return;
		}
		
		UpdateData( emblemData.IconId, emblemData.BgId, emblemData.FrameId );
	}

	/// <summary>
	/// An image is touched only when it is assigned and its id has a record, and it is then hidden
	/// if no sprite is found. An unknown id leaves that image as it was.
	/// </summary>
	public void UpdateData( int iconId, int bgId, int frameId )
	{
		var teamDB  = ResourceManager.TeamDatabase;
		if( bg != null) {
			// チーム背景が設定されている場合
			var bgData  = teamDB.GetEmblemBgData( bgId );
			if( bgData != null ) {

				bg.sprite   = GetBGSprite( bgData.AssetsName );
				bg.gameObject.SetActive( bg.sprite != null );
			}
		}
		
		// アイコン
		if( icon != null ) {
			var iconData    = teamDB.GetEmblemIconData( iconId );
			if( iconData != null ) {
				icon.sprite = GetIconSprite( iconData.AssetsName );
				icon.gameObject.SetActive( icon.sprite != null );
			}
		}
		
		// フレーム
		if( bandIcon != null ) {
			var frameData   = teamDB.GetEmblemFrameData( frameId );
			if( frameData != null ) {
				bandIcon.sprite = GetFrameSprite( frameData.AssetsName );
				bandIcon.gameObject.SetActive( bandIcon.sprite != null );
			}
		}
	}
	public UnityEngine.Sprite GetBGSprite( string name ){
		return ResourceManager.GetTeamEmblem(name);
	}
	public UnityEngine.Sprite GetIconSprite( string name ){
		return ResourceManager.GetTeamEmblem(name);
	}
	public UnityEngine.Sprite GetFrameSprite( string name ){
		return ResourceManager.GetTeamEmblem(name);
	}
}
