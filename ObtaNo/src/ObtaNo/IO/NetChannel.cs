/*
 * Base for one numbered logical channel on a device connection. It stamps outgoing packets with
 * channel, sequence and reliability, and filters incoming packets before subclasses see them in
 * ReadPacket. ReadRawPacket drops packets while the state is NOT_CONNECTED or DISCONNECTED. Unless
 * reliability is RELIABLE_ORDERED, it also drops any packet older than the last accepted sequence.
 * With ThreadSafe set, an accepted packet is raised as a "NetChannelPacket" internal message and
 * reaches ReadPacket through HandleInternalMessage instead of being read directly.
 */
using System;
using System.Net;

using ObtaNo.Util.Logging;
using ObtaNo.Util;

using ObtaNo.Devices;

namespace ObtaNo.IO
{
	public abstract class NetChannel : IDisposable, BMInternalMessenger {

        private static ILogger log = LoggerFactory.GetLogger("BMNetChannel");
        /// <summary>
        /// Shared by all channels; it must be assigned before a ThreadSafe channel receives its
        /// first packet.
        /// </summary>
        public static BMMessengerService messengerService;

        protected NetInterface netInterface;

        public ConnectionState connectionState = ConnectionState.NOT_CONNECTED;
        protected ConnectionReliability reliability = ConnectionReliability.UNRELIABLE;

        public BMAddress address;
		private int localSequence = 0;
		/// <summary>
		/// Starts at -1 so that the first packet, whose sequence is 0 or higher, is accepted.
		/// </summary>
		private int remoteSequence = -1;
		
		private Bitfield ackBitfield = new Bitfield(32);

        private BMDevice device;

		private int channel = 0;

        private INetConnection connection;

        protected bool threadSafe = false;
        public bool ThreadSafe
        {
            get
            {
                return threadSafe;
            }
            set
            {
                threadSafe = value;
            }
        }


		public NetChannel(int channel) {
			this.channel = channel;
		}
		
		public NetChannel(BMAddress address, int channel) {   
            this.address = address;
            this.channel = channel;
		}
		
		public NetChannel(IPAddress address, int channel) {   
            this.address = new BMAddress(address);
            this.channel = channel;
        }

        public virtual void ReadRawPacket(Packet packet, BMDevice d)
        {
            if (ConnectionState != ConnectionState.NOT_CONNECTED && ConnectionState != ConnectionState.DISCONNECTED)
            {

                // Example on an unreliable channel: after sequence 5, a packet numbered 4 is
                // dropped, while 5 or 6 is accepted and becomes the new remoteSequence.
                if (reliability == ConnectionReliability.RELIABLE_ORDERED || packet.Sequence >= remoteSequence)
                {
                    remoteSequence = packet.Sequence;

                    if (ThreadSafe)
                    {
                        // Registers with the messenger service lazily, once per channel, the first
                        // time a packet needs routing.
                        if (!setMessenger)
                        {
                           messengerService.InternalMessage += HandleInternalMessage;
                           messengerService.AddMessenger(this);
                           setMessenger = true;
                        }
                        BMInternalMessage(this, "NetChannelPacket", packet);
                    }
                    else
                    {
                        ReadPacket(packet);
                    }
                }
                else
                {
                    log.Warn("Dropping Late Packet, {0} - {1}: {2}", packet.Sequence, remoteSequence, Device.GetDeviceName());
                }
            }
            else
            {
                log.Warn("Dropping Packet -- " + this.ConnectionState + " " + d.GetConnectionState());
            }
		}

        public abstract void ReadPacket(Packet packet);

        public void Connect()
        {
            // Moves to CONNECTED only from states ordered below RECONNECTING; other states are
            // left unchanged.
            if (ConnectionState < ConnectionState.RECONNECTING)
            {
                connectionState = ConnectionState.CONNECTED;
            }
        }
		
		/// <summary>
		/// WriteHeader sets channel and reliability, and Send then assigns the sequence number that
		/// goes to the device.
		/// </summary>
		public void SendPacket (Packet packet) {
			WriteHeader(packet);
			Send(packet);
		}

        public void SendPacketToAddress(Packet packet, BMAddress address)
        {
            WriteHeader(packet);
            SendToAddress(packet, address);
        }
		
		/// <summary>
		/// Nothing is stamped or sent while Device is null; this path assigns the sequence only
		/// once, in WriteHeader.
		/// </summary>
		protected void SendPacket (Packet packet, BMDevice toDevice) {
            if (device != null) {
                WriteHeader(packet);
                device.Send(packet, toDevice);
            }
		}
		
		protected void Send (Packet packet) {
            if (device != null) {
                packet.Sequence = localSequence++;
                device.Send(packet);
            }
		}

        protected void SendToAddress(Packet packet, BMAddress address)
        {
            if (device != null)
            {
                packet.Sequence = localSequence++;
                device.SendToAddress(packet, address);
            }
        }
		
		protected void ReadHeader (BMStream stream) {
			
		}
		
		/// <summary>
		/// Pre-increments localSequence, so the first header sequence on a fresh channel is 1.
		/// </summary>
		protected void WriteHeader (Packet packet) {
			
			packet.Channel = channel;
			packet.Sequence = ++localSequence;
			packet.Reliability = reliability;
		}
		
		/// <summary>
		/// Unsubscribes only if ReadRawPacket registered this channel with messengerService.
		/// </summary>
		public void Dispose () {
            netInterface = null;
            if (setMessenger) messengerService.InternalMessage -= HandleInternalMessage;
		}
		
		public INetConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

        public ConnectionState ConnectionState
        {
            get { return connectionState; }
        }
		
		public BMAddress Address
		{
			get { return address; }
		}

        public ConnectionReliability Reliability
        {
			get { return reliability; }
		}
		
		public int Channel
		{
			get { return channel; }
			set { channel = value; }
		}

        public BMDevice Device
        {
            get { return device; }
            set { device = value; }
        }
		
        private bool setMessenger = false;

        public event BMInternalMessageEvent BMInternalMessage;

        protected void InvokeInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters)
        {
            BMInternalMessage(sender, messageId, parameters);
        }

        public virtual void HandleInternalMessage(BMInternalMessenger sender, string messageId, params object[] parameters)
        {
            switch (messageId)
            {
                case "NetChannelPacket":
                    ReadPacket(parameters[0] as Packet);
                    break;
            }
        }
	}
	
}
