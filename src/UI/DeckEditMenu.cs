/*
 * Drives the deck edit panel. It registers its three buttons with the scene when one exists,
 * switches between the add-building and remove-building buttons, and plays the panel's in and out
 * animations. Hiding takes two steps: HideMenu only starts the out animation, and OnHideComplete
 * later deactivates the panel's object. The panel stays active until OnHideComplete is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class DeckEditMenu : EngineInitializeBehaviour
  {
    public ButtonBase EditEndButton;
    public ButtonBase AddBuildingButton;
    public ButtonBase RemoveBuildingButton;

    /// <summary>
    /// Fetched in Initialize, so ShowMenu and HideMenu depend on Initialize having run first.
    /// </summary>
    Animator animator;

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

      // Without a scene base the buttons are never registered with it, but the panel still works
      // in every other way.
      if (Engine.SceneBase != null)
      {
        Engine.SceneBase.RegisterButton(EditEndButton);
        Engine.SceneBase.RegisterButton(AddBuildingButton);
        Engine.SceneBase.RegisterButton(RemoveBuildingButton);
      }
    }

    /// <summary>
    /// EditEndButton is never hidden, so it stays visible in all three Show states.
    /// </summary>
    public void ShowNone()
    {
      AddBuildingButton.gameObject.SetActive(false);
      RemoveBuildingButton.gameObject.SetActive(false);
    }

    public void ShowAddBuilding()
    {
      AddBuildingButton.gameObject.SetActive(true);
      RemoveBuildingButton.gameObject.SetActive(false);
    }

    public void ShowRemoveBuilding()
    {
      AddBuildingButton.gameObject.SetActive(false);
      RemoveBuildingButton.gameObject.SetActive(true);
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
    /// Playing the out animation alone leaves the object active; this step is what actually hides
    /// it.
    /// </summary>
    public void OnHideComplete()
    {
      this.gameObject.SetActive(false);
    }
  }
}
