using System;
using System.Collections.Generic;

namespace ObtaNo.IO
{
	/// <summary>
	/// A socket that hands the packets it reads to its listeners.
	/// </summary>
	public class BMSocket : IDisposable
	{
		protected List<ISocketListener> listeners = new List<ISocketListener>();
		protected bool connected;
		protected bool shared;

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

		public virtual void Dispose()
		{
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
	/// A TCP connection carrying length-prefixed packets.
	/// </summary>
	public class ReliableSocket : BMSocket
	{
		public Version socketVersion;

		public void ConnectSocket(string host, BMAddress address)
		{
		}

		public void SendOnSocket(Packet packet, BMAddress address)
		{
		}
	}

	/// <summary>
	/// The UDP socket that discovery pings and unreliable packets travel on.
	/// </summary>
	public class BMBroadcastSocket : BMSocket
	{
		public void BindSocket(BMAddress address)
		{
		}

		public void BeginWaitingForData()
		{
		}

		public void Send(Packet packet, BMAddress address)
		{
		}
	}

	/// <summary>
	/// The network side of a channel.
	/// </summary>
	public class NetInterface
	{
	}
}
