using System;
using System.Collections.Generic;
using UnityEngine;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.IO;

public delegate void BMStatusChangeEvent(BMStatusEvent status, TouchDevice device);

/// <summary>
/// The SDK's object in the game's scene: finds phones, connects them and passes on their calls.
/// Every device event reaches the game on the main loop, from the UnityMessengerService it adds to
/// its object.
/// </summary>
public partial class BMConnection : MonoBehaviour
{
	private static BMConnection instance;

	/// <summary>
	/// The connected controllers.
	/// </summary>
	public static List<BMDevice> ControllerDevices = new List<BMDevice>();

	public int devicesAllowed = 2;

	public event BMStatusChangeEvent BMStatusChange;
	public event DeviceConnectionStateEvent DeviceStateChange;

	private NetConnectionManager connectionManager = new NetConnectionManager();
	private AbstractDiscoveryService discovery;
	private UnityWebDiscoveryService webDiscovery;
	private bool logoVisible = true;

	public static BMConnection getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		gameObject.AddComponent<UnityMessengerService>();
		DeviceManager.GetInstance().LocalDevice = new UnityDevice("Host", Guid.NewGuid().ToString());
	}

	void OnEnable()
	{
		connectionManager.DeviceStateChange += OnConnectionStateChange;
		if (SettingsManager.DISCOVERY == DiscoveryKind.Web)
		{
			UnityWebDiscoveryService.HostURL = "http://" + SettingsManager.GetRegistryURL() + ":8080/bmregistry/BMRegistry";
			webDiscovery = gameObject.AddComponent<UnityWebDiscoveryService>();
			webDiscovery.DiscoveryComplete += OnWebDevicesFound;
			webDiscovery.DeviceKilled += DeviceManager.GetInstance().KillDevice;
			webDiscovery.StartDiscovery();
			return;
		}
		discovery = CreateDiscovery();
		discovery.DeviceAdded += OnDeviceAdded;
		discovery.DeviceKilled += DeviceManager.GetInstance().KillDevice;
		discovery.StartDiscovery();
	}

	/// <summary>
	/// Stops discovery and closes every device's connection and socket; events still queued are
	/// not passed on.
	/// </summary>
	void OnDisable()
	{
		connectionManager.DeviceStateChange -= OnConnectionStateChange;
		if (discovery != null) discovery.DeviceAdded -= OnDeviceAdded;
		if (webDiscovery != null) Destroy(webDiscovery);
		else discovery.Dispose();
		foreach (BMDevice device in DeviceStore.GetInstance().ToList())
		{
			AbstractNetConnection connection = device.GetConnection() as AbstractNetConnection;
			if (connection != null) connection.Dispose();
		}
		((DeviceStore)DeviceStore.GetInstance()).Dispose();
		ControllerDevices.Clear();
	}

	/// <summary>
	/// The one place that picks how devices are found (SettingsManager.DISCOVERY).
	/// </summary>
	private AbstractDiscoveryService CreateDiscovery()
	{
		switch (SettingsManager.DISCOVERY)
		{
			case DiscoveryKind.Socket:
				BMAddress registry = SocketDiscoveryService.RegistryServiceAddress;
				SocketDiscoveryService.RegistryServiceAddress = new BMAddress(SettingsManager.GetRegistryURL(), registry.unreliablePort, registry.reliablePort);
				return new SocketDiscoveryService(DeviceManager.GetInstance().LocalDevice);
			case DiscoveryKind.UDP:
			default:
				return new UDPDiscoveryService(SettingsManager.UNRELIABLE_PORT, SettingsManager.RELIABLE_PORT);
		}
	}

	public int DevicesAllowed
	{
		get { return devicesAllowed; }
	}

	/// <summary>
	/// Each web poll lists the phones anew: the ones not stored yet are found, and the stored ones
	/// still only available that are no longer listed are killed.
	/// </summary>
	private void OnWebDevicesFound(List<BMDevice> devices)
	{
		foreach (BMDevice device in devices)
		{
			if (DeviceStore.GetInstance().ContainsDevice(device.GetDeviceId())) continue;
			DeviceStore.GetInstance().AddDevice(device);
			OnDeviceAdded(device);
		}
		foreach (BMDevice stored in DeviceStore.GetInstance().ToList())
		{
			if (stored.GetConnectionState() == ConnectionState.AVAILABLE && !devices.Exists(d => d.GetDeviceId() == stored.GetDeviceId())) DeviceManager.GetInstance().KillDevice(stored);
		}
	}

	/// <summary>
	/// A device found gets its own connection.
	/// </summary>
	private void OnDeviceAdded(BMDevice device)
	{
		// The socket registry adds a stored device again on each connect request; it keeps its connection.
		if (device.GetConnectionState() == ConnectionState.DISCONNECTED || device.GetConnection() != null) return;
		((AbstractDevice)device).SetConnection(new SocketNetConnection(connectionManager, device));
		connectionManager.AddConnection(device.GetConnection());
		OnDeviceFound(device);
	}

	private void OnConnectionStateChange(INetConnection connection, BMDevice device, ConnectionState from, ConnectionState to)
	{
		if (to == ConnectionState.CONNECTED)
		{
			ControllerDevices.Add(device);
			SendLogoVisible(device);
			OnDeviceConnected(device);
		}
		else if (to == ConnectionState.DISCONNECTED)
		{
			ControllerDevices.Remove(device);
			OnDeviceGone(device);
		}
		if (DeviceStateChange != null) DeviceStateChange(connection, device, from, to);
	}

	/// <summary>
	/// Connects a found device; the devices panel's connect button calls it.
	/// </summary>
	public void ConnectDevice(BMDevice device)
	{
		if (device.GetConnectionState() == ConnectionState.AVAILABLE) connectionManager.ConnectDevice(device);
	}

	/// <summary>
	/// Disconnects a device; the devices panel's disconnect and cancel buttons call it.
	/// </summary>
	public void DisconnectDevice(BMDevice device)
	{
		connectionManager.DisconnectDevice(device);
	}

	// Joins to the layout and the devices panel (BMConnection.Layout.cs).
	partial void OnDeviceFound(BMDevice device);
	partial void OnDeviceConnected(BMDevice device);
	partial void OnDeviceGone(BMDevice device);

	/// <summary>
	/// Shows the slot the registry gave this host, where the player sees it.
	/// </summary>
	public void ShowSlotId(short slotId)
	{
		BMNotification.Show("Slot " + slotId, BMNotificationType.INFO);
	}

	public void SetControlMode(TouchDevice device, ControlMode mode, string currentInput)
	{
		if (device != null) device.SetControlMode(mode, currentInput);
	}

	/// <summary>
	/// How often, in seconds, the phone sends its touches.
	/// </summary>
	public void SetTouchInterval(BMDevice device, float interval)
	{
		TouchDevice touchDevice = device as TouchDevice;
		if (touchDevice != null) touchDevice.SendMessage("setTouchInterval", interval);
	}

	/// <summary>
	/// Shows or hides the logo on the phones: those connected now and those that connect later.
	/// </summary>
	public void SetLogoVisible(bool visible)
	{
		logoVisible = visible;
		foreach (BMDevice device in ControllerDevices) SendLogoVisible(device);
	}

	private void SendLogoVisible(BMDevice device)
	{
		TouchDevice touchDevice = device as TouchDevice;
		if (touchDevice != null) touchDevice.SendMessage("setLogoVisible", logoVisible);
	}

	//
	// The phone's calls that Responder routes here; SocketNetConnection.PacketDevice is the caller.
	//

	/// <summary>
	/// The phone's app is being closed: the game hears it suspended, and the device goes.
	/// </summary>
	public void onKillEvent()
	{
		BMDevice device = SocketNetConnection.PacketDevice;
		RaiseStatusChange(BMStatusEvent.APPLICATION_SUSPENDED);
		DeviceManager.GetInstance().KillDevice(device);
	}

	/// <summary>
	/// The phone's app went to the background: the game loses its focus.
	/// </summary>
	public void bmPause()
	{
		RaiseStatusChange(BMStatusEvent.LOSS_OF_FOCUS);
	}

	/// <summary>
	/// The phone's app is back in front and asks for the game's data: the game regains its focus.
	/// </summary>
	public void RequestData()
	{
		RaiseStatusChange(BMStatusEvent.FOCUS_REGAIN);
	}

	/// <summary>
	/// The slot (portal) the registry gave this host.
	/// </summary>
	public short GetPortalId()
	{
		return SocketDiscoveryService.slotId;
	}

	/// <summary>
	/// The phone parsed the game's control scheme, which now overrides its own controls: the game
	/// takes the device's calls (ObtaNoMessageHandler sets itself as the MessageHandler's Client).
	/// </summary>
	public void onControlSchemeParsed()
	{
		RaiseStatusChange(BMStatusEvent.CONFIGURATION_OVERRIDE);
	}

	private void RaiseStatusChange(BMStatusEvent status)
	{
		if (BMStatusChange != null) BMStatusChange(status, SocketNetConnection.PacketDevice as TouchDevice);
	}
}
