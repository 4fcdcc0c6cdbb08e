/*
 * Asset exposing its TextTable.TextPair array as BaseData for GetData.
 */
using UnityEngine;

public class SOTextTable : SOBase
{
	public TextTable.TextPair[] Data;

	public override object BaseData {get{ return Data; }}
}
