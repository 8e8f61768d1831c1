using System;
using ObtaNo.IO;
using ObtaNo.Devices;

/// <summary>
/// A device the SDK knows: a phone, the host or the registry server.
/// </summary>
public interface BMDevice : IDisposable
{
	string GetDeviceId();
	string GetDeviceName();
	DeviceType GetDeviceType();

	bool GetActive();
	DateTime GetAlive();
	void SetAlive(DateTime alive);
	bool GetVisible();

	ConnectionState GetConnectionState();
	void UpdateConnectionState(ConnectionState state);
	DateTime GetConnectionTime();

	INetConnection GetConnection();
	BMSocket GetSocket();

	void CreateChannels(BMAddress address);
	void SetAddress(BMAddress address);

	void Send(Packet packet);
	void Send(Packet packet, BMDevice toDevice);
	void SendToAddress(Packet packet, BMAddress address);
}

public enum DeviceType
{
	iPhone,
	Android,
	Unity,
	Palm,
	Native
}
