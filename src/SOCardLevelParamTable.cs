/*
 * Asset exposing its CardLevelTypeParam array as BaseData for GetData.
 */
using UnityEngine;

public class SOCardLevelParamTable : SOBase
{
	public Machikoro.CardLevelTypeParam[] Data;
	public override object BaseData {get{ return Data; }}


}
