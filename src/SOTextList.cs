/*
 * Asset exposing its TextList.TextPair array as BaseData for GetData.
 */
using UnityEngine;

public class SOTextList : SOBase
{
	public TextList.TextPair[] Data;

	public override object BaseData {get{ return Data; }}


}
