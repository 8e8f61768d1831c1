/*
 * Tracks how long it has been since each device in the shared device store was last heard from,
 * and raises events when devices are added, found or dropped. The constructor gets the store
 * singleton and starts a repeating System.Timers.Timer at once, so CheckAlive runs on pool threads
 * from construction onward, independent of StartDiscovery. Each tick scans the store's list and
 * hands the first active device that has been silent too long to KillDevice. Subclasses may
 * override KillDevice, which by default only raises DeviceKilled. Subclasses call
 * HandleDeviceAdded and HandleDiscoveryComplete to raise the other two events.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using ObtaNo.IO;
using ObtaNo.Devices;
using ObtaNo.Util.Logging;

namespace ObtaNo.Discovery
{

    public class AbstractDiscoveryService : IDiscoveryService
    {

        protected static ILogger logger = LoggerFactory.GetLogger("AbstractDiscovery");


        protected System.Timers.Timer checkAliveTimer;
        protected IDeviceStore deviceStore;

        protected bool closing = false;

        /// <summary>
        /// These are silence limits in milliseconds: keepAliveTimer applies to CONNECTED devices
        /// and pingAliveTimer to devices in every other state.
        /// </summary>
        private int keepAliveTimer = SettingsManager.MAX_KEEPALIVE_TIMER;
        private int pingAliveTimer = SettingsManager.MAX_ALIVE_TIMER;



        public AbstractDiscoveryService()
        {
            deviceStore = DeviceStore.GetInstance();

            StartAliveTimer();
        }

        public virtual void StartDiscovery()
        {
            closing = false;
        }

        public virtual void StopDiscovery()
        {
            closing = true;
        }

        public virtual void Dispose()
        {
            StopDiscovery();
            // Stopping the timer ends the liveness checks; otherwise Elapsed would keep firing
            // after disposal.
            if (checkAliveTimer != null) checkAliveTimer.Stop();
        }

        public event DiscoveryCompleteEvent DiscoveryComplete;
        public event DeviceKilledEvent DeviceKilled;
        public event DeviceAddedEvent DeviceAdded;

        protected void HandleDeviceAdded(BMDevice device)
        {
            if (DeviceAdded != null) DeviceAdded(device);
        }

        protected void HandleDiscoveryComplete(List<BMDevice> devices)
        {
            if (DiscoveryComplete != null) DiscoveryComplete(devices);
        }

        protected int KeepAliveTimer
        {
            get { return keepAliveTimer; }
            set { keepAliveTimer = value; }
        }

        protected int PingAliveTimer
        {
            get { return pingAliveTimer; }
            set { pingAliveTimer = value; }
        }

        protected virtual void StartAliveTimer()
        {
            checkAliveTimer = new System.Timers.Timer(SettingsManager.ALIVE_TIMER_FREQ);
            checkAliveTimer.Elapsed += new ElapsedEventHandler(CheckAlive);
            checkAliveTimer.Start();
        }

        protected virtual void CheckAlive(Object sender, ElapsedEventArgs e)
        {
            long now = DateTime.Now.Ticks;

            if (deviceStore.Size() > 0)
            {
                foreach (BMDevice device in deviceStore.ToList())
                {

                    if (device.GetActive())
                    {
                        TimeSpan dif = new TimeSpan(now - device.GetAlive().Ticks);

                        // Example: for a device last heard 3000 ms ago, a CONNECTED device is
                        // dropped if KeepAliveTimer is below 3000, and any other device is dropped
                        // if PingAliveTimer is below 3000.
                        int timerCheck = (device.GetConnectionState() == ConnectionState.CONNECTED) ? KeepAliveTimer : PingAliveTimer;

                        if (dif.Ticks / TimeSpan.TicksPerMillisecond > timerCheck)
                        {

                            // give the device a little timer after connection to ping the alive timer
                            // for connected devices
                            if (device.GetConnectionState() == ConnectionState.CONNECTED)
                            {
                                TimeSpan conDif = new TimeSpan(now - device.GetConnectionTime().Ticks);
                                logger.Debug("Time since Connectiong: " + (conDif.Ticks / TimeSpan.TicksPerMillisecond));


                                // A connected device is spared while fewer than 2000 ms have
                                // passed since GetConnectionTime, which gives it time to send its
                                // first keep-alive.
                                if ((conDif.Ticks / TimeSpan.TicksPerMillisecond) < 2000)
                                {
                                    continue;
                                }
                            }

                            logger.Debug("No data received for {0}ms [{1}ms]",
                                (dif.Ticks / TimeSpan.TicksPerMillisecond), timerCheck);

                            KillDevice(device);
                            // At most one device is killed per tick; other timed-out devices are
                            // handled on later ticks.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only raises DeviceKilled; nothing in this method removes the device from the store.
        /// </summary>
        public virtual void KillDevice(BMDevice device)
        {

            if (DeviceKilled != null)
            {
                DeviceKilled(device);
            }
        }

    }
}
