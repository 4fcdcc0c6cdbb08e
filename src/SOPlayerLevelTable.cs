/*
 * Asset exposing its PlayerLevelData array as BaseData for GetData.
 */
using UnityEngine;

public class SOPlayerLevelTable : SOBase
{
	public Machikoro.PlayerLevelData[] Data;
	public override object BaseData {get{ return Data; }}


}
