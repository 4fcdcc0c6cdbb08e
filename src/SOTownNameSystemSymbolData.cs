/*
 * Asset exposing its TownSymbolNameData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownNameSystemSymbolData : SOBase
{
	public Machikoro.TownSymbolNameData[] Data;
	public override object BaseData {get{ return Data; }}


}
