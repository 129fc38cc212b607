// The game's own analytics events, sent through AnalyticsManager.
public static class Analytics
{
	public const string kEvConfigUpdated = "Config:Updated";

	public static void LogEvent(string eventName)
	{
		AnalyticsManager.SendGameAnalyticEvent(eventName);
	}
}
