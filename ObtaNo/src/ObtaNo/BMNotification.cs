using ObtaNo.Util.Logging;

namespace ObtaNo
{
	public enum BMNotificationType
	{
		INFO,
		ERROR
	}

	/// <summary>
	/// A message for the player, shown on the devices panel: an error becomes the panel's fatal
	/// error, information its current message. Only fields are set, since Handshake calls this on a
	/// socket's thread.
	/// </summary>
	public class BMNotification
	{
		private static ILogger log = LoggerFactory.GetLogger("BMNotification");

		public static void Show(string message, BMNotificationType type)
		{
			if (type == BMNotificationType.ERROR) log.Error(message);
			else log.Info(message);

			BMDevicesAvailable panel = BMDevicesAvailable.Instance;
			if (!panel) return;
			if (type == BMNotificationType.ERROR)
			{
				panel.hasFatalError = true;
				panel.fatalErrorMsg = message;
			}
			else
			{
				panel.currentErr = message;
			}
		}
	}
}
