/*
 * Asset exposing its serialized BattleConfig as BaseData for GetData.
 */
using UnityEngine;

public class SOBattleConfig : SOBase
{
	public BattleConfig Data;
	public override object BaseData {get{ return Data; }}
}
