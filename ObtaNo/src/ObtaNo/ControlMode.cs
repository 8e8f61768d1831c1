namespace ObtaNo
{
	/// <summary>
	/// The phone's control modes, sent to it as an int by TouchDevice.SetControlMode.
	/// </summary>
	public enum ControlMode
	{
		TOUCH,
		MONKEY_PAD,
		MenuControls,
		OffScreen
	}

	public enum BMStatusEvent
	{
		CONFIGURATION_OVERRIDE,
		LOSS_OF_FOCUS,
		FOCUS_REGAIN,
		APPLICATION_SUSPENDED,
		SHOWDEVICES,
		HIDEDEVICES
	}

	public class BMButtonStates
	{
		public static string UP_STATE = "up";
	}
}
