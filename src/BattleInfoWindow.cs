/*
 * Shows and hides a battle info panel that carries one line of text. The isShowing flag guards
 * both transitions, so a repeated show or hide call does not restart the Animator state.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleInfoWindow : EngineBehaviour
{
    public GameObject Root;
    public Animator Animation;
    public Text TextField;

    private static readonly int AnimationNameHash_BattleInfoWindowIn = Animator.StringToHash("Base Layer.BattleInfoWindowIn");
    private static readonly int AnimationNameHash_BattleInfoWindowOut = Animator.StringToHash("Base Layer.BattleInfoWindowOut");

    private bool isShowing;
    public bool IsShowing { get { return isShowing; } }

    public void ShowMenu()
    {
        // A second ShowMenu while the panel is already showing returns early, before the
        // in-animation is replayed.
        if (isShowing)
        {
            return;
        }

        Root.SetActive(true);
        isShowing = true;

        Animation.Play(AnimationNameHash_BattleInfoWindowIn);
    }

    public void HideMenu()
    {
        if (!isShowing)
        {
            return;
        }

        // HideMenu does not deactivate Root. It only clears the flag and plays the out state.
        isShowing = false;

        Animation.Play(AnimationNameHash_BattleInfoWindowOut);
    }

    public void SetText(string text)
    {
        TextField.text = text;
    }
}
