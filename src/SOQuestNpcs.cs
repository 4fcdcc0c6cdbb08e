/*
 * Asset exposing its QuestNpc array as BaseData for GetData.
 */
using UnityEngine;

public class SOQuestNpcs : SOBase
{
	public Machikoro.QuestNpc[] Data;
	public override object BaseData {get{ return Data; }}


}
