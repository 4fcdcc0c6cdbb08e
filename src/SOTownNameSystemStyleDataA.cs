/*
 * Asset exposing its TownStyleData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownNameSystemStyleDataA : SOBase
{
	public Machikoro.TownStyleData[] Data;
	public override object BaseData {get{ return Data; }}


}
