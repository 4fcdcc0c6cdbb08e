/*
 * Asset exposing its MiscItemData array as BaseData for GetData.
 */
using UnityEngine;

public class SOItems : SOBase
{
	public Machikoro.MiscItemData[] Data;
	public override object BaseData {get{ return Data; }}


}
