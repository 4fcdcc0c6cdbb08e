/*
 * Asset exposing its BattleItemData array as BaseData for GetData.
 */
using UnityEngine;

public class SOBattleItem : SOBase
{
	public Machikoro.BattleItemData[] Data;
	public override object BaseData {get{ return Data; }}

}
