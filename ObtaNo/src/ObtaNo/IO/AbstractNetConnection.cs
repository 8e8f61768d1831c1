/*
 * Base for network connections that stamps outgoing packets with the local device's identity and
 * drops devices that stop pinging. The device store and local device come from singletons at
 * construction. Once StartAliveTimer runs, CheckAlive fires on a timer thread and kills at most
 * one stale device per tick through DeviceManager. Dispose stops the timer, and the static
 * disposing flag makes any check still firing return at once.
 */
using System;
using System.Threading;

using ObtaNo.Devices;

using ObtaNo.Util.Logging;
using ObtaNo.Discovery;

namespace ObtaNo.IO
{
	
	
	public abstract class AbstractNetConnection : INetConnection {

        static ILogger logger = LoggerFactory.GetLogger("AbstractConnection");
		
		public static bool disposing = false;
		
		private Timer checkAliveTimer;
		
		protected IDeviceStore deviceStore = DeviceStore.GetInstance();
		
		protected BMDevice localDevice ;		

		public AbstractNetConnection()
		{
			localDevice = DeviceManager.GetInstance().LocalDevice;
		}
		
		private void StartAliveTimer() {
			
			// The first check runs after 1000 ms, then every ALIVE_TIMER_FREQ milliseconds.
			checkAliveTimer = new Timer(CheckAlive, null, 1000, SettingsManager.ALIVE_TIMER_FREQ);
			
		}
		
		protected void WriteLocalHeaders(Packet packet){
			// Without a local device the packet's headers are left as they are.
			if (localDevice != null) {
				packet.DeviceId = localDevice.GetDeviceId ();
				packet.DeviceName = localDevice.GetDeviceName ();
				packet.DeviceType = localDevice.GetDeviceType ();
			}
		}

		
		protected abstract void CreateInterface();
		
		// Accessible Methods
		public abstract void ConnectDevice(BMDevice device);
		public abstract void DisconnectDevice(BMDevice device);
		public abstract void ProcessPacket(Packet packet);
		public abstract void SendPacket(Packet packet, BMAddress address);
		public abstract void SendPacket(Packet packet, BMDevice device);
		public abstract void SendPacketToAllDevices(Packet packet);
		
		private void CheckAlive(object stateInfo) {
			if (disposing)
				return;
			
			long now = DateTime.Now.Ticks;
			
			if (this.deviceStore.Size() > 0) {
				foreach (BMDevice device in this.deviceStore.ToList()) {
					
					if (device.GetActive()) {
						TimeSpan diff = new TimeSpan(now - device.GetAlive().Ticks);
						
						// Connected devices are judged against the keepalive limit, all others
						// against the alive limit.
						int maxTimer = (device.GetConnectionState() == ConnectionState.CONNECTED) ? SettingsManager.MAX_KEEPALIVE_TIMER : SettingsManager.MAX_ALIVE_TIMER;
						
						// Ticks are 100 ns units, so dividing by TicksPerMillisecond gives
						// milliseconds. Example: last ping 5000 ms ago with a 3000 ms limit
						// triggers a kill.
						if (diff.Ticks/TimeSpan.TicksPerMillisecond > maxTimer) {
						
							if (device.GetConnectionState() == ConnectionState.CONNECTED) {
								
								// A connected device whose connection is under 2000 ms old is
								// skipped even when its ping is overdue.
								TimeSpan diffConnect = new TimeSpan(now - device.GetConnectionTime().Ticks);
								
								// We want some wnd time here...
								if (diffConnect.Ticks/TimeSpan.TicksPerMillisecond < 2000) {
									continue;	
								}
							}
							
							logger.Debug("No ping received for {0}ms",diff.Ticks/TimeSpan.TicksPerMillisecond);

							DeviceManager.GetInstance().KillDevice(device);
							// Only one device is killed per tick; any other stale devices wait for
							// later ticks.
							break;
						}
					}
				}
			}
		}

		public virtual void KillDevice(BMDevice device)
		{
			logger.Debug("Killing {0} - {1}", device.GetDeviceType(), device.GetDeviceId());
			this.deviceStore.RemoveDevice(device);
			device.Dispose();
		}
		
		public virtual void Dispose() {
			if (this.checkAliveTimer != null) {
				this.checkAliveTimer.Dispose();
			}
		}

		public virtual void HandleServerError (string msg)
		{
			
		}
	}
}
