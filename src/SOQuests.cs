/*
 * Asset exposing its QuestData array as BaseData for GetData.
 */
using UnityEngine;

public class SOQuests : SOBase
{

	public Machikoro.QuestData[] Data;
	public override object BaseData {get{ return Data; }}
}
