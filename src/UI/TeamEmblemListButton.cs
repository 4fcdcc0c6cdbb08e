/*
 * Displays one emblem row. Awake instantiates the emblem prefab under EmblemRoot, centres it and
 * keeps its TeamEmblem, and SetInfo pushes a view model's emblem data, new marker and selected
 * state onto it.
 */
using Machikoro;
using UnityEngine;

namespace UI {
public class TeamEmblemListButton : EngineBehaviour {
    public GameObject EmblemRoot;
    public GameObject EmblemPrefab;
    public GameObject NewIconRoot;
    public ButtonBase Button;
    public TeamEmblemViewModel TeamEmblemData { get; private set; }

    private TeamEmblem emblem;

    private void Awake() {
        GameObject emblemObject = InstantiatePrefab(EmblemPrefab, EmblemRoot);
        emblemObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        emblem = emblemObject.GetComponent<TeamEmblem>();
    }

    public void SetInfo(TeamEmblemViewModel data) {
        // TeamEmblemData is stored even when null, so it always holds the last value passed in,
        // while a null model leaves the visuals as they were.
        TeamEmblemData = data;
        if (data == null) {
            return;
        }

        if (emblem != null) {
            emblem.UpdateData(data.Data);
        }

        if (NewIconRoot != null) {
            NewIconRoot.SetActive(data.IsNew);
        }

        SetSelectButton(data.IsSelect);
    }

    public void SetSelectButton(bool isSelect) {
        if (Button != null) {
            Button.SetSelected(isSelect);
        }
    }
}

}
