namespace ObtaNo
{
	public enum BMNotificationType
	{
		INFO,
		ERROR
	}

	/// <summary>
	/// A message for the player.
	/// </summary>
	public class BMNotification
	{
		public static void Show(string message, BMNotificationType type)
		{
		}
	}
}
