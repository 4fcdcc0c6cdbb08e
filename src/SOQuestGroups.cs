/*
 * Asset exposing its QuestGroupData array as BaseData for GetData.
 */
using UnityEngine;

public class SOQuestGroups : SOBase
{

	public Machikoro.QuestGroupData[] Data;
	public override object BaseData {get{ return Data; }}


}
