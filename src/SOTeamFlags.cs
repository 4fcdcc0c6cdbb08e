/*
 * Asset exposing its TeamFlagData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTeamFlags : SOBase
{
	public Machikoro.TeamFlagData[] Data;
	public override object BaseData {get{ return Data; }}


}
