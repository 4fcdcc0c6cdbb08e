/*
 * Asset exposing its TalkData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTalkData : SOBase
{
	public Machikoro.TalkData[] Data;
	public override object BaseData {get{ return Data; }}


}
