using System;

/// <summary>
/// The SDK's settings: the app's ids, versions, timer periods (milliseconds), ports and the
/// registry's address.
/// </summary>
public static class SettingsManager
{
	public static Version VERSION = new Version(1, 1, 0);
	public static Version REQUIRED_VERSION = new Version(1, 0, 0);
	public static Version DISCOVERY_VERSION = new Version(1, 0, 0);

	public static string UID = "";
	public static string SFCUID = "";
	public static bool isValviRoControlled = false;
	public static bool isEvteBex = false;

	public static int ALIVE_TIMER_FREQ = 1000;
	public static int MAX_ALIVE_TIMER = 5000;
	public static int MAX_KEEPALIVE_TIMER = 5000;
	public static int PING_TIMER_FREQ = 1000;

	public static int UNRELIABLE_PORT = 9050;
	public static int RELIABLE_PORT = 9051;

	public static string RegistryURL = "127.0.0.1";

	public static string GetRegistryURL()
	{
		return RegistryURL;
	}

	public static void SetRequiredVersion(Version version)
	{
		REQUIRED_VERSION = version;
	}
}
