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

		public BMDevice LocalDevice
		{
			get { return localDevice; }
			set { localDevice = value; }
		}

		public void KillDevice(BMDevice device)
		{
		}
	}
}
