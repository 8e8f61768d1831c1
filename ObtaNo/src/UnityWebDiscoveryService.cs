using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

using ObtaNo;
using ObtaNo.IO;
using ObtaNo.Devices;
using ObtaNo.Discovery;
using ObtaNo.Util.Logging;

/**
 * The Web discovery service is a type of discovery service that uses a
 * web registry server to find devices.
 * 
 * It basically periodically asks the server what devices are available.
 */
public class UnityWebDiscoveryService : UnityAbstractDiscoveryService, IDiscoveryService {

	private static ILogger log = LoggerFactory.GetLogger("UnityWebService");
    /// <summary>
    /// This is static, so the URL constructor overwrites it for every instance.
    /// </summary>
    public static string HostURL = "http://203.0.113.11:8080/bmregistry/BMRegistry";
	// This might get annoying since we are polling...
	public static float CheckUpdateDuration = 10f; //seconds
	protected bool isChecking = false;
	protected float checkTime = 0;

	public event DiscoveryCompleteEvent DiscoveryComplete;
	
	/**
	 * Creates a new discovery service with default HostURL
	 */
	public UnityWebDiscoveryService () {
		// Since we're using the web to discover, we should probably
		// disable the regular polling for devices tha try to connect.
		PingAliveTimer = 1000000000;
	}
	
	/**
	 * Creates a new discovery service with the given HostURL
	 * @param serviceURL - the url to query to discover connected devices
	 */
	public UnityWebDiscoveryService(String serviceURL) : this() {
		HostURL = serviceURL;
		
	}
	
	public override void StartDiscovery ()
	{
		// On startup, just start it checking right away
		isChecking = true;
		// Setting checkTime to now makes the next Update poll at once.
		checkTime = Time.realtimeSinceStartup;
		base.StartDiscovery ();
	}
	
	/**
	 * Unity's update method. Make sure to call this from a GameObject if
	 * you're overriding this method.
	 */
	protected void Update() {
		// Update only runs when Unity drives this component.
		if (isChecking) {
			// Check if it's ready yet
			if (Time.realtimeSinceStartup >= checkTime) {
				StartCoroutine(CheckWeb());
				// The next poll is timed from when this request starts, not from when it ends. A
				// start at 5.0 gives the next poll at 15.0 even if the reply is still pending.
				checkTime = Time.realtimeSinceStartup + CheckUpdateDuration;
			}
		}
	}
	
	/**
	 * Check web is run as a coroutine and polls the device url set to determine
	 * what devices are currently available.
	 */
	protected IEnumerator CheckWeb() {
		string url = "";
		// First check if we are SELRINIA wifi
		if (SettingsManager.isEvteBex) {
			url = HostURL + "?action=list&app=" + SettingsManager.SFCUID;
			WWW www = new WWW(url);
			yield return www;
			
			if (www.error != null) {
				log.Error(www.error);
			} else {
				ParseWebResponse(www.text);
			}
		}
		
		url = HostURL + "?action=list&app=" + SettingsManager.UID;
		WWW webPage = new WWW(url);
		yield return webPage;
		
		if (webPage.error != null) {
			log.Error(webPage.error);
		} else {
			ParseWebResponse(webPage.text);
		}
	}
	
	protected void ParseWebResponse(string str) {
		// The body must be a JSON array of nodes. type must parse as an int and localAddress as an
		// IP, otherwise parsing throws.
		ResponseDeviceNode[] devices = JsonMapper.ToObject<ResponseDeviceNode[]>(str);
		List<BMDevice> allDevices = new List<BMDevice>();
		foreach (ResponseDeviceNode node in devices) {
			log.Debug(node.name + " " + node.localAddress);
			BMDevice device = DeviceFactory.GetFactory((DeviceType)int.Parse(node.type)).NewDevice(node.name, node.id);
			device.CreateChannels(new BMAddress(System.Net.IPAddress.Parse(node.localAddress), node.unreliablePort, node.reliablePort));
			device.UpdateConnectionState(ConnectionState.AVAILABLE);
			allDevices.Add(device);
		}
		
		// Each poll builds new device objects, none of them are put in the DeviceStore, and the
		// event fires even for an empty list.
		if (DiscoveryComplete != null) DiscoveryComplete(allDevices);
	}
	
	public override void StopDiscovery() {
		logger.Debug("STOPPING UNITY WEB DISCOVERY");
		// This stops new polls only. Requests already running still finish and parse.
		isChecking = false;
		base.StopDiscovery();
	}

	public override void KillDevice (BMDevice device)
	{
		base.KillDevice(device);
		StartCoroutine(RemoveDevice(device));
	}
	
	/**
	 * Remove the device from the webserver's list of devices.
	 */
	protected IEnumerator RemoveDevice(BMDevice device) {
		string url = HostURL + "?action=remove&app=" + SettingsManager.UID + "&id=" + device.GetDeviceId();
		// Constructing the WWW starts the request, and the coroutine does not wait for the reply.
		WWW www = new WWW(url);
		yield return null;
	}
	
	#region Events
	
	private void OnDiscoveryComplete( List<BMDevice> devices) {
		if (DiscoveryComplete != null && devices != null)
			DiscoveryComplete(devices);
	}
	 #endregion
}
