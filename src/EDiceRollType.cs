//========================================
//! ダイスの振り方
public enum EDiceRollType
{
    //! 通常
    Normal,
    //! 奇跡
    Miracle,
}
