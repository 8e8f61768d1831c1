using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{
	/// <summary>
	/// A socket that hands the packets it reads to its listeners. Packets are read on the socket's
	/// own thread.
	/// </summary>
	public class BMSocket : IDisposable
	{
		protected List<ISocketListener> listeners = new List<ISocketListener>();
		protected bool connected;
		protected bool shared;
		protected volatile bool disposed;

		public void AddListener(ISocketListener listener)
		{
			if (!listeners.Contains(listener)) listeners.Add(listener);
		}

		public bool GetConnected()
		{
			return connected;
		}

		public bool Connected
		{
			get { return connected; }
		}

		public bool isSharedConnection()
		{
			return shared;
		}

		/// <summary>
		/// Reads one packet from its ToStream() bytes, stamps when it arrived and hands it on.
		/// </summary>
		protected void PacketReceived(byte[] bytes)
		{
			Packet packet = (Packet)new BMStream(bytes).ReadObject(false);
			packet.Received = DateTime.Now;
			foreach (ISocketListener listener in listeners) listener.ProcessPacket(packet);
		}

		public virtual void Dispose()
		{
			disposed = true;
			connected = false;
		}
	}

	public class BMSocketException : Exception
	{
		public BMSocketException(string message) : base(message)
		{
		}

		public BMSocketException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	/// <summary>
	/// A TCP connection. Every frame on it is an int32 byte count (machine byte order, written by
	/// BMStream) followed by that many bytes. The first frame each way is the handshake
	/// (Handshake.WriteHandshake: BMSocketMessage.HANDSHAKE, the version, the required version): the
	/// side that connects sends its own first, the side that accepted answers with its own, and each
	/// side closes the connection when Handshake.isValid refuses the other. Every later frame is one
	/// packet's ToStream() bytes. Listeners hear SocketConnected(this, true) once the handshake
	/// passed, and SocketFailed when the connection fails, is refused or ends.
	/// </summary>
	public class ReliableSocket : BMSocket
	{
		private static ILogger log = LoggerFactory.GetLogger("ReliableSocket");

		/// <summary>
		/// The oldest version this side accepts from the other.
		/// </summary>
		public Version socketVersion = SettingsManager.REQUIRED_VERSION;

		private TcpClient client;
		private NetworkStream stream;
		private readonly object sendLock = new object();

		public ReliableSocket()
		{
		}

		/// <summary>
		/// Wraps a connection this side accepted (the phone, the registry); BeginWaitingForData
		/// answers its handshake and starts reading.
		/// </summary>
		public ReliableSocket(TcpClient accepted)
		{
			client = accepted;
		}

		/// <summary>
		/// Connects to host on the address's reliable port, on the socket's thread.
		/// </summary>
		public void ConnectSocket(string host, BMAddress address)
		{
			client = new TcpClient();
			Start(delegate { client.Connect(host, address.reliablePort); ExchangeHandshake(true); });
		}

		public void BeginWaitingForData()
		{
			Start(delegate { ExchangeHandshake(false); });
		}

		public void SendOnSocket(Packet packet, BMAddress address)
		{
			if (!connected) return;
			try
			{
				WriteFrame(packet.ToStream().ToArray());
			}
			catch (Exception e)
			{
				log.Warn("Could not send on the socket: " + e.Message);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (client != null) client.Close();
		}

		private void Start(ThreadStart open)
		{
			Thread thread = new Thread(delegate() { Run(open); });
			thread.IsBackground = true;
			thread.Start();
		}

		private void Run(ThreadStart open)
		{
			try
			{
				open();
				connected = true;
				foreach (ISocketListener listener in listeners) listener.SocketConnected(this, true);
				while (true) PacketReceived(ReadFrame());
			}
			catch (Exception e)
			{
				// A socket disposed on purpose ends quietly.
				bool failed = !disposed;
				Dispose();
				if (failed)
				{
					BMSocketException error = e as BMSocketException ?? new BMSocketException(e.Message, e);
					foreach (ISocketListener listener in listeners) listener.SocketFailed(error);
				}
			}
		}

		private void ExchangeHandshake(bool connecting)
		{
			stream = client.GetStream();
			Handshake handshake = new Handshake(socketVersion);
			if (connecting) WriteFrame(handshake.WriteHandshake().ToArray());

			BMStream input = new BMStream(ReadFrame());
			if (input.ReadInt() != (int)BMSocketMessage.HANDSHAKE) throw new BMSocketException("No handshake");
			handshake.ParseHandshake(input);

			if (!connecting) WriteFrame(handshake.WriteHandshake().ToArray());
			if (!handshake.isValid()) throw new BMSocketException("Version refused");
		}

		private byte[] ReadFrame()
		{
			int length = new BMStream(ReadBytes(4)).ReadInt();
			return ReadBytes(length);
		}

		private byte[] ReadBytes(int count)
		{
			byte[] bytes = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(bytes, read, count - read);
				if (n == 0) throw new BMSocketException("Connection closed");
				read += n;
			}
			return bytes;
		}

		private void WriteFrame(byte[] bytes)
		{
			BMStream frame = new BMStream(bytes.Length + 4);
			frame.WriteInt(bytes.Length);
			frame.WriteBytes(bytes);
			lock (sendLock)
			{
				stream.Write(frame.ToArray(), 0, frame.Length);
			}
		}
	}

	/// <summary>
	/// The UDP socket that discovery pings and unreliable packets travel on: one packet's ToStream()
	/// bytes a datagram.
	/// </summary>
	public class BMBroadcastSocket : BMSocket
	{
		private static ILogger log = LoggerFactory.GetLogger("BMBroadcastSocket");

		private UdpClient udp;

		/// <summary>
		/// Binds to the address's unreliable port (0 takes a free one, see Port). IPAddress.Any is
		/// narrowed to SettingsManager.BIND_ADDRESS.
		/// </summary>
		public void BindSocket(BMAddress address)
		{
			IPAddress ip = address.address.Equals(IPAddress.Any) ? IPAddress.Parse(SettingsManager.BIND_ADDRESS) : address.address;
			udp = new UdpClient(new IPEndPoint(ip, address.unreliablePort));
			connected = true;
		}

		public int Port
		{
			get { return ((IPEndPoint)udp.Client.LocalEndPoint).Port; }
		}

		public void BeginWaitingForData()
		{
			Thread thread = new Thread(Receive);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Send(Packet packet, BMAddress address)
		{
			byte[] bytes = packet.ToStream().ToArray();
			try
			{
				udp.Send(bytes, bytes.Length, address.UnreliableEndPoint);
			}
			catch (Exception e)
			{
				log.Warn("Could not send to {0}: {1}", address, e.Message);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (udp != null) udp.Close();
		}

		private void Receive()
		{
			IPEndPoint from = null;
			while (!disposed)
			{
				try
				{
					PacketReceived(udp.Receive(ref from));
				}
				catch (Exception e)
				{
					if (!disposed) log.Warn("Dropping a datagram: " + e.Message);
				}
			}
		}
	}

	/// <summary>
	/// The network side of a channel.
	/// </summary>
	public class NetInterface
	{
	}
}
