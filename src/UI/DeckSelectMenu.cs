/*
 * Drives the deck select panel and switches between its close-deck and back buttons, which are
 * registered with the scene when one exists. Like the edit panel, it hides in two steps: HideMenu
 * starts the out animation, and OnHideComplete deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class DeckSelectMenu : EngineInitializeBehaviour
  {
    public ButtonBase CloseDeckButton;
    public ButtonBase BackButton;

    /// <summary>
    /// Assigned in Initialize, so ShowMenu and HideMenu require Initialize to have run.
    /// </summary>
    Animator animator;

    /// <summary>
    /// These are the same state names the edit panel uses, played here on this panel's own
    /// animator.
    /// </summary>
    static readonly int AnimationNameHash_DeckSelectEditIn = Animator.StringToHash("Base Layer.DeckSelectEditIn");
    static readonly int AnimationNameHash_DeckSelectEditOut = Animator.StringToHash("Base Layer.DeckSelectEditOut");

    protected override void Update()
    {
      base.Update();
    }

    protected override void Initialize()
    {
      base.Initialize();

      animator = gameObject.GetComponent<Animator>();

      if (Engine.SceneBase != null)
      {
        Engine.SceneBase.RegisterButton(CloseDeckButton);
        Engine.SceneBase.RegisterButton(BackButton);
      }
    }

    /// <summary>
    /// Exactly one of the two buttons is visible in either state.
    /// </summary>
    public void ShowCloseDeckButton()
    {
      CloseDeckButton.gameObject.SetActive(true);
      BackButton.gameObject.SetActive(false);
    }

    public void ShowBackButton()
    {
      CloseDeckButton.gameObject.SetActive(false);
      BackButton.gameObject.SetActive(true);
    }

    public void ShowMenu()
    {
      animator.Play(AnimationNameHash_DeckSelectEditIn);
    }

    public void HideMenu()
    {
      animator.Play(AnimationNameHash_DeckSelectEditOut);
    }

    /// <summary>
    /// Because HideMenu does not deactivate the object, the panel stays active until this is
    /// called.
    /// </summary>
    public void OnHideComplete()
    {
      this.gameObject.SetActive(false);
    }
  }
}
