/// <summary>
/// Growth analytics on Android.
/// </summary>
internal class GrowthAnalyticsAndroid : IGrowthAnalytics
{
}
