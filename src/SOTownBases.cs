/*
 * Asset exposing its TownBaseData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownBases : SOBase
{
	public Machikoro.TownBaseData[] Data;
	public override object BaseData {get{ return Data; }}


}
