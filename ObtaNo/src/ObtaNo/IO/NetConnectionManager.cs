/*
 * Acts as a hub over other INetConnections. It keeps a duplicate-free list of connections and
 * forwards ConnectDevice and DisconnectDevice to whichever connection the device itself holds. It
 * also republishes device connection-state changes to subscribers of DeviceStateChange.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.Util.Logging;
using ObtaNo.Util;
using System.Linq;

namespace ObtaNo.IO
{
	public class NetConnectionManager : INetConnection
	{ 	
		private List<INetConnection> connections = new List<INetConnection>();
		
		//
		// Utility
		//
		private static ILogger logger = LoggerFactory.GetLogger("ConnectionManager");
	
		private DeviceConnectionStateEvent DeviceStateChangeEvent;

		public static bool disposing = false;
		
		private Timer checkAliveTimer;
		private IDeviceStore deviceStore;

		public NetConnectionManager()
		{
		}


		public void ProcessPacket(Packet packet)
		{
		}

		public void SendPacket(Packet packet, BMAddress address )
		{
		}

		public void SendPacketToAllDevices(Packet packet)
		{
		}

		public void ConnectDevice(BMDevice device) 
		{
			// Requires the device's connection to have been set through SetConnection beforehand.
			device.GetConnection().ConnectDevice(device);
		}

		public void DisconnectDevice(BMDevice device)
		{
			device.GetConnection().DisconnectDevice(device);
		}
		
		
		//
		// Non network bound stuff
		//
		
		public void AddConnection(INetConnection connection) 
		{
			// Adding the same connection twice keeps a single entry.
			if( !connections.Contains( connection ) ) connections.Add( connection );
		}
	
		public void HandleServerError(string msg)
		{
		}
			
		public void SendPacket (Packet packet, BMDevice toDevice)
		{
		}

		// latch into the device manager events
		public event DeviceConnectionStateEvent DeviceStateChange
		{
			// Subscribing and unsubscribing lock on the manager, so concurrent calls do not lose
			// handlers.
			add{ lock(this){ DeviceStateChangeEvent += value; } } 
			remove{ lock(this){ DeviceStateChangeEvent -= value; } }
		}

		public void HandleDeviceStateChange(INetConnection connection, BMDevice device, ConnectionState from, ConnectionState to)
		{
			// With no subscribers the change is ignored; otherwise the arguments are passed on
			// unchanged.
			if (DeviceStateChangeEvent != null) DeviceStateChangeEvent(connection, device, from, to);
		}


	}
}
