/*
 * Asset exposing its CarData array as BaseData for GetData.
 */
using UnityEngine;

public class SOTownCars : SOBase
{
	public Machikoro.CarData[] Data;
	public override object BaseData {get{ return Data; }}


}
