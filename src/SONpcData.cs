/*
 * Asset exposing its NpcData array as BaseData for GetData.
 */
using UnityEngine;

public class SONpcData : SOBase
{
	public Machikoro.NpcData[] Data;
	public override object BaseData {get{ return Data; }}


}
