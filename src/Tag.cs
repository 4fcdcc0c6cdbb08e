/// <summary>
/// タグに関する定数が記述されているクラス.
/// </summary>
public static class Tag {
	/// <summary>
	/// Each property returns the same literal on every call, so these act as read-only tag name
	/// constants that code cannot reassign.
	/// </summary>
	public static string MainCamera { get { return "MainCamera"; } }
    public static string UiCamera { get { return "UiCamera"; } }
	public static string TransitionCanvas { get { return "TransitionCanvas"; } }
	public static string SceneRoot { get { return "SceneRoot"; } }
    public static string Island { get { return "Island"; } }
    public static string DebugLog { get { return "DebugLog"; } }
}
