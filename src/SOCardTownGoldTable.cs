/*
 * Asset exposing its CardTownGoldList array as BaseData for GetData.
 */
using UnityEngine;

public class SOCardTownGoldTable : SOBase
{
	public Machikoro.CardTownGoldList[] Data;
	public override object BaseData {get{ return Data; }}


}
