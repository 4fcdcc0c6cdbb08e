/*
 * Asset exposing its ChallengeData array as BaseData for GetData.
 */
using UnityEngine;

public class SOChallenge : SOBase
{
	public Machikoro.ChallengeData[] Data;
	public override object BaseData {get{ return Data; }}

}
