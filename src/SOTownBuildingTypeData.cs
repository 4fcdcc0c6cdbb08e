/*
 * Asset exposing its TownBuildingTypeData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownBuildingTypeData : SOBase
{
	public Machikoro.TownBuildingTypeData[] Data;
	public override object BaseData {get{ return Data; }}


}
