/*
 * Shows and hides the title menu object, and toggles the restore-account input button each time
 * the menu is shown.
 */
using UnityEngine;
using UI;

/// <summary>
/// タイトル画面のメニューコンポーネント
/// </summary>
public class TitleMenu : EngineBehaviour {

    private UI.ButtonBase button;
    public UI.ButtonBase InputCodeButton;

    void Awake() {
        button = GetComponentInChildren<UI.ButtonBase>();
    }

    // Use this for initialization
    void Start() {
    }

    public void ShowMenu(bool showsAccountRestoreButton) {
        gameObject.SetActive(true);
        SetShowsRestoreAccountButton(showsAccountRestoreButton);
    }

    public void HideMenu() {
        gameObject.SetActive(false);
    }

    public void SetShowsRestoreAccountButton(bool shows) {
        // InputCodeButton must be assigned in the scene, since it is dereferenced without a null
        // check.
        InputCodeButton.gameObject.SetActive(shows);
    }
}
