/*
 * Asset exposing its GameProgressData array as BaseData for GetData.
 */
using UnityEngine;

public class SOGameProgressData : SOBase
{
	public Machikoro.GameProgressData[] Data;
	public override object BaseData {get{ return Data; }}

}
