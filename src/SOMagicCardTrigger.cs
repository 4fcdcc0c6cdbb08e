/*
 * Asset exposing its MagicCardTriggerData array as BaseData for GetData.
 */
using UnityEngine;

public class SOMagicCardTrigger : SOBase
{
	public Machikoro.MagicCardTriggerData[] Data;
	public override object BaseData {get{ return Data; }}


}
