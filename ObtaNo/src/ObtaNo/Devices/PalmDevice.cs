using System;

using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
    /**
     *  Default PalmDevice, should map to PC
     */
    public class PalmDevice : TouchDevice
    {
		// This is needed so that Activator.CreateInstance doesn't complain.
		public PalmDevice() : base("", "") {}
		
		/// <summary>
		/// Init is virtual and called from this constructor, so an override runs before the
		/// subclass constructor body. The parameterless constructor skips Init.
		/// </summary>
		public PalmDevice(string deviceName, string deviceId) : base(deviceName, deviceId) {
			Init();
		}
		
		protected virtual void Init() {
			logger = LoggerFactory.GetLogger("Android");
			deviceType = DeviceType.Palm;
		}
    }
}
