/*
 * A TouchDevice that, when built with a name and id, logs as "Native" and reports DeviceType.Palm.
 */
using ObtaNo.Util.Logging;
using UnityEngine;

namespace ObtaNo.Devices
{
	public class NativeDevice : TouchDevice
	{
		public NativeDevice() : base("","") {
		}
		
		public NativeDevice(string deviceName,string deviceId) : base(deviceName,deviceId) {
			Init();
		}

		protected virtual void Init() 
		{
			logger = LoggerFactory.GetLogger("Native");
			deviceType = DeviceType.Palm;
		}
	}
}
