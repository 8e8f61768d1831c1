using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
	/// <summary>
	/// An Android phone: a touch device like the iPhone.
	/// </summary>
	public class Android : TouchDevice
	{
		public Android() : base("", "")
		{
			Init();
		}

		public Android(string deviceName, string deviceId) : base(deviceName, deviceId)
		{
			Init();
		}

		protected virtual void Init()
		{
			logger = LoggerFactory.GetLogger("Android");
			deviceType = DeviceType.Android;
		}
	}

	/// <summary>
	/// Another Unity program acting as a device.
	/// </summary>
	public class UnityDevice : TouchDevice
	{
		private UnityDevice() : this("", "")
		{
		}

		public UnityDevice(string deviceName, string deviceId) : base(deviceName, deviceId)
		{
			logger = LoggerFactory.GetLogger("UnityDevice");
			deviceType = DeviceType.Unity;
		}
	}

	/// <summary>
	/// The iPhone build's reference store; nothing needs holding here.
	/// </summary>
	public static class iPhoneRefStorage
	{
		public static void init()
		{
		}
	}
}
