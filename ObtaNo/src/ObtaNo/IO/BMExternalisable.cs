using ObtaNo.Devices;

namespace ObtaNo.IO
{
	/// <summary>
	/// An object that writes itself to a BMStream and reads itself back in the same order.
	/// </summary>
	public interface BMExternalisable
	{
		void WriteExternal(BMStream output);
		void ReadExternal(BMStream input);
	}

	public enum ConnectionReliability
	{
		UNRELIABLE,
		RELIABLE_ORDERED
	}

	public enum PacketType
	{
		DATA,
		ACK,
		PING
	}

	public enum PacketChannel
	{
		REGISTRY = 3
	}

	public enum BMSocketMessage
	{
		HANDSHAKE = 1
	}

	public delegate void BMInternalMessageEvent(BMInternalMessenger sender, string messageId, params object[] parameters);

	public delegate void DeviceConnectionStateEvent(INetConnection connection, BMDevice device, ConnectionState from, ConnectionState to);

	/// <summary>
	/// Raises messages on any thread that BMMessengerService hands back on the main loop.
	/// </summary>
	public interface BMInternalMessenger
	{
		event BMInternalMessageEvent BMInternalMessage;
		void HandleInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters);
	}

	public interface INetConnection
	{
		void ConnectDevice(BMDevice device);
		void DisconnectDevice(BMDevice device);
		void ProcessPacket(Packet packet);
		void SendPacket(Packet packet, BMAddress address);
		void SendPacket(Packet packet, BMDevice device);
		void SendPacketToAllDevices(Packet packet);
		void HandleServerError(string msg);
	}

	public interface ISocketListener
	{
		void ProcessPacket(Packet packet);
		void SocketConnected(BMSocket socket, bool connected);
		void SocketFailed(BMSocketException e);
	}
}
