/*
 * Asset exposing its CardCharaAdvanceData array as BaseData for GetData.
 */
using UnityEngine;

public class SOCardCharaAdvanceDataList : SOBase
{
	public Machikoro.CardCharaAdvanceData[] Data;
	public override object BaseData {get{ return Data; }}


}
