/*
 * Asset exposing its CardCategorySortKey array as BaseData for GetData.
 */
using UnityEngine;

public class SOCardCategorySortKey : SOBase
{
	public Machikoro.CardCategorySortKey[] Data;
	public override object BaseData {get{ return Data; }}


}
