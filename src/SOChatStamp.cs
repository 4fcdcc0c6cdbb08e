/*
 * Asset exposing its ChatStampData array as BaseData for GetData.
 */
using UnityEngine;

public	class SOChatStamp : SOBase
{
	public Machikoro.ChatStampData[] Data;
	public override object BaseData {get{ return Data; }}


}
