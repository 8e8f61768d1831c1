/*
 * Discovers devices over UDP broadcast. StartDiscovery binds a broadcast socket on both configured
 * ports and starts listening. Incoming pings go to PingReceived, and every other packet is
 * forwarded to the known device's own connection. A ping with an accepted UID from a new device
 * creates the device, stores it as AVAILABLE and raises a "DeviceAdded" internal message, which
 * HandleInternalMessage turns into the DeviceAdded event; for a known device the ping only
 * refreshes the alive time that the base timeout check reads. A threading timer can also broadcast
 * pings that describe the local device, and StopDiscovery disposes both the socket and that timer.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;

using System.Diagnostics;
using ObtaNo.Devices;
using ObtaNo.IO;
using ObtaNo.Util.Logging;
using ObtaNo.Util;

namespace ObtaNo.Discovery
{
    public class UDPDiscoveryService : AbstractDiscoveryService, ISocketListener, IDiscoveryService, BMInternalMessenger
    {

        private static ILogger log = LoggerFactory.GetLogger("UDPDiscoveryService");

        private BMBroadcastSocket broadcastSocket;

		protected int unreliablePort;
		protected int reliablePort;
		
		private Timer pingListTimer;

        protected BMAddress broadcastAddress;

        public UDPDiscoveryService(int unreliablePort, int reliablePort) : this(unreliablePort, reliablePort, false) { }

        /// <summary>
        /// Subscribes HandleInternalMessage to the shared messenger service and adds this object as
        /// a messenger; this runs after the base constructor has already started the alive timer.
        /// </summary>
        protected void Init() {
            BMMessengerService.getInstance().InternalMessage += new BMInternalMessageEvent(HandleInternalMessage);
            BMMessengerService.getInstance().AddMessenger(this);
        }

        public UDPDiscoveryService(int unreliablePort, int reliablePort, bool sendPings) {
            Init();

            this.unreliablePort = unreliablePort;
            this.reliablePort = reliablePort;

            // Pings are sent to the IPv4 broadcast address on the same port pair that the socket
            // binds to.
            broadcastAddress = new BMAddress(IPAddress.Broadcast, unreliablePort, reliablePort);


            if (sendPings)
                StartPingTimer();
        }
		
		public void StartPingTimer() {
			pingListTimer = new Timer(new TimerCallback(SendPings), null, SettingsManager.PING_TIMER_FREQ, SettingsManager.PING_TIMER_FREQ);
		}
		
		public void SendPings(System.Object stateinfo) {
			BMDevice localDevice = DeviceManager.GetInstance().LocalDevice;
			// The field is copied once so that the null check and Send use the same socket even if
			// StopDiscovery clears the field between them on another thread.
			BMBroadcastSocket socket = broadcastSocket;
			
			//Can we even send pings?
			if (localDevice != null && localDevice.GetVisible() && socket != null) {
				Packet packet = new Packet();
				
				packet.PacketType = PacketType.PING;
				packet.DeviceType = localDevice.GetDeviceType();

				packet.Channel = 0;
				packet.DeviceId = localDevice.GetDeviceId();
				packet.DeviceName = localDevice.GetDeviceName();
				
				packet.Message = new PingMessage(SettingsManager.UID, new BMAddress(IPAddress.Parse("0.0.0.0"), unreliablePort, reliablePort));
				


				socket.Send(packet, broadcastAddress);
			}
		}
		

        public void ProcessPacket(Packet packet)
        {

            // The sender is looked up by type and id; null means it is not yet known.
            BMDevice existingDevice = DeviceStore.GetInstance().GetDevice(packet.DeviceType, packet.DeviceId);

            // Packets from a device already marked DISCONNECTED are ignored, pings included, so
            // such a device is neither re-added nor refreshed.
            if (existingDevice != null && existingDevice.GetConnectionState() == ConnectionState.DISCONNECTED) return;

            switch (packet.PacketType)
            {
                case PacketType.PING:
                    PingReceived(packet);
                    break;
                default:
                    // Non-ping packets from unknown devices are dropped.
                    if (existingDevice != null) existingDevice.GetConnection().ProcessPacket(packet);
                    break;
            }
        }

        protected void PingReceived(Packet packet)
        {

            String uid = ((PingMessage)packet.Message).UID;

            // The ping is acted on only when its UID equals SettingsManager.UID, or when
            // isValviRoControlled is set and the UID equals SettingsManager.SFCUID; any other UID
            // falls into the empty branch.
            if (uid != SettingsManager.UID && (!SettingsManager.isValviRoControlled || uid != SettingsManager.SFCUID))
            {
            }
            else
            {

                IDeviceStore store = DeviceStore.GetInstance();

                string deviceID = packet.DeviceId;

                BMDevice device;


                // A new device is built by the factory for the packet's type, given channels for
                // the address carried in the ping, stored, marked AVAILABLE and stamped alive
                // before it is announced.
                if (!store.ContainsDevice(deviceID))
                {
                    DeviceType type = packet.DeviceType;
                    device = DeviceFactory.GetFactory(type).NewDevice(packet.DeviceName, deviceID);
                    device.CreateChannels(((PingMessage)packet.Message).deviceAddress);
                    store.AddDevice(device);
                    log.Debug("adding the device: " + device.GetDeviceId());
                    device.UpdateConnectionState(ConnectionState.AVAILABLE);
                    device.SetAlive(packet.Received);

                    BMInternalMessage(this, "DeviceAdded", device);
                }
                else
                {
                    device = store.GetDevice(deviceID);
                }

                // Pings do not refresh the alive time of connected devices.
                if (device.GetConnectionState() != ConnectionState.CONNECTED)
                    device.SetAlive(packet.Received);
            }

           

        }

        public void SocketConnected(BMSocket socket, bool connected) { }
        public void SocketFailed(BMSocketException e) { }

		public override void StartDiscovery() {
            broadcastSocket = new BMBroadcastSocket();
            broadcastSocket.AddListener(this);

            // Listens on every local interface on both ports.
            broadcastSocket.BindSocket(new BMAddress(IPAddress.Any, unreliablePort, reliablePort));
            broadcastSocket.BeginWaitingForData();

            // When isValviRoControlled is set, pings start here even if the constructor did not
            // request them; the null check prevents a second timer.
            if (SettingsManager.isValviRoControlled && pingListTimer == null)
                StartPingTimer();

			base.StartDiscovery();
		}
		
		public override void StopDiscovery() {
            // Nulling the field makes SendPings skip sending from then on.
            if (broadcastSocket != null) broadcastSocket.Dispose();
            broadcastSocket = null;

			base.StopDiscovery();
			
			if (pingListTimer != null) pingListTimer.Dispose();
			pingListTimer = null;
		}

        public event DiscoveryCompleteEvent DiscoveryComplete;

        public event BMInternalMessageEvent BMInternalMessage;

        public void HandleInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters)
        {
            switch (messageId)
            {
                case "DeviceAdded":
                    // Turns the "DeviceAdded" message raised in PingReceived into the DeviceAdded
                    // event.
                    HandleDeviceAdded(parameters[0] as BMDevice);
                    break;
            }
        }
    }
}
