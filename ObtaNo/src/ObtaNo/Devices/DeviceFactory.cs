using System;
using ObtaNo.IO;

namespace ObtaNo.Devices
{
	/// <summary>
	/// 
	/// DeviceFactory classes will return appropriate BMDevice objects 
	/// given the Device Type and the command codes delimiting the data
	/// will return a new BMDevice.
	/// 
	/// </summary>
	public abstract class DeviceFactory : IDeviceFactory
	{
		/// <summary>
		/// Creates new devices.
		/// </summary>
		/// <param name="name">The devices name.</param>
		/// <param name="id">The id.</param>
		/// <returns>A newly created device.</returns>
		public abstract BMDevice NewDevice(string name, string id);

		/// <summary>
		/// Gets the factory.
		/// </summary>
		/// <param name="deviceType">Type of the device.</param>
		/// <returns>The devices factory, or null if the device is of an invalid type.</returns>
		public static IDeviceFactory GetFactory(DeviceType deviceType)
		{
			// Device types not listed below leave f null, so callers must check for null.
			IDeviceFactory f = null;
			// Every call returns a new factory; each factory builds a single device class.
			switch(deviceType)
			{
				case DeviceType.iPhone:
					f = new iPhoneDeviceFactory();
					break;
				case DeviceType.Android:
					f = new AndroidDeviceFactory();
					break;
				case DeviceType.Unity:
					f = new UnityDeviceFactory();
					break;
				case DeviceType.Palm:
					f = new PalmDeviceFactory();
					break;
				case DeviceType.Native:
					f = new NativeDeviceFactory();
					break;
			}
			// For example, DeviceType.Palm yields a PalmDeviceFactory whose NewDevice returns a
			// PalmDevice.
			return f;
		}
	}

	public class NativeDeviceFactory : DeviceFactory
	{
		public override BMDevice NewDevice(string name, string id)
		{
			return new NativeDevice(name, id);
		}
	}
	public class PalmDeviceFactory : DeviceFactory
	{
		public override BMDevice NewDevice(string name, string id)
		{
			return new PalmDevice(name, id);
		}
	}

	public class UnityDeviceFactory : DeviceFactory
	{
		public override BMDevice NewDevice(string name, string id)
		{
			return new UnityDevice(name, id);
		}
	}

	public class iPhoneDeviceFactory : DeviceFactory
	{
		public override BMDevice NewDevice(string name, string id)
		{
			return new iPhone(name, id);
		}
	}
	
	public class AndroidDeviceFactory : DeviceFactory
	{
		public override BMDevice NewDevice(string name, string id)
		{
			return new Android(name, id);
		}
	}
}
