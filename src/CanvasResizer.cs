/*
 * Turns the Canvas on this object into a world-space canvas drawn by the engine's UI camera. It
 * stacks the canvas by UiLayer and sizes it to the virtual game resolution.
 */
using UnityEngine;

public class CanvasResizer : EngineBehaviour
{
    private RectTransform rectTransform;
    private Canvas canvas;

    public UiLayer UiLayer = UiLayer.Base;
    /// <summary>
    /// LayerOffset changes only the z depth and OrderInLayerOffset only the sortingOrder.
    /// </summary>
    public int LayerOffset;
    public int OrderInLayerOffset;

    private bool isTransitionCanvas;

    void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
        canvas = gameObject.GetComponent<Canvas>();
        isTransitionCanvas = (gameObject.tag == Tag.TransitionCanvas);
    }

    void Start()
    {
        updateCamera();

        canvas.renderMode = RenderMode.WorldSpace;
        RectTransform rt = canvas.GetComponent<RectTransform>();
        Vector3 pos = rt.localPosition;
        // Higher layers move to more negative z. For example, a layer cast to 100 with LayerOffset
        // 5 gives z = -105.
        pos.z = -((int)UiLayer + LayerOffset);
        rt.localPosition = pos;
        canvas.sortingOrder = (int)UiLayer + OrderInLayerOffset;

        UpdateScaler();
    }

    /// <summary>
    /// Reapplies the size on each enable. On first activation this runs after Awake has cached
    /// rectTransform, so the field is set.
    /// </summary>
    void OnEnable()
    {
		UpdateScaler();
    }

    public void UpdateScaler()
    {
        rectTransform.sizeDelta = new Vector2(Engine.ScreenManager.VirtualGameWidth, Engine.ScreenManager.VirtualGameHeight);
    }

    private void updateCamera()
    {
        // Reading Engine.UiCamera requires the Engine instance to exist.
        if (canvas != null) {
            canvas.worldCamera = Engine.UiCamera;
        }
    }
}
