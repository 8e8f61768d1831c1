using UnityEngine;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.Utility;

/// <summary>
/// BMConnection's side of the controller layout and the devices panel.
/// </summary>
public partial class BMConnection
{
	/// <summary>
	/// The byte set id of the layout XML sent over the device's ByteChannel.
	/// </summary>
	private const string layoutSetId = "layout";
	private const int layoutChunkSize = 1024;

	partial void OnDeviceFound(BMDevice device)
	{
		if (DeviceLabel.deviceList == null) return;
		RemoveLabel(device);
		DeviceLabel.deviceList.Add(new DeviceLabel(device));
	}

	partial void OnDeviceConnected(BMDevice device)
	{
		GetByteChannel(device);
	}

	partial void OnDeviceGone(BMDevice device)
	{
		if (BMControlScheme.Instance) BMControlScheme.Instance.RemoveLayoutForDevice(device);
		if (DeviceLabel.deviceList != null) RemoveLabel(device);
	}

	private void RemoveLabel(BMDevice device)
	{
		DeviceLabel.deviceList.RemoveAll(label => label.device.GetDeviceId() == device.GetDeviceId());
	}

	/// <summary>
	/// Discovery has started (OnEnable): the devices panel shows, where the player connects the
	/// phones found.
	/// </summary>
	void Start()
	{
		if (BMDevicesAvailable.Instance) BMDevicesAvailable.Instance.show(this, false, "");
	}

	/// <summary>
	/// Called by the phone once connected, with its id and screen size: creates the phone's layout
	/// for that size and sends the full scheme XML.
	/// </summary>
	public void RequestXML(string deviceId, int width, int height)
	{
		BMControlScheme scheme = BMControlScheme.Instance;
		BMDevice device = DeviceStore.GetInstance().GetDevice(deviceId);
		if (!scheme || device == null) return;

		scheme.EnsureDefaultResolution(new Texture2D(64, 64), new Texture2D(64, 64));
		scheme.CreateLayoutForDevice(device, width, height);
		GetByteChannel(device).SendBytes(device, layoutSetId, scheme.GetXmlForDevice(device), layoutChunkSize);
	}

	/// <summary>
	/// Sends a device's changed layout; the game calls it after changing the layout's display objects.
	/// </summary>
	public void UpdateLayout(BMDevice device)
	{
		if (!BMControlScheme.Instance) return;
		byte[] xml = BMControlScheme.Instance.GetUpdateXmlForDevice(device);
		if (xml != null) GetByteChannel(device).SendBytes(device, layoutSetId, xml, layoutChunkSize);
	}

	private ByteChannel GetByteChannel(BMDevice device)
	{
		AbstractDevice d = (AbstractDevice)device;
		ByteChannel channel = d.GetChannel(5) as ByteChannel;
		if (channel == null)
		{
			channel = new ByteChannel();
			d.AddChannel(channel);
		}
		return channel;
	}
}
