/// <summary>
/// Growth analytics of one platform, made by GrowthAnalyticsFactory.
/// </summary>
internal interface IGrowthAnalytics
{
}
