namespace TownCreation
{
    /// <summary>
    /// 接続タイプ
    /// </summary>
    public enum EConnectType
    {
        /// <summary>
        /// The name spells out which sides are passable, N S E W, with 1 meaning open; the values
        /// are explicit.
        /// </summary>
        Empty       = 0,    // 配置可能

        N0S0E0W0    = 1,    // 通れない
        N1S1E0W0    = 2,    // 通れる（縦方向）
        N1S0E1W0    = 3,    // 通れる（横方向）

        N0S1E1W1    = 4,    // 通れない
        N1S1E1W1    = 5,    // 通れる（全方向）

        N1S0E0W0    = 6,    // 道の終端
        Rail8Road = 7,  //ぶつかっていいよ　上だけOK
    }
}


namespace TownCreation
{
    /// <summary>
    /// 回転
    /// </summary>
    public enum ERotation
    {
        /// <summary>
        /// Deg0 to Deg270 are 0 to 3, so a value times 90 gives the angle in degrees.
        /// </summary>
        Deg0,       // 0度
        Deg90,      // 90度
        Deg180,     // 180度
        Deg270,     // 270度
    }
}
