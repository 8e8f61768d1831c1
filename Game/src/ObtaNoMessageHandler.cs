/*
 * Connects ObtaNo touch devices to one or two paddles and turns device buttons and navigation into
 * game and menu actions. Each handler registers itself in a static slot by playerNum, and Start
 * subscribes every registered handler to connection events once. When a device connects, player 1
 * takes the first device that player 2 does not own. Player 2 takes a device only after player 1
 * has one, and only a different one. Update then passes the device's first touch to the paddle
 * each frame.
 */
using System.Collections;
using UnityEngine;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.IO;

public class ObtaNoMessageHandler : MonoBehaviour {
	
	/// <summary>
	/// Sent to SetTouchInterval two seconds after a device is claimed.
	/// </summary>
	private const float TOUCH_INTERVAL = 0.016f;
	
	public int playerNum;
	public PaddleControl player;
	public TouchDevice myDevice;
	
	public GameObject obtaNoPrefab;
	public bool cacheBMPrefab;
	
	/// <summary>
	/// Each handler reads the other's slot when it claims a device. A playerNum other than 1 or 2
	/// fills neither slot.
	/// </summary>
	public static ObtaNoMessageHandler BMHandler1 = null;	
	public static ObtaNoMessageHandler BMHandler2 = null;
	
	/// <summary>
	/// Set when this handler claims a device, and cleared when that device disconnects, so it
	/// claims at most one device at a time.
	/// </summary>
	private bool _deviceIsSet;
	
	/// <summary>
	/// Each Start calls AddListeners on both handlers, so this flag stops a handler from
	/// subscribing its callbacks twice.
	/// </summary>
	private bool _haveAddedListeners;
	
	/// *** PLUGIN (Unity to ObtaNo) *** ///
	void Start () {
		DontDestroyOnLoad(transform.gameObject);
		if (cacheBMPrefab) {
			DontDestroyOnLoad(obtaNoPrefab);
			SettingsManager.SetRequiredVersion(new System.Version(1, 1, 0));		
		}
		
		BMConnection.getInstance().SetLogoVisible(false);		
		if (playerNum == 1) {
			BMHandler1 = this;	
		} else if (playerNum == 2) {
			BMHandler2 = this;
		}
		Debug.Log ("Start: playerNum=" + playerNum + ", myDevice is null=" + (myDevice == null));

		// Whichever handler starts second also subscribes the first one. Calls that repeat do
		// nothing.
		if (BMHandler1 != null) {
			BMHandler1.AddListeners();
		}
		if (BMHandler2 != null) {
			BMHandler2.AddListeners();
		}
			
	}
	public void AddListeners() {
		if (_haveAddedListeners) return;
		_haveAddedListeners = true;
		Debug.Log ("AddListeners: playerNum=" + playerNum + " : BMHandler1=" + BMHandler1 + " : BMHandler2=" + BMHandler2);
		BMConnection.getInstance().BMStatusChange += OnStatusChange;
		BMConnection.getInstance().DeviceStateChange += OnDeviceStateChange;
	}
	
	/// *** GAME (Within Unity game) *** ///
	void Update () {
		if (myDevice != null && player != null) {
			// Only the first touch is used. A frame with no touches leaves the paddle's last touch
			// as it was.
			TouchState[] myTouches = myDevice.touches;
	
			if (myTouches.Length > 0) {
				player.SetTouch(myTouches[0]);
			}
		}
	}
	
	/// *** CALLBACKS (Aynchronous messages from ObtaNo OS) *** ///
	public void OnPowerShot(string buttonState) {
		// Only the button's release acts, so one press fires once.
		if (buttonState == BMButtonStates.UP_STATE) {
			Debug.Log ("OnPowerShot");
			if (playerNum == 1) {
				EventManager.Instance.SetUsePowerBar();
			} else {
				EventManager.Instance.SetUsePowerBarP2();
			}
		}
	}
	
	public void OnTogglePause(string buttonState) {
		// Button events that arrive while no GameManager exists are ignored.
		if (GameManager.Instance == null) return;
		
		Debug.Log ("OnTogglePause");
		if (buttonState == BMButtonStates.UP_STATE) {
			if (GameManager.Instance.Paused) {
				GameManager.Instance.Resume();
			} else {
				GameManager.Instance.Pause();
			}
		}
	}
	
	public void onNavigationString(string navString) {
		Debug.Log ("onNavigationString: " + navString + " : Player " + playerNum);
		switch (navString) {
		case "activate":
			if (Menu.Instance != null) {
				Menu.Instance.MenuSelect();
			} else {
				// With no menu open, "activate" switches this handler's device to MONKEY_PAD mode.
				BMConnection.getInstance().SetControlMode(myDevice, ControlMode.MONKEY_PAD, "");
			}
			break;
		case "down":
			if (Menu.Instance != null) {
				Menu.Instance.MenuNavigateDown();
			}
			break;
		case "left":
		case "back":
			if (Menu.Instance != null) {
				Menu.Instance.MenuNavigateBack();
			}
			break;
		case "up":
			if (Menu.Instance != null) {
				Menu.Instance.MenuNavigateUp();
			}
			break;
		default:
			break;
		}
	}
	
	public void OnStatusChange(BMStatusEvent status, TouchDevice device) {
		switch (status) {
		case BMStatusEvent.CONFIGURATION_OVERRIDE:
			// Both handlers get this event, but only the owner of the device points the device's
			// messages at itself.
			if (myDevice == device) {
				myDevice.MessageHandler.Client = this;
			}
			break;
		case BMStatusEvent.LOSS_OF_FOCUS:
			if (GameManager.Instance != null) {
				GameManager.Instance.Pause();
			}
			break;
		case BMStatusEvent.FOCUS_REGAIN:
			// Regaining focus does not resume play. The game stays paused until pause is toggled.
			break;
		case BMStatusEvent.APPLICATION_SUSPENDED:
			if (GameManager.Instance != null) {
				GameManager.Instance.Pause();
			}
			break;
		default:
			break;
		}
	}
	
	/// --- OBTANO CONNECTION MANAGEMENT ---///
	public void OnDeviceStateChange(INetConnection connection, BMDevice device, ConnectionState fromState, ConnectionState toState) {
		if (toState != ConnectionState.CONNECTING) {
			Debug.Log ("OnDeviceStateChange: fromState=" + fromState + ", toState=" + toState);
			Debug.Log ("OnDeviceStateChange: playerNum=" + playerNum );
			Debug.Log ("OnDeviceStateChange: myDevice=" + myDevice );
			Debug.Log ("OnDeviceStateChange: deviceIsSet=" + deviceIsSet);
			Debug.Log ("OnDeviceStateChange: device.GetDeviceId=" + device.GetDeviceId());
			// The other handler may not have registered yet.
			Debug.Log ("OnDeviceStateChange: BMHandler1.myDevice is device=" + (BMHandler1 != null && BMHandler1.myDevice == device));
			Debug.Log ("OnDeviceStateChange: BMHandler2.myDevice is device=" + (BMHandler2 != null && BMHandler2.myDevice == device));
			Debug.Log ("----------------------------------------------------------------------------------------------------");
		}
		switch (toState) {
		case ConnectionState.CONNECTING:
			break;
		case ConnectionState.CONNECTED:
			// Both handlers get every CONNECTED event. For example, device A connects first:
			// player 1 claims A, and player 2 skips A either because player 1 already owns it or
			// because player 1 had no device yet. When device B connects, player 1 is already set,
			// so player 2 claims B.
			if (playerNum == 1 && !_deviceIsSet && (BMHandler2 == null || BMHandler2.myDevice != device)) {
				_deviceIsSet=true;
				Debug.Log ("OnDeviceStateChange - ConnectionState.CONNECTED: Setting Device: Player " + playerNum + ", player 2 device is null="+(BMHandler2 == null || BMHandler2.myDevice == null) + ", Device ID=" + device.GetDeviceId());
				myDevice = device as TouchDevice;
				BMConnection.getInstance().SetControlMode(myDevice, ControlMode.TOUCH, "");
				// The touch interval is applied two seconds later, in a coroutine.
				StartCoroutine(SetTouchInterval (myDevice));
			} else if ((playerNum == 2 && !_deviceIsSet) && BMHandler1 != null && (BMHandler1.myDevice != device) && (BMHandler1.myDevice != null)){
				_deviceIsSet=true;
				Debug.Log ("OnDeviceStateChange - ConnectionState.CONNECTED: Setting Device: Player " + playerNum + ", player 1 device is null="+(BMHandler1.myDevice == null) + ",  Device ID=" + device.GetDeviceId());
				myDevice = device as TouchDevice;
				BMConnection.getInstance().SetControlMode(myDevice, ControlMode.TOUCH, "");
				StartCoroutine(SetTouchInterval (myDevice));
			}
			Debug.Log ("OnDeviceStateChange - ConnectionState.CONNECTED: Initial Set: Player " + playerNum + " - " + BMConnection.getInstance() + " : myDevice=" + myDevice);
			Debug.Log ("----------------------------------------------------------------------------------------------------");
			break;
		case ConnectionState.DISCONNECTED:
			if (GameManager.Instance != null) {
				GameManager.Instance.Pause();
			}
			// Any disconnect pauses the game, but only the handler that owned this device clears
			// it, and may then claim the next device that connects.
			if (myDevice == device) {
				myDevice = null;
				_deviceIsSet = false;
			}
			break;
		default:
			break;
		}
	}
	
	/// --- OBTANO TOUCH MANAGEMENT ---///
	IEnumerator SetTouchInterval(BMDevice device) {
		yield return new WaitForSeconds(2.0f);
		BMConnection.getInstance().SetTouchInterval(device, TOUCH_INTERVAL);
	}

	/// <summary>
	/// Read-only view of whether this handler has claimed a device, used in the state-change log.
	/// </summary>
	public bool deviceIsSet {
		get {
			return _deviceIsSet;
		}
	}
}
