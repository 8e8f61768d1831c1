using UnityEngine;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.Util.Logging;

/// <summary>
/// A discovery service that lives in the scene, so it can poll from coroutines.
/// </summary>
public class UnityAbstractDiscoveryService : MonoBehaviour
{
	protected static ILogger logger = LoggerFactory.GetLogger("UnityDiscovery");

	private int pingAliveTimer = SettingsManager.MAX_ALIVE_TIMER;

	public event DeviceKilledEvent DeviceKilled;

	public UnityAbstractDiscoveryService()
	{
	}

	protected int PingAliveTimer
	{
		get { return pingAliveTimer; }
		set { pingAliveTimer = value; }
	}

	public virtual void StartDiscovery()
	{
	}

	public virtual void StopDiscovery()
	{
	}

	public virtual void KillDevice(BMDevice device)
	{
		if (DeviceKilled != null) DeviceKilled(device);
	}
}
