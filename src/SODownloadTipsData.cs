/*
 * Asset exposing its DownloadTipsData array as BaseData for GetData.
 */
using UnityEngine;


public class SODownloadTipsData : SOBase
{
	public Tips.DownloadTipsData[] Data;
	public override object BaseData {get{ return Data; }}
}
