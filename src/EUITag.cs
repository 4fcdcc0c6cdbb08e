public enum EUITag
{
    /// <summary>
    /// UI階層のマスク追加用
    /// </summary>
    Common_UI = 10,

    /// <summary>
    /// 待機エフェクト・ローディングなど、常に存在しているUI用
    /// </summary>
    Common_Ovarlay_UI = 15,

    /// <summary>
    /// ソート画面などのUI階層
    /// </summary>
    Sort_Window = 20,

    /// <summary>
    /// カード詳細表示などのUI階層
    /// </summary>
    Building_Detail = 25,

    /// <summary>
    /// 値変更表示のような拡張UI階層
    /// </summary>
    PopUP_Window_Below = 29,
    /// <summary>
    /// PopUP_Window_Below (29), PopUp_Window (30) and PopUp_Window_Error (31) are consecutive, so a
    /// new tag between them needs a value not already used.
    /// </summary>
    PopUp_Window = 30,
    PopUp_Window_Error = 31,

    /// <summary>
    /// 全てのUIを非表示にする
    /// </summary>
    All = 10000,
}
