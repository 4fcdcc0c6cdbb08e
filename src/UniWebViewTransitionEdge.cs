/// <summary>
/// Web view transition edges: None at 0, then Top, Left, Bottom, Right.
/// </summary>
public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right,
}
