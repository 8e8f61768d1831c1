// Stand-in for the Google Analytics add-on (Google, IGALogger): the analytics object prints each
// page view and event it receives and keeps them in a list; nothing is sent anywhere.
using System;
using System.Collections.Generic;

public interface IGALogger
{
	void log(string data);
	void logStartRequest(string url);
	void logSuccessfulRequest(string url);
	void logFailedRequest(string url, string error);
}

public class GoogleAnalytics
{
	/// <summary>Every page view and event received, e.g. "pageview MainMenu" or "event Menu UI click".</summary>
	public readonly List<string> Hits = new List<string>();

	public void logPageView(string page)
	{
		Record("pageview " + page);
	}

	public void logPageView(string page, string title)
	{
		Record("pageview " + page + " " + title);
	}

	public void logEvent(string page, string category, string action)
	{
		Record("event " + page + " " + category + " " + action);
	}

	private void Record(string hit)
	{
		Hits.Add(hit);
		Console.WriteLine("[Analytics] " + hit);
	}
}

/// <summary>The game checks analytics for null before each use; the start sets it.</summary>
public static class Google
{
	public static GoogleAnalytics analytics;
}
