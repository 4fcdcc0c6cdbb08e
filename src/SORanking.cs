/*
 * Asset exposing its RankingData array as BaseData for GetData.
 */
using UnityEngine;

public class SORanking : SOBase
{
	public Machikoro.RankingData[] Data;
	public override object BaseData {get{ return Data; }}


}
