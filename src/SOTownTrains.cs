/*
 * Asset exposing its TrainData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownTrains : SOBase
{
	public Machikoro.TrainData[] Data;
	public override object BaseData {get{ return Data; }}

}
