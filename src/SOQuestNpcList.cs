/*
 * Asset exposing its QuestNpcIdList array as BaseData for GetData.
 */
using UnityEngine;

public class SOQuestNpcList : SOBase
{
	public Machikoro.QuestNpcIdList[] Data;
	public override object BaseData {get{ return Data; }}


}
