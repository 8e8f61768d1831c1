using System.Collections.Generic;
using UnityEngine;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.IO;

public delegate void BMStatusChangeEvent(BMStatusEvent status, TouchDevice device);

/// <summary>
/// The SDK's object in the game's scene: finds phones, connects them and passes on their calls.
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

	public static BMConnection getInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public int DevicesAllowed
	{
		get { return devicesAllowed; }
	}

	/// <summary>
	/// Connects a found device; the devices panel's connect button calls it.
	/// </summary>
	public void ConnectDevice(BMDevice device)
	{
	}

	/// <summary>
	/// Disconnects a device; the devices panel's disconnect and cancel buttons call it.
	/// </summary>
	public void DisconnectDevice(BMDevice device)
	{
	}

	// Joins to the layout and the devices panel (BMConnection.Layout.cs).
	partial void OnDeviceFound(BMDevice device);
	partial void OnDeviceConnected(BMDevice device);
	partial void OnDeviceGone(BMDevice device);

	public void ShowSlotId(short slotId)
	{
	}

	public void SetControlMode(TouchDevice device, ControlMode mode, string currentInput)
	{
		if (device != null) device.SetControlMode(mode, currentInput);
	}

	public void SetTouchInterval(BMDevice device, float interval)
	{
	}

	public void SetLogoVisible(bool visible)
	{
	}
}
