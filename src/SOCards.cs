/*
 * Asset exposing its CardData array as BaseData for GetData.
 */
using UnityEngine;

public class SOCards : SOBase
{
	public Machikoro.CardData[] Data;
	public override object BaseData {get{ return Data; }}


}
