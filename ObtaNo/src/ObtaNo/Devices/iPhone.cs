using System;
using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
	/// <summary>
	/// This class represents the iPhone device.
	/// </summary>
	public class iPhone : TouchDevice
	{
		private static string VIBRATE_MESSAGE = "vibrate";
		private static string SYSTEM_SOUND_MESSAGE = "playSystemSound";
		
		public iPhone(): base() {
			Init();
		}
		
		public iPhone(String deviceName, String deviceId): base(deviceName, deviceId) {
			Init();
		}
		
		/// <summary>
		/// Both constructors call this. A subclass override runs before that subclass's own
		/// constructor body.
		/// </summary>
		protected virtual void Init()
		{
			logger = LoggerFactory.GetLogger("iPhone");
			deviceType = DeviceType.iPhone;

			iPhoneRefStorage.init();
		}
		
		/// <summary>
		/// Causes the device to vibrate
		/// </summary>
		public void Vibrate(){
			SendMessage(VIBRATE_MESSAGE);
		}
		
		/// <summary>
		/// Plays a short iPhone system sound
		/// </summary>
		public void PlaySystemSound() {
			SendMessage(SYSTEM_SOUND_MESSAGE);
		}
		
	}
	
	public static class iPhoneConstants
	{
		/// <summary>
		/// These are the default control resolution's 480 x 320 with the two values swapped.
		/// </summary>
		public static float SCREEN_WIDTH = 320;
		public static float SCREEN_HEIGHT = 480;
	}
	
}
