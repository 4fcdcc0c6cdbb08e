/*
 * Asset exposing its TipsData array as BaseData for GetData.
 */
using UnityEngine;


public class SOTipsData : SOBase
{
	public Tips.TipsData[] Data;
	public override object BaseData {get{ return Data; }}

}
