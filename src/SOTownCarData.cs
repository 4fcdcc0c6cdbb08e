/*
 * Asset exposing its TownNpcData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownCarData : SOBase
{
	public Machikoro.TownNpcData[] Data;
	public override object BaseData {get{ return Data; }}


}
