/*
 * On Start, zeroes the RectTransform sizeDelta so the rect takes its size from its anchors alone.
 */
using UnityEngine;

public class CanvasAdjuster : EngineBehaviour
{
    private RectTransform rectTransform;

    void Start()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.sizeDelta = Vector2.zero;
    }
}
