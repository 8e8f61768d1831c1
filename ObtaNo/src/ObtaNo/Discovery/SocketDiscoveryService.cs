using System;
using System.Net.Sockets;

using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.IO;

using ObtaNo.Util.Logging;
using System.Timers;

namespace ObtaNo.Discovery {
	/**
	 * This is BM's version of the registry service.
	 * This service allows people to discover active games, and create games to have 
	 * devices connect to it.
	 */
	public class SocketDiscoveryService : AbstractDiscoveryService, ISocketListener{
		
		// For now we just store the address of the place to connect to on the registy.
		public static BMAddress RegistryServiceAddress = new BMAddress("203.0.113.10", 8088, 8088);
		
		// The slot id assigned to this host by the registry
		public static short slotId = 1;
		
		// The socket pointing to the registry socket server
		private ReliableSocket socket;
		
		// This is the device info for the host
		public BMDevice localDevice;
		
		// We create a fake device for the server to keep things consistent
		protected ServerDevice serverDevice;
		
		/**
		 * Construct a discovery service with the specified device.
		 * This device is the current host device.
		 */
		public SocketDiscoveryService(BMDevice device) {
			localDevice = device;
			
			Random r = new Random();
			// The random suffix gives each service its own server device name. NextDouble() *
			// 20000000 lies in [0, 20000000), so a name looks like "server1234567.891".
			serverDevice = new ServerDevice("server" + r.NextDouble() * 20000000);
			
			serverDevice.CreateChannels(RegistryServiceAddress);
			// The handler's client is this object, which defines the methods named as ReturnMethod
			// in the invokes below.
			serverDevice.MessageHandler.Client = this;
			logger.Debug("created the service");
		}
		
		/**
		 * We don't need to worry about regular checkups...
		 */
		protected override void StartAliveTimer() {}
		
		/**
		 * Start looking for connections, and allow host to allow people to connect.
		 */
		public override void StartDiscovery() {
			base.StartDiscovery();
			// A socket is built only when none exists. StopDiscovery nulls it, so the next
			// StartDiscovery connects afresh.
			if (socket == null) {
				// Start a connection to the socket registry service
				socket = new ReliableSocket();
				socket.socketVersion = SettingsManager.DISCOVERY_VERSION;
				socket.AddListener(this);
				socket.ConnectSocket(RegistryServiceAddress.address + "", RegistryServiceAddress);
			}
		}
		
		/**
		 * Start discovery determines whether the host will accept connections from
		 * other devices if another device requests it.
		 */
		public void SetHostVisible(bool visible) {
			BMInvoke inv = new BMInvoke(0, "registry.setVisible", new object[]{visible, true});
			Packet p = new Packet();
			p.Channel = (int)PacketChannel.REGISTRY;
			p.DeviceId = localDevice.GetDeviceId();
			p.DeviceName = localDevice.GetDeviceName();
			p.DeviceType = localDevice.GetDeviceType();
			p.Message = inv;
			
			// This needs the socket created by StartDiscovery and not yet cleared by
			// StopDiscovery.
			socket.SendOnSocket(p, RegistryServiceAddress);
		}
		
		/**
		 * Stop discovery does the following:
		 * 1. Kills the registry service that hosts games
		 * 2. Stops any devices that were connected as registry services.
		 */
		public override void StopDiscovery() {
			logger.Debug("STOPPING DISCOVERY");
			base.StopDiscovery();
			
			if (socket != null) {
				socket.Dispose();
				socket = null;
			}
		}
		
		/**
		 * If host has been disconnected, attempt to restart the the discovery
		 * setup for the host.
		 */
		protected override void CheckAlive(object sender, ElapsedEventArgs e) {
			// StopDiscovery must run first: it disposes and nulls the socket, and StartDiscovery
			// only builds a new one when the field is null.
			if (!socket.Connected && !closing) {
				logger.Warn("RESTARTING SOCKET CONNECTION FOR DISCOVERY");
				StopDiscovery();
				StartDiscovery();
			}
		}
		
		public void ProcessPacket(Packet packet) {
			logger.Debug("Processing packet on registry socket");
			// If we didn't get an ack, ask the message handler
			if (packet.PacketType != PacketType.ACK) {
				serverDevice.ProcessPacket(packet);
			}
		}

		/// <summary>
		/// The connected flag is not checked. Every call marks the server device connected and
		/// registers again.
		/// </summary>
		public void SocketConnected (BMSocket socket, bool connected)
		{
			serverDevice.UpdateConnectionState(ConnectionState.CONNECTED);
			
			// Register with the registry server
			register();
		}
		
		public void showSlotId()
		{
			BMConnection.getInstance().ShowSlotId(slotId);
		}

		/**
		 * Called after client connects to the registry service/server and sends the
		 * host settings to it.
		 */
		public void register()
		{
			if (localDevice != null) {
				BMRegistryInfo hostInfo = new BMRegistryInfo();
				hostInfo.address = new BMAddress("192.168.0.1", 9049, 0);
				hostInfo.appID = SettingsManager.UID;
				hostInfo.device = localDevice;
				// Registration always reports slot 1. update() reports the slotId last set by
				// onHostConnected.
				hostInfo.slotID = 1;
				// Device counts are narrowed to short for the registry info.
				hostInfo.currentPlayers = (short)BMConnection.ControllerDevices.Count;
				hostInfo.maxPlayers = (short)BMConnection.getInstance().DevicesAllowed;
				
				BMInvoke inv = new BMInvoke(0, "registry.register", new object[]{hostInfo});
				inv.ReturnMethod = "onRegisterSuccess";
				
				Packet p = new Packet();
				p.Channel = (int)PacketChannel.REGISTRY;
				p.DeviceId = localDevice.GetDeviceId();
				p.DeviceName = localDevice.GetDeviceName();
				p.DeviceType = localDevice.GetDeviceType();
				p.Message = inv;
				
				// A serialization failure here is only logged, and the packet is still sent below.
				try {
					p.ToStream();
				}
				catch(Exception e) {
					logger.Debug(e.Message + " " + e.StackTrace);
				}
				
				// Might actually be a little slow on < 4.0, we should keep
				// an eye on this
				socket.SendOnSocket(p, RegistryServiceAddress);
			}
			
		}
		
		/**
		 * Remove the host from the registry
		 */
		public void remove()
		{
			if (localDevice != null) {
				BMInvoke inv = new BMInvoke(0, "registry.remove", new object[]{localDevice.GetDeviceId()});
				inv.ReturnMethod = "onRemoveSuccess";
				
				Packet p = new Packet();
				p.Channel = (int)PacketChannel.REGISTRY;
				p.DeviceId = localDevice.GetDeviceId();
				p.DeviceName = localDevice.GetDeviceName();
				p.DeviceType = localDevice.GetDeviceType();
				p.Message = inv;
				
				socket.SendOnSocket(p, RegistryServiceAddress);
			}
		}

		public void update ()
		{
			if (localDevice != null) {
				BMRegistryInfo hostInfo = new BMRegistryInfo();
				hostInfo.address = new BMAddress("192.168.0.1", 9049, 0);
				hostInfo.appID = SettingsManager.UID;
				hostInfo.device = localDevice;
				hostInfo.slotID = slotId;
				hostInfo.currentPlayers = (short)BMConnection.ControllerDevices.Count;
				hostInfo.maxPlayers = (short)BMConnection.getInstance().DevicesAllowed;
				
				// This carries the same fields as register(), except the slot, which comes from
				// the static slotId.
				BMInvoke inv = new BMInvoke(0, "registry.update", new object[]{hostInfo});
				inv.ReturnMethod = "onUpdateSuccess";
				
				Packet p = new Packet();
				p.Channel = (int)PacketChannel.REGISTRY;
				p.DeviceId = localDevice.GetDeviceId();
				p.DeviceName = localDevice.GetDeviceName();
				p.DeviceType = localDevice.GetDeviceType();
				p.Message = inv;
				
				try {
					p.ToStream();
				}
				catch(Exception e) {
					logger.Error(e.Message + " " + e.StackTrace);
				}
				
				// Might actually be a little slow on < 4.0, we should keep
				// an eye on this
				socket.SendOnSocket(p, RegistryServiceAddress);
			}
				
		}
		
		/**
		 * A device has requested to connect to the host.
		 * Use this method to determine if you want to connect to the provided
		 * address or not.
		 * The address is the payload from the message request to connect.
		 */
		public void deviceConnectRequested (BMRegistryInfo clientInfo)
		{
			BMDevice device = clientInfo.device;
			
			// Check to see if the device is already in the device store
			// Do we accept the devices connection?
			// If it's already been connected.. then we shouldn't undo it
			BMDevice deviceFromStore = DeviceStore.GetInstance().GetDevice(device.GetDeviceId());
			// An already connected device keeps its state, and no added event fires for it.
			if (deviceFromStore != null && deviceFromStore.GetConnectionState() == ConnectionState.CONNECTED) {
				logger.Debug("Not connecting currently connected device: " + deviceFromStore.GetDeviceName());
				// Don't fire the device added event
			} else {
				// If it's not already in the store, then we can use the
				// device in message to create everything.
				if (deviceFromStore != null) {
					// The stored instance is reused, so references already held elsewhere stay
					// valid. Its address is not replaced from clientInfo.
					device = deviceFromStore;
				} else {
					device.SetAddress(clientInfo.address);
					device.CreateChannels(clientInfo.address);
					// The device was read through its parameterless constructor, which sets no touch manager.
					((TouchDevice)device).TouchManager = new DefaultTouchManager();
				}
				
				// Both paths leave the device AVAILABLE. AddDevice then stores it under its id,
				// replacing any entry with that id.
				device.UpdateConnectionState(ConnectionState.AVAILABLE);
				DeviceStore.GetInstance().AddDevice(device);
				
				// Now that we've updated everything, fire the event
				HandleDeviceAdded(device);
			}
		}

		public void onHostConnected (BMRegistryInfo hostInfo)
		{
			logger.Debug("Host connected: " + hostInfo.device.GetDeviceId() + " " + localDevice.GetDeviceId());
			// Only a notice about this host changes slotId. The static value is shared by every
			// instance.
			if (hostInfo.device.GetDeviceId() == localDevice.GetDeviceId()) {
				slotId = hostInfo.slotID;
			}
		}
		
		public void onHostUpdate (BMRegistryInfo hostInfo)
		{
			logger.Debug("Updated host info");
		}
		
		/**
		 * Called (when appropriate) if the update of the host information
		 * was successful.
		 */
		public void onUpdateSuccess(bool registrationSuccess)
		{
			logger.Debug(registrationSuccess + ": update with registry server");
		}
		
		/**
		 * Called (when appropriate) if the registration for establishing a
		 * host was successful.
		 */
		public void onRegisterSuccess(bool registrationSuccess)
		{
			logger.Debug(registrationSuccess + ": registered with registry server");
		}
		
		public void onRemoveSuccess(bool registrationSuccess)
		{
			logger.Debug("REMOVED SUCCESSFULLY WITH SOCKET SERVER");
		}
		
		/**
		 * The socket failed, so there's no registry socket server.
		 * We can still run, it's just no one can connect because they don't know
		 * our address.
		 */
		public void SocketFailed(BMSocketException e) {
			// A failure is only logged. No reconnect is started from here.
			logger.Debug("FAILED TO CONNECT TO THE SOCKET SERVER");
		}
		
	}
}
