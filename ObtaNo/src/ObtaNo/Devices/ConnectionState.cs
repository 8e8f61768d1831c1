/*
 * Declares the ordered connection states, the touch phase cast from the phone's int, the handler
 * delegates for touch and acceleration events, and the contracts for a device store, a device
 * factory and a touch manager. DefaultTouchManager is the one concrete type here; it only
 * remembers the last touch array it was given.
 */
using System;
using System.Collections.Generic;
using ObtaNo.IO;

namespace ObtaNo.Devices
{
	/// <summary>
	/// Ordered: NetChannel.Connect compares states with less-than.
	/// </summary>
	public enum ConnectionState
	{
		/// <summary>
		/// Members take the values 0 to 5 in the order written, so moving or inserting a state
		/// changes the outcome of any less-than comparison made on them.
		/// </summary>
		NOT_CONNECTED,
		AVAILABLE,
		CONNECTING,
		CONNECTED,
		RECONNECTING,
		DISCONNECTED
	}

	/// <summary>
	/// Cast from and to the phone's int phase.
	/// </summary>
	public enum TouchPhase
	{
	}

	public delegate void AccelerationReceivedEventHandler(object sender, AccelerationChangedEventArgs e);
	public delegate void TouchReceivedEventHandler(object sender, TouchChangedEventArgs e);
	public delegate void AccelerometerChangedEventHandler(object sender, AccelerationChangedEventArgs e);
	public delegate void TouchChangedEventHandler(object sender, TouchChangedEventArgs e);

	public interface IDeviceStore
	{
		void AddDevice(BMDevice device);
		void RemoveDevice(BMDevice device);
		bool ContainsDevice(string deviceId);
		BMDevice GetDevice(string deviceId);
		BMDevice GetDevice(DeviceType type, string deviceId);
		int Size();
		BMDevice[] ToArray();
		List<BMDevice> ToList();
	}

	public interface IDeviceFactory
	{
		BMDevice NewDevice(string name, string id);
	}

	public interface ITouchManager
	{
		TouchState[] touches { get; }
		void SetTouches(TouchState[] touches);
	}

	/// <summary>
	/// Keeps the last touch set the device sent.
	/// </summary>
	public class DefaultTouchManager : ITouchManager
	{
		/// <summary>
		/// Starting with an empty array means touches is never null, even before the first
		/// SetTouches.
		/// </summary>
		private TouchState[] current = new TouchState[0];

		public TouchState[] touches
		{
			get { return current; }
		}

		public void SetTouches(TouchState[] touches)
		{
			// A null argument becomes an empty array. Any other array is kept by reference, not
			// copied, so later changes the caller makes to it show through touches.
			current = touches ?? new TouchState[0];
		}
	}
}
