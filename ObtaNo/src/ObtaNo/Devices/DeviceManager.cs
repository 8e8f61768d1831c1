using ObtaNo.IO;
using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
	/// <summary>
	/// Knows the local device and kills devices that stopped answering.
	/// </summary>
	public class DeviceManager
	{
		private static DeviceManager instance;
		private static ILogger log = LoggerFactory.GetLogger("DeviceManager");

		private BMDevice localDevice;

		public static DeviceManager GetInstance()
		{
			if (instance == null) instance = new DeviceManager();
			return instance;
		}

		/// <summary>
		/// The host itself, as BMConnection made it.
		/// </summary>
		public BMDevice LocalDevice
		{
			get { return localDevice; }
			set { localDevice = value; }
		}

		/// <summary>
		/// A device is killed by its own connection, which also reports it DISCONNECTED; one that has
		/// no connection yet only leaves the store.
		/// </summary>
		public void KillDevice(BMDevice device)
		{
			AbstractNetConnection connection = device.GetConnection() as AbstractNetConnection;
			if (connection != null)
			{
				connection.KillDevice(device);
			}
			else
			{
				log.Debug("Killing {0} - {1}", device.GetDeviceType(), device.GetDeviceId());
				DeviceStore.GetInstance().RemoveDevice(device);
				device.Dispose();
			}
		}
	}
}
