/*
 * Asset exposing its CardEffectData array as BaseData for GetData.
 */
using UnityEngine;

public class SOCardBattleEffectTable : SOBase
{
	public Machikoro.CardEffectData[] Data;
	public override object BaseData {get{ return Data; }}


}
