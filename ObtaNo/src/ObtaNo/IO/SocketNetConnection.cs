using System.Net;
using ObtaNo.Devices;
using ObtaNo.Util;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
	/// <summary>
	/// One device's own connection (BMConnection gives each device found its own). The host opens a
	/// ReliableSocket to the address the device announced and sends the device's reliable packets
	/// on it; unreliable ones go by UDP to the device's unreliable port. Every packet from the device
	/// (on that socket, or by UDP through the discovery's port) marks it alive on the network thread
	/// and is read by the device on the main loop, through BMMessengerService; state changes reach
	/// the NetConnectionManager there too.
	/// </summary>
	public class SocketNetConnection : AbstractNetConnection, ISocketListener, BMInternalMessenger
	{
		private static ILogger log = LoggerFactory.GetLogger("SocketNetConnection");

		/// <summary>
		/// The device whose packet is being read on the main loop: the calls that Responder routes
		/// to BMConnection come from it.
		/// </summary>
		public static BMDevice PacketDevice;

		private NetConnectionManager manager;
		private AbstractDevice device;
		private BMBroadcastSocket unreliableSocket;

		public event BMInternalMessageEvent BMInternalMessage;

		public SocketNetConnection(NetConnectionManager manager, BMDevice device)
		{
			this.manager = manager;
			this.device = (AbstractDevice)device;
			CreateInterface();
			BMMessengerService.getInstance().AddMessenger(this);
		}

		protected override void CreateInterface()
		{
			unreliableSocket = new BMBroadcastSocket();
			unreliableSocket.BindSocket(new BMAddress(IPAddress.Any, 0, 0));
		}

		public override void ConnectDevice(BMDevice device)
		{
			lock (this)
			{
				ReliableSocket socket = new ReliableSocket();
				socket.socketVersion = SettingsManager.REQUIRED_VERSION;
				socket.AddListener(this);
				this.device.SetSocket(socket);
				SocketConnected(socket, false);
				socket.ConnectSocket(this.device.GetAddress().address.ToString(), this.device.GetAddress());
			}
		}

		public override void DisconnectDevice(BMDevice device)
		{
			KillDevice(device);
		}

		public override void KillDevice(BMDevice device)
		{
			lock (this)
			{
				ConnectionState from = device.GetConnectionState();
				if (from == ConnectionState.DISCONNECTED) return;
				base.KillDevice(device);
				Dispose();
				BMInternalMessage(this, "StateChange", from, ConnectionState.DISCONNECTED);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			unreliableSocket.Dispose();
		}

		public override void ProcessPacket(Packet packet)
		{
			device.SetAlive(packet.Received);
			BMInternalMessage(this, "Packet", packet);
		}

		public override void SendPacket(Packet packet, BMAddress address)
		{
			WriteLocalHeaders(packet);
			unreliableSocket.Send(packet, address);
		}

		public override void SendPacket(Packet packet, BMDevice toDevice)
		{
			AbstractDevice to = (AbstractDevice)toDevice;
			if (packet.Reliability == ConnectionReliability.UNRELIABLE)
			{
				SendPacket(packet, to.GetAddress());
			}
			else if (to.GetSocket() != null)
			{
				WriteLocalHeaders(packet);
				((ReliableSocket)to.GetSocket()).SendOnSocket(packet, to.GetAddress());
			}
		}

		public override void SendPacketToAllDevices(Packet packet)
		{
			SendPacket(packet, device);
		}

		public void SocketConnected(BMSocket socket, bool connected)
		{
			lock (this)
			{
				// A socket the device no longer holds (it was killed) reports nothing.
				if (socket != device.GetSocket()) return;
				ConnectionState from = device.GetConnectionState();
				device.SocketConnected(socket, connected);
				if (device.GetConnectionState() != from) BMInternalMessage(this, "StateChange", from, device.GetConnectionState());
			}
		}

		public void SocketFailed(BMSocketException e)
		{
			log.Warn("{0}: {1}", device.GetDeviceName(), e.Message);
			device.SocketFailed(e);
			KillDevice(device);
		}

		public void HandleInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters)
		{
			switch (messageId)
			{
				case "Packet":
					PacketDevice = device;
					device.ProcessPacket((Packet)parameters[0]);
					PacketDevice = null;
					break;
				case "StateChange":
					manager.HandleDeviceStateChange(this, device, (ConnectionState)parameters[0], (ConnectionState)parameters[1]);
					break;
			}
		}
	}
}
