/*
 * Asset exposing a single GachaList as BaseData for GetData.
 */
using UnityEngine;

public class SOGachaTutorial : SOBase
{
	public Machikoro.GachaDatabase.GachaList Data;
	public override object BaseData {get{ return Data; }}
}
