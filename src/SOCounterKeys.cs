/*
 * Asset exposing a plain string array as BaseData for GetData.
 */
using UnityEngine;


public class SOCounterKeys : SOBase
{
	public string[] Data;
	public override object BaseData {get{ return Data; }}
}
