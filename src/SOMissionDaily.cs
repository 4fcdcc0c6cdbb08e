/*
 * Asset exposing its MissionData array as BaseData for GetData.
 */
using UnityEngine;

public class SOMissionDaily : SOBase
{
	public Machikoro.MissionData[] Data;
	public override object BaseData {get{ return Data; }}


}
