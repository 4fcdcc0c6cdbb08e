/*
 * Asset exposing its FlagData array as BaseData for GetData.
 */
using UnityEngine;

public class SOFlags : SOBase
{
	public Machikoro.FlagData[] Data;
	public override object BaseData {get{ return Data; }}


}
