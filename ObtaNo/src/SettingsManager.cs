using System;

/// <summary>
/// How BMConnection finds devices (SettingsManager.DISCOVERY).
/// </summary>
public enum DiscoveryKind
{
	/// <summary>
	/// Phones ping the host's unreliable port (UDPDiscoveryService).
	/// </summary>
	UDP,
	/// <summary>
	/// The host registers with the socket registry at RegistryURL, which passes it the phones'
	/// connect requests (SocketDiscoveryService).
	/// </summary>
	Socket,
	/// <summary>
	/// The host polls the web registry at RegistryURL for the phones listed under UID
	/// (UnityWebDiscoveryService).
	/// </summary>
	Web
}

/// <summary>
/// The SDK's settings: the app's ids, versions, timer periods (milliseconds), ports and the
/// registry's address.
/// </summary>
public static class SettingsManager
{
	public static Version VERSION = new Version(1, 1, 0);
	/// <summary>
	/// The oldest phone app version the host connects to (SetRequiredVersion).
	/// </summary>
	public static Version REQUIRED_VERSION = new Version(1, 0, 0);
	public static Version DISCOVERY_VERSION = new Version(1, 0, 0);

	/// <summary>
	/// The app's id: phones ping with it, and pings with another id are ignored.
	/// </summary>
	public static string UID = "";
	public static string SFCUID = "";
	public static bool isValviRoControlled = false;
	public static bool isEvteBex = false;

	public static int ALIVE_TIMER_FREQ = 1000;
	public static int MAX_ALIVE_TIMER = 5000;
	public static int MAX_KEEPALIVE_TIMER = 5000;
	public static int PING_TIMER_FREQ = 1000;

	/// <summary>
	/// The host's ports: discovery pings and unreliable packets arrive on UNRELIABLE_PORT.
	/// </summary>
	public static int UNRELIABLE_PORT = 9050;
	public static int RELIABLE_PORT = 9051;
	/// <summary>
	/// The address a socket bound to IPAddress.Any listens on.
	/// </summary>
	public static string BIND_ADDRESS = "127.0.0.1";

	public static DiscoveryKind DISCOVERY = DiscoveryKind.UDP;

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
