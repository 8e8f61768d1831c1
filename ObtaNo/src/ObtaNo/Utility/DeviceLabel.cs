using System.Collections.Generic;
using UnityEngine;
using ObtaNo.Devices;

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
		/// <summary>
		/// The panel's label list, one label per found device.
		/// </summary>
		public static List<DeviceLabel> deviceList;
		public static float padding = 5f;
		/// <summary>
		/// The id of the device whose label is open; clicking a label opens it and closes the others.
		/// </summary>
		public static string selectedID = "";

		private const float width = 320f;
		private const float barHeight = 40f;
		private const float dropHeight = 50f;
		private const float openStep = 10f;

		public BMDevice device;
		/// <summary>
		/// True while the selected label grows to its open height.
		/// </summary>
		public bool isOpening;
		/// <summary>
		/// Fades in from 0 as the label is first drawn.
		/// </summary>
		public float alpha;

		private float height = barHeight;

		public DeviceLabel(BMDevice device)
		{
			this.device = device;
		}

		public float Height
		{
			get { return height; }
		}

		/// <summary>
		/// Draws the label at y and returns the y of the next one. The button shows once the label is
		/// open; connect does nothing when canConnectMore is false.
		/// </summary>
		public float Draw(float y, bool canConnectMore)
		{
			bool selected = device.GetDeviceId() == selectedID;
			height = selected ? Mathf.Min(height + openStep, barHeight + dropHeight) : barHeight;
			isOpening = selected && height < barHeight + dropHeight;
			alpha = Mathf.Min(alpha + 0.1f, 1f);

			if (GUI.Button(new Rect(0, y, width, barHeight), bg, "label"))
			{
				selectedID = selected ? "" : device.GetDeviceId();
			}
			ConnectionState state = device.GetConnectionState();
			GUI.DrawTexture(new Rect(10, y + 8, 24, 24), state == ConnectionState.CONNECTED ? connectedIcon : disconnectedIcon);
			GUI.Label(new Rect(44, y + 10, 260, 20), device.GetDeviceName());

			if (selected)
			{
				GUI.DrawTexture(new Rect(0, y + barHeight, width, height - barHeight), dropBG);
				if (!isOpening)
				{
					Rect button = new Rect(110, y + barHeight + 5, 100, 40);
					if (state == ConnectionState.CONNECTED)
					{
						if (GUI.Button(button, disconnectButton, "label")) BMConnection.getInstance().DisconnectDevice(device);
					}
					else if (state == ConnectionState.CONNECTING)
					{
						if (GUI.Button(button, cancelButton, "label")) BMConnection.getInstance().DisconnectDevice(device);
					}
					else if (GUI.Button(button, connectButton, "label") && canConnectMore)
					{
						BMConnection.getInstance().ConnectDevice(device);
					}
				}
			}

			return y + height + padding;
		}
	}
}
