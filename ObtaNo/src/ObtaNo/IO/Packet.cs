/*
 * Holds one network packet: header fields (channel, sequence, timestamp, round-trip time, packet
 * type, sender type, id and name) plus an optional message object. These are serialised to and
 * from a BMStream in a fixed order. Received, networkDelta and Reliability are local metadata and
 * are not written to the stream. ToStream writes the whole packet into a new BMStream, and
 * CreatePacket builds a packet of a given type around a message.
 */
using System;
using ObtaNo.Util.Logging;
namespace ObtaNo.IO
{
	public class Packet : BMExternalisable
	{
		private static ILogger log = LoggerFactory.GetLogger ("Packet");

		// Meta
		private DateTime received; // when the packet arrived at the receiver
		public int networkDelta; // used to adjust the rtt when the packet is acknowledged
		
		// for serialize
		private int channel;
		private int sequence; // not dirty, increments every packet
		private double timestamp; // not dirty
		private double rtt; // round trip time (updated each ack)
		private PacketType packetType; // not dirty, = ACK or NORMAL
		private DeviceType deviceType;
		private string deviceId; // the unique id of the client, used by the receiver to find the client connection
		private string deviceName; // readable name, not unique

		private object message;

		private ConnectionReliability reliability;
		
		public Packet() 
		{
            // An empty id marks the packet as not yet stamped; AbstractDevice.WriteDeviceInfo
            // fills the sender fields only in that case.
            deviceId = "";
		}
		
		public override string ToString() 
		{
			// Fields are space-separated in serialisation order, without the message.
			return ""+channel+" "+sequence+" "+timestamp+" "+rtt+" "+packetType+" "+deviceType+" "+deviceId+" "+deviceName;
		}
		
		public void WriteExternal( BMStream output )
		{
 			output.WriteInt(channel);
 			output.WriteInt(sequence);
 			output.WriteDouble(timestamp);
 			output.WriteDouble(rtt);
			output.WriteInt((int)packetType);
			output.WriteInt((int)deviceType);
			output.WriteUTF(deviceId);
            output.WriteUTF(deviceName);
			// A boolean flag before the message lets a null message round-trip: false means
			// nothing follows.
			if( message!=null ) {
				output.WriteBoolean(true);
				output.WriteObject(message);
			}
			else {
				output.WriteBoolean(false);
			}
		}

		public void ReadExternal( BMStream input )
		{
			// Set to true to log every field as it is read.
			bool debug = false;
 			// Must read in exactly the order WriteExternal writes, or every later field is
 			// misread.
 			channel = input.ReadInt();
 			sequence = input.ReadInt();
 			timestamp = input.ReadDouble(); 
 			rtt = input.ReadDouble();
			packetType = (PacketType)input.ReadInt();
			deviceType = (DeviceType)input.ReadInt();
			deviceId = input.ReadUTF();
			deviceName = input.ReadUTF();
			bool shouldReadMessage = input.ReadBoolean();

			if (debug) log.Debug ("read channel" + channel.ToString ());
			if (debug) log.Debug ("read sequence" + sequence.ToString ());
			if (debug) log.Debug ("read time" + timestamp.ToString ());
			if (debug) log.Debug ("read rtt" + rtt);
			if (debug) log.Debug ("read packettype" + packetType);
			if (debug) log.Debug ("read type: {0}", deviceType);
			if (debug) log.Debug ("read id: {0}",deviceId);
			if (debug) log.Debug ("read name: {0}", deviceName);
			if (debug) log.Debug ("should read the packet message {0}", shouldReadMessage);

			if (shouldReadMessage)
			{
				message = input.ReadObject(false);
				if (debug) log.Debug("read Message: {0}",message);
			}

			if (debug) log.Debug ("---------------------------");
		}

		public BMStream ToStream()
		{
			BMStream outputStream = new BMStream();
			outputStream.WriteObject(this);
			return outputStream;
		}

		public BMStream ToStream(int size)
		{
			// The size is passed to the BMStream constructor before the packet is written.
			BMStream outputStream = new BMStream(size);
			outputStream.WriteObject(this);
			return outputStream;
		}

		public static Packet CreatePacket(PacketType packetType, BMExternalisable message)
		{
			// The initializer assigns private fields directly; every other field keeps its
			// default, including an empty DeviceId.
			return new Packet{packetType = packetType, message = message};
		}

		//
		// extern stuff
		//
		public int Channel
		{
			get { return channel; }
			set { channel = value; }
		}

		public int Sequence
		{
			get { return sequence; }
			set { sequence = value; }
		}

		public PacketType PacketType
		{
			get { return packetType; }
			set { packetType = value; }
		}

		public DeviceType DeviceType
		{
			get { return deviceType; }
			set { deviceType = value; }
		}
		
		public string DeviceId 
		{
			get { return deviceId; }
			set { deviceId = value; }
		}
		
		public string DeviceName 
		{
			get { return deviceName; }
			set { deviceName = value; }
		}
		
		public object Message 
		{
			get { return message; }
			set { message = value; }
		}
		
		public ConnectionReliability Reliability 
		{
			get { return reliability; }
			set { reliability = value; }
		}
		
		public double TimeStamp 
		{
			get { return timestamp; }
			set { timestamp = value; }
		}
		
		public double RTT 
		{
			// Read-only from outside; only ReadExternal fills it in.
			get { return rtt; }
		}
		
		public DateTime Received 
		{
			get { return received; }
			set { received = value; }
		}
	}
}
