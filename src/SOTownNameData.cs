/*
 * Asset exposing its TownNameData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownNameData : SOBase
{
	public Machikoro.TownNameData[] Data;
	public override object BaseData {get{ return Data; }}
}
