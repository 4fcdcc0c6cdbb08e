/*
 * Master data delivered by the server: review points, dynamic config, an Android list and quality
 * info. Field names are capitalized, and JSON keys map to them by exact name.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// サーバーから配信するマスター
	/// </summary>
	[Serializable]
	public class DeliveredMasterModel
	{
		public ReviewPointModel[] ReviewPoints;
		public DynamicConfig DynamicConfig;
		public AndroidInfo[] AndroidList;
		public QualityInfo[] QualityInfo;
	}
}
