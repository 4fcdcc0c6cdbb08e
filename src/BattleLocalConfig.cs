/*
 * Serializable client-side timing values, mostly in seconds with defaults. ReplayTimeScale lists
 * the speed multipliers 1, 2 and 4.
 */
using System;

[Serializable]
public class BattleLocalConfig
{
    public float StartCutTime = 2.0f;
    public float DiceValueTime = 2.0f;
    public float CardEffectWaitTime = 1.0f;         ///< カードエフェクト間の時間.

    public float MedalEffectLifeTime = 2.0f;        ///< ベース時間（再生速度が上がるとメダルが飛ぶ速度も上がるので最小100msくらい必要）.
    public float MedalEffectPlayingTimePerPoint = 0.00125f; ///< メダルエフェクトの再生にかかる時間 ※浮動小数点の精度で100%上振れる可能性があるのでなるべく大きく.
    public float MedalEffectDelayTime;
    public float MedalEffectTimeMin = 1.0f / 16.0f; ///< メダルエフェクト再生時間の最小値.
    public float MedalEffectTimeMax = 2.0f;         ///< メダルエフェクト再生時間の最大値.
	public float[] ReplayTimeScale = { 1.0f, 2.0f, 4.0f};
}
