// Stand-in for the analytics service: it writes each screen name to standard output.
public class GoogleAnalyticsV3
{
	public static GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	public void LogScreen(string title) { System.Console.WriteLine("Analytics: screen " + title); }
}
