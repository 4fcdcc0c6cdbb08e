/*
 * Asset exposing its serialized BattleLocalConfig as BaseData for GetData.
 */
using UnityEngine;

public class SOBattleLocalConfig : SOBase
{
	public BattleLocalConfig Data;
	public override object BaseData {get{ return Data; }}
}
