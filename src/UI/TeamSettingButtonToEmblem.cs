/*
 * A setting button that also shows a team emblem, built from a prefab when the button wakes.
 */
using UnityEngine;

namespace UI
{
    public class TeamSettingButtonToEmblem : TeamSettingButton 
    {
        [SerializeField]
        GameObject emblemRoot;
        [SerializeField]
        GameObject emblemPrefab;
        TeamEmblem emblem = null;

        void Awake()
        {
            // SetEmblemInfo does nothing unless both fields are assigned here and the emblem was
            // created.
            if (emblemRoot != null && emblemPrefab != null)
            {
                var emblemObj = InstantiatePrefab(emblemPrefab, emblemRoot);
                emblemObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                emblem = emblemObj.GetComponent<TeamEmblem>();
            }
        }

        public void SetEmblemInfo(int iconId, int bgId, int frameId)
        {
            if (emblem != null)
            {
                emblem.UpdateData(iconId, bgId, frameId);
            }
        }
    }
}
