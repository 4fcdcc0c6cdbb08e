/*
 * Asset exposing its TownBuildingData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownBuildingData : SOBase
{
	public Machikoro.TownBuildingData[] Data;
	public override object BaseData {get{ return Data; }}


}
