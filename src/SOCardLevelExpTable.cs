/*
 * Asset exposing its CardLevelExpList array as BaseData for GetData.
 */
using UnityEngine;

public class SOCardLevelExpTable : SOBase
{
	public Machikoro.CardLevelExpList[] Data;
	public override object BaseData {get{ return Data; }}


}
