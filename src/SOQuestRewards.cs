/*
 * Asset exposing its QuestRewardData array as BaseData for GetData.
 */
using UnityEngine;

public class SOQuestRewards : SOBase
{
	public Machikoro.QuestRewardData[] Data;
	public override object BaseData {get{ return Data; }}


}
