/*
 * Asset exposing its DiceData array as BaseData for GetData.
 */
using UnityEngine;

public class SODice : SOBase
{
	public Machikoro.DiceData[] Data;
	public override object BaseData {get{ return Data; }}


}
