/*
 * Extends AbstractDevice with an acceleration channel (1) and a touch channel (2) beside the
 * message channel (3), all created by CreateChannels once a remote address is known. Incoming
 * acceleration is cached as a Vector3. Touch sets are handed to the touch manager under
 * touchLocker. After either update, subscribers of AccelerationChanged or TouchChanged are
 * notified. Outgoing calls go through the message channel and are sent only while the device is
 * CONNECTED.
 */
using ObtaNo.IO;
using UnityEngine;
using ObtaNo.Util.Logging;

namespace ObtaNo.Devices
{
	// this is the API that the game uses 
	public class TouchDevice : AbstractDevice
	{
		protected static int ACCELERATION_CHANNEL = 1;
		protected static int TOUCH_CHANNEL = 2;
		
		// messages
		public object touchLocker = new object();
		
		// acceleration
		protected Vector3 M_acceleration;
		// touches
		protected TouchState[] M_touches;
		
		protected ITouchManager touchManager;

		private AccelerometerChangedEventHandler AccelerationChangedEvent;
		private TouchChangedEventHandler TouchChangedEvent;
	
		/// <summary>
		/// Leaves TouchManager unset; only the named constructor installs a DefaultTouchManager.
		/// </summary>
		public TouchDevice()
		{
		}
		
		public TouchDevice(string deviceName,string deviceId) : base(deviceName,deviceId) {
			TouchManager = new DefaultTouchManager();
		}

		public event AccelerometerChangedEventHandler AccelerationChanged
		{ add{ lock(this){ AccelerationChangedEvent += value; } }
			remove{ lock(this){ AccelerationChangedEvent -= value; } } }

		public event TouchChangedEventHandler TouchChanged
		{ add{ lock(this){ TouchChangedEvent += value; } }
			remove{ lock(this){ TouchChangedEvent -= value; } } }
		
		// API
		public void SendMessage(string method)
		{
			SendMessage(method,(Responder)null);
		}

		public void SendMessage(string method, params object[] paramsList)
		{
			SendMessage(method,null, paramsList);
		}
	
		public void SendMessage(string method,Responder responder, params object[] paramsList)
		{
			// Calls made while not CONNECTED are dropped without error or response.
			if(connectionState == ConnectionState.CONNECTED) {
				messageChannel.Call(this,method,responder, paramsList);
			}
		}
		
		public void SetControlMode(ControlMode mode)
		{
			SetControlMode(mode,"");
		}
		
		public void SetControlMode(ControlMode mode, string currentInput)
		{
			// The mode travels as its int value, followed by the current input string.
			SendMessage("setControlMode",null,(int)mode,currentInput);
		}

		

		public override void CreateChannels(BMAddress remoteAddress)
		{
			// A null address creates no channels and leaves channelsCreated false.
			if (remoteAddress != null)
			{
				base.CreateChannels(remoteAddress);
				CreateAccelerationChannel(remoteAddress);
				CreateTouchChannel(remoteAddress);	
			}
			
		}
		
		
		protected void CreateAccelerationChannel(BMAddress remoteAddress) 
		{
			AccelerationChannel accelChan = new AccelerationChannel(ACCELERATION_CHANNEL);
			accelChan.AccelerationReceived += AccelerationReceived;
			AddChannel(accelChan);
		}

		protected void CreateTouchChannel(BMAddress remoteAddress) 
		{
			TouchConnection touchChan = new TouchConnection(TOUCH_CHANNEL);
			touchChan.TouchReceived += TouchReceived;
			AddChannel(touchChan);
		}
		
		public void AccelerationReceived(object sender, AccelerationChangedEventArgs e)
		{
			M_acceleration = e.AccelerationState.ToVector3();
			if( AccelerationChangedEvent != null )
			{
				AccelerationChangedEvent(this,e);
			}
		}

		public void TouchReceived(object sender, TouchChangedEventArgs e)
		{
			// The manager is updated under the same lock that touchCount takes, and subscribers
			// are called only after the lock is released.
			lock (touchLocker)
			{
				touchManager.SetTouches(e.TouchSet.Touches);
			}
			
			if(TouchChangedEvent != null)
			{
				TouchChangedEvent(this,e);
			}
		}

		public Vector3 acceleration
		{
			get
			{
				return M_acceleration;
			}
		}

		public int touchCount 
		{
			get 
			{
				lock(touchLocker) 
				{ 
					// Before any touch set has arrived, the count is 0.
					if (touchManager.touches != null) return touchManager.touches.Length;
				}
				return 0;
			}
		} 
		
		public TouchState[] touches
		{
			get
			{
				return touchManager.touches;
			}
		}
		
		public ITouchManager TouchManager
		{
			get{ return touchManager; }
			set{ touchManager = value; }
		}
		
		public object Client
		{
			// Works only after CreateChannels has built the message channel.
			set { messageChannel.Client = value; }
		}
	}

}
