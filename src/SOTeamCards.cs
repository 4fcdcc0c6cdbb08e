/*
 * Asset exposing its TeamCard array as BaseData for GetData.
 */
using UnityEngine;

public class SOTeamCards : SOBase
{
	public Machikoro.TeamCard[] Data;
	public override object BaseData {get{ return Data; }}


}
