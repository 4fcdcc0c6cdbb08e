/*
 * Returns a new Android analytics instance on each call.
 */
using UnityEngine;

internal class GrowthAnalyticsFactory
{
	internal static IGrowthAnalytics GenerateInstance()
	{
		return new GrowthAnalyticsAndroid();
	}
}
