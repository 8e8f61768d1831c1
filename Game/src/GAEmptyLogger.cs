/// <summary>
/// Implements IGALogger with methods that discard every message and request event.
/// </summary>
public class GAEmptyLogger : IGALogger
{
	public void log(string data)
	{}
	public void logStartRequest(string url)
	{}
	public void logSuccessfulRequest(string url)
	{}
	public void logFailedRequest(string url, string error)
	{}
}
