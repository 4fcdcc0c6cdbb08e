/*
 * Asset exposing its TeamEmblemDataBase array as BaseData for GetData.
 */
using UnityEngine;

public class SOTeamEmblemIcon : SOBase
{
	public Machikoro.TeamEmblemDataBase[] Data;
	public override object BaseData {get{ return Data; }}


}
