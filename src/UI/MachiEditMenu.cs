/*
 * Drives the town editing menu's buttons as a small mode machine. The public Start*Mode methods
 * open any side list they need and then call SwitchMode. SwitchMode closes the road or background
 * list being left, sets which buttons are active for the new mode and records the mode. The
 * building and remove toggle flags persist across modes, so modes that keep those buttons restore
 * them from the flags. SetRemoveDisable locks removal and overrides every later request to show
 * the remove button.
 */
using UnityEngine;

namespace UI
{

public class MachiEditMenu : EngineInitializeBehaviour
{
	enum EMachiMenuMode{
		Mode_None	=   0,
		Mode_Normal	=	1,
		Mode_Road,
		Mode_Building,
		Mode_TownBG,
		Mode_Preview,
		Mode_Num
	}
	public GameObject BuildingButton;
	public GameObject TownBGButton;
	public GameObject RoadButton;
	public GameObject RemoveButton;
	public GameObject PreviewButton;
	public GameObject PreviewEndButton;
	public GameObject ShowBuildingButton;
	public GameObject HideBuildingButton;
	public GameObject ResetButton;

	public UnityEngine.UI.Text ResetText;	// ボタンのテキスト
	public RoadListRoot	RoadList;				// Roadリストのオブジェクト
	public TownBGListRoot TownBGList;
	
	public GameObject TownNameTextRoot;
	public UnityEngine.UI.Text TownNameText;

	/// <summary>
	/// Starts at Mode_None, the enum's zero value, until Initialize switches to Normal.
	/// </summary>
	private EMachiMenuMode mode;				// 現在のモード

	private bool showingBuildings = false;		// 建物を表示中か
	private bool showingRemoveBtn = false;		// 削除ボタンが表示中かのフラグ。

	private bool disableRemove = false;		// 削除ボタンを無効にするフラグ。

	/// <summary>
	/// 開始初期化
	/// </summary>
	void Start(){
		// Buttons are registered with the scene only when a scene base exists; otherwise Start
		// does nothing.
		if ( Engine.SceneBase != null )
			Engine.SceneBase.RegisterButtons(gameObject);
	}
	protected override void Initialize()
	{
		base.Initialize();
		// Normal mode first restores the toggles from the fields' starting values, so buildings
		// and remove are both hidden. The next two calls then set buildings shown and remove
		// hidden as the real starting state.
		StartNormalMode();
		SetBuildingShowing( true );
		ShowRemoveButton( false );
	}

	/// <summary>
	/// モードの切り替え
	/// </summary>
	void SwitchMode( EMachiMenuMode newMode ){
		// A list is closed only when its mode is left, so switching from Road to Road keeps the
		// road list open. Only the previous mode's list needs closing.
		if( mode == EMachiMenuMode.Mode_Road && newMode != EMachiMenuMode.Mode_Road ){
			HideRoadList();
		} else if( mode == EMachiMenuMode.Mode_TownBG && newMode != EMachiMenuMode.Mode_TownBG ) {
			HideTownBGList();
		}
		// The town name is hidden on every switch and shown again only in Preview.
		if( TownNameTextRoot != null ) {
			TownNameTextRoot.SetActive( false );
		}
		TextTable textTable = ResourceManager.CommonTextTable;
		switch( newMode ){
		case EMachiMenuMode.Mode_Normal:
			BuildingButton.SetActive( true );
			TownBGButton.SetActive( true );
			RoadButton.SetActive( true );
			PreviewButton.SetActive( true );
			ResetButton.SetActive( true );
			ResetText.text = textTable.GetFormatText( "TownReset" );
			PreviewEndButton.SetActive( false );
			SetBuildingShowing( showingBuildings );
			ShowRemoveButton( showingRemoveBtn );
			break;
		case EMachiMenuMode.Mode_Road:
			BuildingButton.SetActive( true );
			TownBGButton.SetActive( true );
			RoadButton.SetActive( true );
			PreviewButton.SetActive( true );
			ResetButton.SetActive( true );
			ResetText.text = textTable.GetFormatText( "TownResetRoad" );
			PreviewEndButton.SetActive( false );
			SetBuildingShowing( showingBuildings );
			ShowRemoveButton( showingRemoveBtn );
			break;
		// Building mode hides the toggle and remove buttons directly, without touching
		// showingBuildings or showingRemoveBtn. A later switch to Normal, Road or TownBG restores
		// them as they were.
		case EMachiMenuMode.Mode_Building:
			BuildingButton.SetActive( false );
			TownBGButton.SetActive( false );
			RoadButton.SetActive( false );
			PreviewButton.SetActive( false );
			ResetButton.SetActive( false );
			ShowBuildingButton.SetActive( false );
			HideBuildingButton.SetActive( false );
			PreviewEndButton.SetActive( false );
			RemoveButton.SetActive( false );
			break;
		case EMachiMenuMode.Mode_TownBG:
			BuildingButton.SetActive( true );
			TownBGButton.SetActive( true );
			RoadButton.SetActive( true );
			PreviewButton.SetActive( true );
			// Background mode offers no reset button. Normal and Road differ only in the reset
			// label's text key.
			ResetButton.SetActive( false );
			PreviewEndButton.SetActive( false );
			SetBuildingShowing( showingBuildings );
			ShowRemoveButton( showingRemoveBtn );
			break;
		case EMachiMenuMode.Mode_Preview:
			PreviewEndButton.SetActive( true );
			BuildingButton.SetActive( false );
			TownBGButton.SetActive( false );
			RoadButton.SetActive( false );
			ResetButton.SetActive( false );
			PreviewButton.SetActive( false );
			ShowBuildingButton.SetActive( false );
			HideBuildingButton.SetActive( false );
			RemoveButton.SetActive( false );
			if( TownNameTextRoot != null ) {
				TownNameTextRoot.SetActive( true );
			}
			break;
		}
		mode = newMode;
	}

	/// <summary>
	/// 建物表示ボタンの有効、無効を設定
	/// </summary>
	public void SetBuildingShowing( bool set ){
		// Exactly one of the two toggles is active: while buildings are shown, the hide button is
		// offered, and the reverse.
		showingBuildings = set;
		ShowBuildingButton.SetActive( !set );
		HideBuildingButton.SetActive( set );
	}

	/// <summary>
	/// 削除ボタンの有効、無効を設定
	/// </summary>
	public void ShowRemoveButton( bool set ){
		// A locked remove also stores false in showingRemoveBtn. Clearing the lock later does not
		// bring the button back until ShowRemoveButton(true) is called again.
		if( disableRemove ) {
			set = false;
		}
		showingRemoveBtn = set;
		RemoveButton.SetActive( set );
	}

	/// <summary>
	/// 削除ボタンを無効にするかどうか。
	/// </summary>
	public void SetRemoveDisable( bool set ) {
		disableRemove = set;
		if( disableRemove ) {
			ShowRemoveButton( false );
		}
	}

	/// <summary>
	/// メニューを通常モードに。
	/// </summary>
	public void StartNormalMode(){
		SwitchMode( EMachiMenuMode.Mode_Normal );
	}

	/// <summary>
	/// メニューをRoadモードに。
	/// </summary>
	public void StartRoadMode( int mapType ){
		ShowRoadList( mapType );
		SwitchMode( EMachiMenuMode.Mode_Road );
	}

	/// <summary>
	/// メニューを建物モードに。
	/// </summary>
	public void StartBuildingMode(){
		SwitchMode( EMachiMenuMode.Mode_Building );
	}

	/// <summary>
	/// TownBGモードに
	/// </summary>
	public void StartTownBGMode( int mapType ) {
		ShowTownBGList( mapType );
		SwitchMode( EMachiMenuMode.Mode_TownBG );
	}

	/// <summary>
	/// メニューを保存ビューに。
	/// </summary>
	public void StartPreviewMode(){
		SwitchMode( EMachiMenuMode.Mode_Preview );
	}

	/// <summary>
	/// ハイライト表示する道のセット
	/// </summary>
	public void SetSelectedRoad(Machikoro.ERoadType roadType){
		// The road list is reset first and then given the new road type to highlight.
		this.RoadList.ResetSelectRoad( true );
		this.RoadList.SetSelectedRoad ( roadType );
	}

	/// <summary>
	/// Roadリストを表示する。
	/// </summary>
	public void ShowRoadList( int mapType ){
		this.RoadList.ShowList( mapType );
	}
	/// <summary>
	/// Roadリストを隠す。
	/// </summary>
	public void HideRoadList(){
		this.RoadList.HideList();
	}

	/// <summary>
	/// TownBGリストを表示
	/// </summary>
	public void ShowTownBGList( int mapType ) {
		TownBGList.ShowList( mapType );
	}
	/// <summary>
	/// TownBGリストを隠す。
	/// </summary>
	public void HideTownBGList() {
		TownBGList.HideList();
	}

	/// <summary>
	/// 街づくりメニュー全体を表示
	/// </summary>
	public void ShowMenu(){
		this.gameObject.SetActive( true );
	}

	/// <summary>
	/// 街づくりメニュー全体を非表示
	/// </summary>
	public void HideMenu(){
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// The label sits under TownNameTextRoot, which SwitchMode shows only in Preview mode. A
	/// missing label is ignored.
	/// </summary>
	public void SetTownName( string townName ) {
		if( TownNameText != null ) {
			TownNameText.text = townName;
		}
	}
}

}
