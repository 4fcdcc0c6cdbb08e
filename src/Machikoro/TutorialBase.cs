/*
 * Runs one tutorial step as a four-phase state machine (None, Init, Tick, End) that advances each
 * time Update is called, and it shows or hides a UI background overlay. StartScene arms the
 * machine, and Update then calls the Init, Tick and End hooks that subclasses override. Update
 * returns false once the machine is idle again. Uninit can be called at any point: it clears the
 * talk window and the bottom navigation, forces the state back to None and sets isDone.
 */
using UnityEngine;
using Machikoro;
namespace Machikoro
{
	  public abstract class TutorialBase
	  {
		    /// <summary>
		    /// Update moves through these phases in order; None is idle and ends the run.
		    /// </summary>
		    private enum State
		    {
			      None,
			      Init,
			      Tick,
			      End
		    }
		    private State								state;
		    protected bool								isDone;
		    /// <summary>
		    /// Stays null when the system UI was unavailable at construction, so every overlay
		    /// method first checks it for null.
		    /// </summary>
		    protected UI.PreventableButtonBGMenu        prebentableButtonBG;

		    public TutorialBase()
		    {
			      UI.SystemUi ui		= EngineSingleton<UIManager>.Instance.GetSystemUi();
			      if( ui != null )
			      {
				        prebentableButtonBG = ui.PreventableButtonBG;
			      }
		    }
      
		    /// <summary>
		    /// Update calls this each frame until it returns true, then moves on to Tick.
		    /// </summary>
		    protected virtual bool Init()
		    {
			      return true;
		    }
		    /// <summary>
		    /// The meaning is reversed compared with Init and End: true keeps ticking, and false
		    /// moves on to End.
		    /// </summary>
		    protected virtual bool Tick()
		    {
			      return true;
		    }
		    /// <summary>
		    /// Update calls this each frame until it returns true, then goes back to None and
		    /// reports that the run is finished.
		    /// </summary>
		    protected virtual bool End()
		    {
			      return true;
		    }
      
		    /// <summary>
		    /// Setting state to None makes the next Update return false, even if End was never
		    /// reached.
		    /// </summary>
		    public virtual void Uninit()
		    {
			      UI.TalkMessageWindowRoot talkMsg		= EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			      if( talkMsg != null )
			      {
				        talkMsg.ClearText();
				        talkMsg.HideMenu();
			      }
			      UI.ButtonBase.ShowNavigationForButton( false, null, UI.ButtonBase.ENavigationType.Bottom, true, true );
			      state		= State.None;
			      isDone		= true;
		    }
      
		    public void StartScene()
		    {
			      state = State.Init;
		    }
		    /// <summary>
		    /// Returns true while a phase is still running, including the call that finishes Init
		    /// or Tick, and false only when idle or on the call that finishes End.
		    /// </summary>
		    public bool Update()
		    {
			      switch( state )
			      {
			      case State.None:
				        return false; // 特になにもしていないのでステートグラフの実行は終わる
			      case State.Init:
				        if( Init() )
				        {
					          state = State.Tick;
				        }
				        break;
			      case State.Tick:
				        if( !Tick() )
				        {
					          state = State.End;
				        }
				        break;
			      case State.End:
				        if( End() )
				        {
					          state = State.None;
					          return false;// Endが終了したら抜ける
				        }
				        break;
			      }
			      return true;// ここまで来てたらなにかしてる
		    }
      
        /// <summary>
        /// Example: with needUiScene true and a top scene whose IsStateTick is false, the overlay
        /// should be shown; with no top scene it also stays shown; with needUiScene false it is
        /// hidden.
        /// </summary>
        public void UpdatePreventableButtonBG( bool needUiScene = true )
        {
            if ( prebentableButtonBG == null ) return;
            bool buttonBGActive = needUiScene;
            if ( needUiScene )
            {
                UiSceneView scene = EngineSingleton<UiSceneManager>.Instance.TopSceneView;
                if ( scene != null )
                {
                    buttonBGActive = !scene.IsStateTick;
                }
            }
            // Toggles the overlay only on a change, so ShowMenu and HideMenu are not called again
            // each frame.
            if (prebentableButtonBG.IsActive() != buttonBGActive)
            {
                if (buttonBGActive)
                {
                    prebentableButtonBG.ShowMenu();
                }
                else
                {
                    prebentableButtonBG.HideMenu();
                }
            }
        }

        public void ShowPreventableButtonBG()
        {
            if ( prebentableButtonBG == null ) return;
            if (!prebentableButtonBG.IsActive())
            {
                prebentableButtonBG.ShowMenu();
            }
        }

        public void HidePreventableButtonBG()
        {
            if ( prebentableButtonBG == null ) return;
            if (prebentableButtonBG.IsActive())
            {
                prebentableButtonBG.HideMenu();
            }
        }
	  }
}
