/*
 * Asset exposing its PlayerTitleData array as BaseData for GetData.
 */
using UnityEngine;

public	class SOPlayerTitle : SOBase
{
	public Machikoro.PlayerTitleData[] Data;
	public override object BaseData {get{ return Data; }}


}
