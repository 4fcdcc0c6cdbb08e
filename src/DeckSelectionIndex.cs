/*
 * Shows one deck's selection highlight: PlaySelection arms a 0.3-second delay, Update counts it
 * down by Engine.GameDeltaTime and then plays the Idle animation, and HideSelection cancels any
 * pending delay.
 */
using UnityEngine;

public class DeckSelectionIndex : EngineInitializeBehaviour
{
  public Animator SelectionAnimation;

  static readonly int AnimationNameHash_Idle = Animator.StringToHash("Base Layer.Idle");
  static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

  protected override void Update()
  {
    base.Update();

    if (delay > 0f)
    {
      delay -= Engine.GameDeltaTime;
      if (delay <= 0f)
      {
        SelectionAnimation.Play(AnimationNameHash_Idle);
      }
    }
  }

  public void PlaySelection()
  {
    delay = 0.3f;
    selected = true;
  }

  bool selected;
  float delay;

  public void HideSelection()
  {
    delay = 0f;
    // The Out animation plays only if the icon was selected, so hiding an icon that is already
    // hidden plays nothing.
    if (selected)
    {
      SelectionAnimation.Play(AnimationNameHash_Out);
    }

    selected = false;

  }
}
