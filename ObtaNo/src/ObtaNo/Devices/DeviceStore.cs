using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;


using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
	/**
	 * Stores the devices for any ObtaNo service.
	 */
    public class DeviceStore : IDeviceStore, IDisposable
    {
		
		/**
		 * Singleton instance of the device store
		 */
		private static IDeviceStore instance;
		
		/**
		 * Method to get the singleton instance of the device store
		 */
		public static IDeviceStore GetInstance() {
			// The store is created on first use. Clear() nulls the instance, so the next call
			// builds a fresh store.
			if (instance == null) instance = new DeviceStore();
			return instance;
		}
		
		private static ILogger log = LoggerFactory.GetLogger("DeviceStore");
		// Using hashtables since they are threadsafe
		protected Hashtable devices = Hashtable.Synchronized(new Hashtable());
		
        /**
         * Disposes this service and it's devices
         */
        public void Dispose()
        {
			lock(devices.SyncRoot) {
				IDictionaryEnumerator typeEnumerator = devices.GetEnumerator();
				while (typeEnumerator.MoveNext()) {
					Hashtable deviceTable = (Hashtable)typeEnumerator.Value;
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						BMDevice device = (BMDevice)devEnumerator.Value;
						// Null entries are skipped. Unlike Clear(), this leaves the singleton
						// instance set.
						if (device != null) device.Dispose();
					}
					deviceTable.Clear();
				}
				
				devices.Clear();
			}
        }

        /**
         * Adds device to the known devices
         * @param device
         */
        public void AddDevice(BMDevice device)
        {
            // A null id is rejected, but an empty id is accepted.
            if (device.GetDeviceId() == null)
            {
                throw new Exception("Trying to add a device to the DeviceStore without a valid id");
            }
            
			lock(devices.SyncRoot) {
				// First check to see if it has that type in it
				DeviceType type = device.GetDeviceType();
				// A per-type table is created for the first device of that type and is never
				// removed, even once it is empty.
				if (!devices.ContainsKey(type)) {
					log.Debug("adding the device: " + type + " " + device.GetDeviceId());
					devices.Add(type, Hashtable.Synchronized(new Hashtable()));
				}
				
				Hashtable deviceTable = (Hashtable)devices[type];
				if (deviceTable.Contains(device.GetDeviceId())) {
					log.Warn("Trying to add a device to the DeviceStore that's already in there!");
				}
				
				// A duplicate id only logs a warning. The new device replaces the old one, and the
				// old one is not disposed.
				deviceTable[device.GetDeviceId()] = device;
				
			}
        }

        /**
         * Removes device from known devices
         * @param device
         */
        public void RemoveDevice(BMDevice device)
        {
			lock(devices.SyncRoot) {
				// The lookup uses the device's current type, so it must match the type it was
				// added under.
				DeviceType type = device.GetDeviceType();
				if (devices.ContainsKey(type)) {
					Hashtable deviceTable = (Hashtable)devices[type];
					deviceTable.Remove(device.GetDeviceId());
				}
			}
        }

        /**
         * returns if it contains the device
         * @param device
         * @return
         */
        public bool ContainsDevice(BMDevice device)
        {
			lock(devices.SyncRoot) {
				if (!devices.ContainsKey(device.GetDeviceType())) {
					return false;
				}
				
				Hashtable table = (Hashtable)devices[device.GetDeviceType()];
			
				return table.ContainsKey(device.GetDeviceId());
			}
        }

        /**
         * returns if it contains the device id
         * @param id
         * @return
         */
        public bool ContainsDevice(String id)
        {
			lock(devices.SyncRoot) {
				// Every type is scanned, so an id stored under two types matches the first one
				// found.
				IDictionaryEnumerator typeEnumerator = devices.GetEnumerator();
				while (typeEnumerator.MoveNext()) {
					Hashtable deviceTable = (Hashtable)typeEnumerator.Value;
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						BMDevice device = (BMDevice)devEnumerator.Value;
						if (device.GetDeviceId() == id) {
							return true;
						}
					}
				}
				
				return false;
			}
        }

        /**
         * Gets devices by id and type
         * @param type
         * @param id
         * @return device
         */
        public BMDevice GetDevice(DeviceType type, String id)
        {
			lock(devices.SyncRoot) {
				if (devices.ContainsKey(type)) {
					Hashtable deviceTable = (Hashtable)devices[type];
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						BMDevice device = (BMDevice)devEnumerator.Value;
						if (device.GetDeviceId() == id) {
							return device;
						}
					}
				}
				
				return null;
			}       
        }

        /**
         * Gets device by id
         * @param id
         * @return device
         */
        public BMDevice GetDevice(String id)
        {
			lock(devices.SyncRoot) {
				IDictionaryEnumerator typeEnumerator = devices.GetEnumerator();
				while (typeEnumerator.MoveNext()) {
					Hashtable deviceTable = (Hashtable)typeEnumerator.Value;
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						BMDevice device = (BMDevice)devEnumerator.Value;
						if (device.GetDeviceId() == id) {
							return device;
						}
					}
				}
				
				return null;
            }
        }

		/**
		 * Gets the array of devices
		 */
		public BMDevice[] ToArray() {
			// ToList copies under the lock, so the array is a snapshot and later store changes do
			// not affect it.
			List<BMDevice> allDevices = ToList();
			BMDevice[] devArr = new BMDevice[allDevices.Count];
			allDevices.CopyTo(devArr);
			return devArr;
		}
		
        /**
         * Get all the devices of the certain type
         * @param type
         * @return
         */
        public BMDevice[] GetDevicesOfType(DeviceType type)
        {
			lock (devices.SyncRoot) {
				if (devices.ContainsKey(type)) {
					// The count is read under the same lock as the enumeration, so the array size
					// matches the items filled.
					BMDevice[] devArr = new BMDevice[((Hashtable)devices[type]).Count];
					Hashtable deviceTable = (Hashtable)devices[type];
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					int i = 0;
					while (devEnumerator.MoveNext()) {
						devArr[i] = (BMDevice)devEnumerator.Value;
						i++;
					}
					return devArr;
				}
				
				return new BMDevice[0];
			}
        }

        /**
         * gets device by the socket
         * @param socket
         * @return
         */
        public BMDevice GetDeviceBySocket(IO.BMSocket socket)
        {
			lock(devices.SyncRoot) {
				IDictionaryEnumerator typeEnumerator = devices.GetEnumerator();
				while (typeEnumerator.MoveNext()) {
					Hashtable deviceTable = (Hashtable)typeEnumerator.Value;
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						BMDevice device = (BMDevice)devEnumerator.Value;
						if (device.GetSocket() == socket) {
							return device;
						}
					}
				}
				
				return null;
			}
        }

        /**
         * Returns a list of all the devices.
         * @return
         */
        public List<BMDevice> ToList()
        {
			lock(devices.SyncRoot) {
	            List<BMDevice> allDevices = new List<BMDevice>();
				IDictionaryEnumerator typeEnumerator = devices.GetEnumerator();
				while (typeEnumerator.MoveNext()) {
					Hashtable deviceTable = (Hashtable)typeEnumerator.Value;
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						allDevices.Add((BMDevice)devEnumerator.Value);
					}
				}
				
	            return allDevices;
			}
        }

        /**
         * Clears the device store of any devices
         */
        public void Clear()
        {
			// After Clear this object holds no table, and any further call on it fails. Fetch a
			// new store from GetInstance.
			lock(devices.SyncRoot) {
				foreach (Hashtable deviceTable in devices.Values) {
					IDictionaryEnumerator devEnumerator = deviceTable.GetEnumerator();
					while (devEnumerator.MoveNext()) {
						BMDevice device = (BMDevice)devEnumerator.Value;
						device.Dispose();
					}
					deviceTable.Clear();
				}
				devices.Clear();
				devices = null;
				instance = null;
			}
        }

        /**
         * Returns how many devices we have
         * @return
         */
        public int Size()
        {
            int count = 0;

			// The total is the sum of the per-type tables.
			lock(devices.SyncRoot) {
				foreach (Hashtable deviceTable in devices.Values) {
					count += deviceTable.Count;
				}
			}
			
            return count;
        }
    }
}
