/*
 * Asset exposing its TeamEmblemDataBase array as BaseData for GetData.
 */
using UnityEngine;

public class SOTeamEmblemBG : SOBase
{
	public Machikoro.TeamEmblemDataBase[] Data;
	public override object BaseData {get{ return Data; }}

}
