using System.Collections.Generic;
using UnityEngine;

namespace ObtaNo.Utility
{
	/// <summary>
	/// One row of the devices panel: a found device's name and state, and its connect, cancel or
	/// disconnect button.
	/// </summary>
	public class DeviceLabel
	{
		public static Texture2D bg;
		public static Texture2D dropBG;
		public static Texture2D connectedIcon;
		public static Texture2D disconnectedIcon;
		public static Texture2D connectButton;
		public static Texture2D disconnectButton;
		public static Texture2D cancelButton;
		public static List<DeviceLabel> deviceList;
		public static float padding = 5f;
		public static string selectedID = "";

		public BMDevice device;
		public bool isOpening;
		public float alpha;

		public DeviceLabel(BMDevice device)
		{
			this.device = device;
		}

		public float Height
		{
			get { return 0f; }
		}

		public float Draw(float y, bool canConnectMore)
		{
			return y;
		}
	}
}
