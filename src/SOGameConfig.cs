/*
 * Asset exposing its serialized GameConfig as BaseData for GetData.
 */
using UnityEngine;

public class SOGameConfig : SOBase
{
	public Machikoro.GameConfig Data;
	public override object BaseData {get{ return Data; }}

}
