/*
 * Controls the chat stamp picker window. It opens and closes the window, refills the stamp list
 * when the type tab changes, and records the stamp the player sends. Button clicks arrive through
 * ButtonClicked. Send copies the window's selected stamp into SelectedData before closing, while
 * the tab and close buttons clear it. Callers can therefore read SelectedData after the window
 * hides to learn whether a stamp was sent. The chosen stamp type is kept between openings, and
 * ShowMenu applies it again.
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
public class ChatStampRoot : EngineInitializeBehaviour 
{
    [SerializeField]
    private ChatStampWindow window;
    
    private ChatStampType selectedStampType;

    // 表示しているか？
    public bool IsShowing
    {
        get{ return this.window.IsShowWindow; }
    }

    // 選択されたスタンプのデータ
    public ChatStampData SelectedData { get; private set; }

    // 選択データ消去
    public void ClearSelectedData(){ 
        SelectedData = null;
    }

    protected override void Initialize()
    {
        base.Initialize ();
        
        RegisterButtons( this.gameObject );
        
        SelectedData = null;
        selectedStampType = ChatStampType.Normal;
    }
    
    // ボタンが押された時
    public override bool ButtonClicked (ButtonBase buttonPressed)
    {
    	EButtonID id = buttonPressed.ButtonID; 
    	switch( id )
    	{
        case EButtonID.Stamp_Send:
            AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
            AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04 );

            // The stamp is read before CloseMenu, because CloseMenu resets the window's selection
            // display.
            this.SelectedData = window.GetSelectedStampData();
            this.CloseMenu();
            return true;
        
        case EButtonID.Stamp_Item:
    		AudioManager.PlaySystemSound( (int)Sound.SeId.SE_100 );
            return true;
            
        case EButtonID.Stamp_Type:
    		AudioManager.PlaySystemSound( (int)Sound.SeId.SE_100 );
            return true;
            
        case EButtonID.Stamp_Tab:
        case EButtonID.Common_Window_Close:
    		AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
            this.SelectedData = null;
            CloseMenu();
            return true;
        // Any other button is still reported as handled.
        default:
            return true;
    	}
    }
    
    // スタンプの種類選択変更
    public void SelectedTypeChanged( ButtonBase current, ButtonBase last )
    {
        // A null current means no type is selected, so the pending stamp is dropped and sending is
        // disabled.
        if( current == null ){
            this.SelectedData = null;
            window.SetSendButtonInteractable( false );
            return;
        }
        ChatStampTypeButton  typeButton = (ChatStampTypeButton)current;
        // 新しい種類のスタンプに変更
        this.selectedStampType = typeButton.GetMyType();
        // The list is refilled with stamps of the new type. The send button then stays disabled
        // until SelectedStampChanged reports a picked stamp.
        window.ResetList( ResourceManager.ChatStampDataBase.GetDatasByType( this.selectedStampType ) );
        
        // 送信ボタンの非有効化
        window.SetSendButtonInteractable( false );
    }
    
    // スタンプ選択変更
    public void SelectedStampChanged( ButtonBase current, ButtonBase last )
    {
        // 送信ボタンの状態反映
        window.SetSendButtonInteractable( current != null );
    }
    

	// スタンプ一覧表示
	public void ShowMenu()
	{
        this.SelectedData = null;
        // 表示
        window.Show();
        // リストとボタンの状態を反映
        window.SetSelectedStampType( this.selectedStampType, false, true );

		// チュートリアル中に開いていなくてはならないなら
		var tutorial = EngineSingleton<TutorialManager>.Instance;
		if (tutorial.ShowsHelp(HelpFlags.ChatStamp))
		{
			var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			// The stamp help is shown only when the tutorial still asks for it and the active
			// scene is named Home.
			bool isHome = scene.name == "Home";
			if (isHome == true)
			{
				// スタンプチュートリアル
				tutorial.ShowHelp("SceneTips_Home_Chat_Stamp", HelpFlags.ChatStamp);
			}
		}
	}

	// スタンプ一覧非表示
	public void CloseMenu()
	{
        // The close sound plays only if the window was showing, so closing an already hidden menu
        // is silent.
        if( IsShowing ){
            AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
        }
        window.ResetSelectedStampDisp();
        window.Hide();
	}
}
}
