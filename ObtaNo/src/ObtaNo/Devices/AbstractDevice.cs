/*
 * Represents one networked device. It keeps a table of NetChannels keyed by channel number and
 * routes each incoming non-ACK packet to the matching channel. Before handing outgoing packets to
 * its INetConnection, it stamps them with its type, id and name. Connection state lives here and
 * is pushed to every channel whenever it changes, and to each channel as it is added.
 * CreateChannels registers the message channel on number 3, and subclasses add more. SetConnection
 * should come after channel creation, because it only hands the connection to channels already in
 * the table.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using ObtaNo.IO;
using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{ 
	public class AbstractDevice : BMDevice, IDisposable, BMExternalisable, ISocketListener
	{
		/// <summary>
		/// Channel number under which the message channel is registered; TouchDevice uses 1 and 2
		/// for its own channels.
		/// </summary>
		protected static int MESSAGE_CHANNEL = 3;

		protected DeviceType deviceType;
		protected string deviceName;

		// unique - like a serial number
		protected string deviceId;

		protected INetConnection connection;

		protected BMAddress address;
		protected BMSocket socket;
		protected MessageChannel messageChannel;

		/// <summary>
		/// Last-seen time; SetAlive only ever moves it forward.
		/// </summary>
		protected DateTime alive = DateTime.Now;

		protected ILogger logger = LoggerFactory.GetLogger("AbstractDevice");

		protected bool channelsCreated = false;

		protected bool active = true;
		protected bool isVisible = true;

		/// <summary>
		/// Keyed by each channel's Channel number, so adding a second channel with the same number
		/// replaces the first.
		/// </summary>
		private Dictionary<int, NetChannel> netChannels = new Dictionary<int, NetChannel>() ;

		protected ConnectionState connectionState = ConnectionState.NOT_CONNECTED;

		protected DateTime connectionTime = DateTime.Now;

		// for guis mostly
		public AbstractDevice() 
		{
			isVisible = true;
		}
		
		public AbstractDevice( string deviceName, string deviceId) 
		{
			this.deviceName = deviceName;
			this.deviceId = deviceId;
		}
		
		// makes a message handler
		public virtual void CreateChannels(BMAddress address) 
		{
			this.address = address;
			CreateMessageChannel(address);
			channelsCreated = true;
		}

		/// <summary>
		/// Returns null rather than throwing for an unregistered id.
		/// </summary>
		public NetChannel GetChannel(int id)
		{
			NetChannel channel;
			if(netChannels.TryGetValue(id, out channel) )
			{
				return channel;
			}
			return null;
		}

		public MessageChannel MessageHandler
		{
			get{
				return 	messageChannel;
			}
		}
		
		protected void CreateMessageChannel(BMAddress remoteAddress) 
		{
			messageChannel = new MessageChannel(MESSAGE_CHANNEL);
			AddChannel(messageChannel);
		}

		public void AddChannel( NetChannel channel )
		{
			channel.Device = this;
			netChannels[channel.Channel] = channel;
			// The new channel starts with the device's current state, so a channel added after
			// connecting is not left at NOT_CONNECTED.
			channel.connectionState = GetConnectionState();
		}
		
		protected void WriteDeviceInfo(Packet packet)
		{
			// Only packets without a DeviceId yet are stamped, so a packet that already carries
			// sender fields keeps them.
			if ( packet.DeviceId == "" ) 
			{
				packet.DeviceName = deviceName;
				packet.DeviceType = deviceType;
				packet.DeviceId = deviceId;
				packet.TimeStamp = DateTime.Now.Millisecond;
			}
		}

		// this is used by client layers to talk to the server
		public void Send(Packet packet)
		{
			WriteDeviceInfo(packet);
			connection.SendPacketToAllDevices(packet);
		}
		
		// this is used by client layers to send data to a specific computer
		public void SendToAddress( Packet packet,BMAddress address)
		{
			WriteDeviceInfo(packet);
			connection.SendPacket(packet,address);
		}
		
		// this is used by the server - to talk to clients
		public void Send(Packet packet, BMDevice toDevice)
		{
			WriteDeviceInfo(packet);
			connection.SendPacket(packet, toDevice );
		}

		public void ProcessPacket(Packet packet)
		{
			// ACK packets are consumed here and not passed to any channel; other packets go to the
			// channel with the same number, and those for an unknown number are dropped.
			if ( packet.PacketType == PacketType.ACK ) 
			{
				
			}
			else    
			{
				NetChannel channel;
				if(netChannels.TryGetValue(packet.Channel, out channel) )
				{
					channel.ReadRawPacket(packet,this);
				}
			}
		}
		
		public void SocketConnected(BMSocket socket, bool connected)
		{
			OnSocketConnected(socket, connected);
		}
		
		public DateTime GetConnectionTime()
		{
			return connectionTime;
		}
		
		public void SetConnectionTime( DateTime conTime)
		{
			connectionTime = conTime;
		}
		
		public INetConnection GetConnection()
		{
			return connection;
		}
		
		public void SetConnection(INetConnection connection)
		{
			this.connection = connection;
			// Only channels already in the table receive the connection; AddChannel does not set
			// it.
			foreach( NetChannel channel in netChannels.Values )
			{
				channel.Connection = connection;
			}
		}

		public virtual void OnSocketConnected(BMSocket socket, bool connected)
		{
			
			ConnectionState state = connectionState;
			// Before CreateChannels has run, any notification means CONNECTING; afterwards the
			// socket's own GetConnected() decides between CONNECTED and CONNECTING.
			if(channelsCreated)
			{
				if( socket.GetConnected()) 
				{
					state = ConnectionState.CONNECTED;
				}
				else 
				{
					state = ConnectionState.CONNECTING;
				}
				UpdateConnectionState(state);
			}
			else 
			{
				state = ConnectionState.CONNECTING;
				UpdateConnectionState(state);
			}
		}

		public string ConnectionStatus()
		{
			// Builds one header line with name and state, then one line per channel with its state
			// and type, then a dashed separator.
			string str = deviceName + " " + GetConnectionState() + "\n";
			foreach( NetChannel c in netChannels.Values)
			{
				str += c.ConnectionState +" "+c.GetType()+"\n";
			}
			str+="--------------------";
			return str;
		}

		public void Dispose()
		{
            logger.Debug( "!!!!!!!!!!!DISPOSING OF A DEVICE!!!!!!!!!!!!! "+this);

			// The state goes to DISCONNECTED before the channels are disposed, so each channel
			// sees the change first.
			UpdateConnectionState( ConnectionState.DISCONNECTED );
			foreach(NetChannel c in netChannels.Values)
			{
				c.Dispose();
			}
			// A shared socket is left open for its other users, but the reference is dropped
			// either way.
			if(socket!=null)
				if (!socket.isSharedConnection())
					socket.Dispose();
			socket = null;
		}

		public void UpdateConnectionState( ConnectionState state )
		{
			// Repeating the current state does nothing, so connectionTime is reset only on a real
			// move into CONNECTED.
			if( !state.Equals( connectionState ) )
			{
				connectionState = state;
				foreach(NetChannel c in netChannels.Values)
				{
					c.connectionState = state;
				}
				if( state == ConnectionState.CONNECTED ) connectionTime = DateTime.Now;
			}
		}
		
		public ConnectionState GetConnectionState() 
		{
			return connectionState;
		}

		public void SetAlive(DateTime alive) 
		{
			// With alive at 500 ticks, a call with 300 ticks is ignored and a call with 800 ticks
			// stores 800.
			if ( this.alive.Ticks < alive.Ticks ) this.alive = alive;
		}
		
		
		public DateTime GetAlive()
		{
			return alive;
		}
		
		public DeviceType GetDeviceType() 
		{
			return deviceType;
		}
		
		public string GetDeviceId()
		{
			return deviceId;
		}
		
		public string GetDeviceName() 
		{
			return deviceName;
		}
		
		public bool GetActive()
		{
			return active;
		}
		
		public void SetActive(bool active) 
		{
			this.active = active;
		}
		
		public BMAddress GetAddress()
		{
			return address;
		}

		public BMSocket GetSocket()
		{
			return socket;
		}

		public void SetSocket( BMSocket socket )
		{
			this.socket = socket;
		}
		
		public void ReadExternal(BMStream stream)
		{
			// Reads in the same order WriteExternal writes: type as an int, then id, then name.
			deviceType = (DeviceType)stream.ReadInt();
			deviceId = stream.ReadUTF();
			deviceName = stream.ReadUTF();
		}

		public void WriteExternal(BMStream stream)
		{

			stream.WriteInt((int)deviceType);
			stream.WriteUTF(deviceId);
			stream.WriteUTF(deviceName);
		}

		public virtual void SocketFailed(BMSocketException e) 
		{
		}

		public void SetAddress(BMAddress address)
		{
			this.address = address;
		}

		public void SetVisible(bool visible)
		{
			isVisible = visible;
		}
		
		public bool GetVisible() 
		{
			return isVisible;
		}
	}
}
