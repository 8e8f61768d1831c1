using System;
using UnityEngine;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.Util.Logging;

/// <summary>
/// A discovery service that lives in the scene, so it can poll from coroutines. While discovery
/// runs it checks the stored devices every ALIVE_TIMER_FREQ and kills one that sent nothing for
/// longer than its timer, as AbstractDiscoveryService does.
/// </summary>
public class UnityAbstractDiscoveryService : MonoBehaviour
{
	protected static ILogger logger = LoggerFactory.GetLogger("UnityDiscovery");

	private int keepAliveTimer = SettingsManager.MAX_KEEPALIVE_TIMER;
	private int pingAliveTimer = SettingsManager.MAX_ALIVE_TIMER;

	public event DeviceKilledEvent DeviceKilled;

	protected int PingAliveTimer
	{
		get { return pingAliveTimer; }
		set { pingAliveTimer = value; }
	}

	public virtual void StartDiscovery()
	{
		float period = SettingsManager.ALIVE_TIMER_FREQ / 1000f;
		InvokeRepeating("CheckAlive", period, period);
	}

	public virtual void StopDiscovery()
	{
		CancelInvoke("CheckAlive");
	}

	protected void CheckAlive()
	{
		foreach (BMDevice device in DeviceStore.GetInstance().ToList())
		{
			if (!device.GetActive()) continue;
			bool connected = device.GetConnectionState() == ConnectionState.CONNECTED;
			// A device that just connected gets a little time to send first.
			if (connected && (DateTime.Now - device.GetConnectionTime()).TotalMilliseconds < 2000) continue;
			if ((DateTime.Now - device.GetAlive()).TotalMilliseconds > (connected ? keepAliveTimer : pingAliveTimer))
			{
				logger.Debug("No data received from " + device.GetDeviceName());
				KillDevice(device);
				break;
			}
		}
	}

	public virtual void KillDevice(BMDevice device)
	{
		if (DeviceKilled != null) DeviceKilled(device);
	}
}
