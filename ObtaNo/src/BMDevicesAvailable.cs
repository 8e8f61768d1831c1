/*
 * Shows a fading, slightly zooming overlay that lists device labels with a count of connected
 * devices against the allowed maximum, or a fatal error box instead. Awake registers the component
 * as Instance and gives DeviceLabel's static fields its textures and the same labels list, so both
 * sides read one list. show and showView fade the backdrop in at once and the content after a
 * real-time delay, while hide stops those fades and tweens both back to zero. OnGUI redraws every
 * frame from the labels and BMConnection, and listeners of SFCStatusChange hear SHOWDEVICES and
 * HIDEDEVICES.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using ObtaNo;
using ObtaNo.Devices;
using ObtaNo.Utility;
using ObtaNo.IO;


public delegate void BMStatusEventDelegate( BMStatusEvent e, string message );

public class BMDevicesAvailable : MonoBehaviour {

	internal static BMDevicesAvailable Instance { get; private set; }
	
	/// <summary>
	/// Instance is set by each Awake, so it holds the most recently awakened component; the
	/// textures handed to DeviceLabel are the inspector-assigned fields below.
	/// </summary>
	void Awake(){
		Instance = this;
		labels = new List<DeviceLabel>();
		DeviceLabel.bg = deviceIDBG;
		DeviceLabel.dropBG = deviceIDDropDownBG;
		DeviceLabel.connectedIcon = connectedIcon;
		DeviceLabel.disconnectedIcon = disconnectedIcon;
		DeviceLabel.connectButton = connectButton;
		DeviceLabel.disconnectButton = disconnectButton;
		DeviceLabel.cancelButton = cancelButton;
		DeviceLabel.deviceList = labels;
	}

	void Start(){
	}

	public bool showing = false;	
	/// <summary>
	/// alpha fades the panel content and bgAlpha the full-screen backdrop; both move between 0 and
	/// 1 only through the tween callbacks OnUpdateAlpha and OnUpdateBG.
	/// </summary>
	private float alpha = 0.0f;
    private float bgAlpha = 0.0f;
	/// <summary>
	/// Panel size used to centre the inner background group and the fatal error box.
	/// </summary>
	private int panelWidth = 810;
	private int panelHeight = 540;
	
	
	public Texture2D disconnectedIcon;
	public Texture2D connectingIcon;
	public Texture2D connectedIcon;
	public string currentErr = "";

	public Font font;
	
	private BMConnection obtaNoDetection;
	
	private bool connectingDevice = false;
	public bool releasingDevice = false;
	
	public bool hasFatalError = false;
	public string fatalErrorMsg = "";
	
	public Texture2D bgTexture;
	private GUIStyle deviceCountStyle;
	
	private Vector2 deviceScrollPos = new Vector2();
		
	public event BMStatusEventDelegate SFCStatusChange;
	
	
	public Texture2D deviceIDBG;
	public Texture2D deviceIDDropDownBG;

	public Texture2D FullScreenBG;
	public Texture2D noDevices;
	public Texture2D sfcHeader;
	public Texture2D downloadButton;
	public Texture2D firewallNotice;
	public Texture2D closeButton;
	public Texture2D scrollBG;
	public Texture2D devicesFound;
	public Texture2D connectButton;
	public Texture2D cancelButton;
	public Texture2D disconnectButton;
	public Texture2D errorBackground;
	public Texture2D infoBackground;
	
	/// <summary>
	/// True only while no device is connecting and none is being released.
	/// </summary>
	private bool canPressButton(){
		return !connectingDevice && !releasingDevice;
	}
	
	// BEGIN GUI RENDERING

	private void drawFatalError(float gw, float gh){
		// Called from OnGUI outside any group, so this is relative to the screen's top-left; with
		// gw 550 and gh 500 the box starts at (130, 20).
		GUI.BeginGroup(new Rect(panelWidth*0.5f-gw*0.5f, panelHeight*0.5f-gh*0.5f, gw,gh));
		GUI.Box(new Rect(0,0,gw,gh),fatalErrorMsg);
		GUI.EndGroup();
	}
	
	
	private void drawDeviceSelection(){
		
		// draw main background:
		GUI.BeginGroup(new Rect(Screen.width*0.5f-405f, Screen.height*0.5f-230f, panelWidth, panelHeight));

		float bgw = 500f;
		float bgh = 550f;
		// A 500 by 550 background centred in the 810 by 540 panel starts at (155, -5).
		GUI.BeginGroup(new Rect(panelWidth*0.5f-bgw*0.5f, panelHeight*0.5f-bgh*0.5f, bgw, bgh));
		GUI.DrawTexture(new Rect(0,0,bgw,bgh),bgTexture);
		
		var devices = DeviceStore.GetInstance().ToArray();
		

		int deviceCount = 0;
		int maxDevices = BMConnection.getInstance().DevicesAllowed;

		
		if(labels.Count > 0){
			GUI.DrawTexture(new Rect(59,166,385,290), scrollBG);
			GUI.DrawTexture(new Rect(52,182,397,86), devicesFound);
			
			int deviceViewY = 160;
			
			float scrollHeight = 0f;
			float selectedScrollHeight = -1f;			
			DeviceLabel selectedLabel = null;

			// First pass: counts CONNECTING and CONNECTED devices toward the limit and sums label
			// heights, recording the running height at the bottom of the selected label.
			for(int i=0; i<labels.Count; i++){
				BMDevice d = labels[i].device;
							
				if (d.GetConnectionState() == ConnectionState.CONNECTED){
					deviceCount += 1;
				} 
				
				if (d.GetConnectionState() == ConnectionState.CONNECTING){
					deviceCount += 1;
				}
				
				scrollHeight += labels[i].Height + DeviceLabel.padding;
				if(labels[i].device.GetDeviceId() == DeviceLabel.selectedID){
					selectedScrollHeight = scrollHeight;
					selectedLabel = labels[i];
				}
			}
						
			if(selectedLabel != null && selectedLabel.isOpening){
				// tween devicescrollpos.
				deviceScrollPos.y += (selectedScrollHeight - deviceViewY - selectedLabel.Height + 95.0f - deviceScrollPos.y)*0.2f;
			}
			
			// The content rect is at least the 160-pixel view height, so a short list never yields
			// a content area smaller than the view.
			deviceScrollPos = GUI.BeginScrollView(new Rect(80,280,340,deviceViewY), deviceScrollPos, new Rect(0,0,320,Mathf.Max(deviceViewY,scrollHeight)));
			
			float yy = 0.0f;
			for(int i=0; i<labels.Count; i++){
				Color preColor = GUI.color;
				// Multiplying by the current GUI alpha makes each label fade together with the
				// whole panel.
				GUI.color = new Color(1,1,1,labels[i].alpha*preColor.a);
				// Draw returns the next y; the flag is true while another connection fits, e.g. 2
				// of 3 gives true, 3 of 3 gives false.
				yy = labels[i].Draw(yy, deviceCount < maxDevices);
				GUI.color = preColor;
			}
		
			GUI.EndScrollView();
		} else {
			GUI.DrawTexture(new Rect(48,165,405,162), noDevices);
			
			GUI.DrawTexture(new Rect(135,332,248,58), downloadButton);
			GUI.DrawTexture(new Rect(47,396,406,68), firewallNotice);
			
		}
		
		GUI.Label(new Rect((84-10),480,175,21), deviceCount + " of " + maxDevices + " devices connected", deviceCountStyle);
		
		// The "label" style draws only the close texture, without a button frame.
		if(GUI.Button(new Rect(432,6,47,47), closeButton, "label")){
			hide();
		}
				
		GUI.EndGroup();
		
		GUI.EndGroup();
		
		
		// Drawn after both groups close, so it sits in screen space, 169 wide and 62 pixels above
		// the panel top.
		GUI.DrawTexture(new Rect(Screen.width*0.5f - 169*0.5f, Screen.height*0.5f-230f-62f, 169.0f,144.0f), sfcHeader);
	}
	
	
	/// <summary>
	/// Treats CONNECTING as connected, matching how drawDeviceSelection counts toward the limit.
	/// </summary>
	protected bool isDeviceConnected(BMDevice device){
		return device.GetConnectionState() == ConnectionState.CONNECTING || device.GetConnectionState() == ConnectionState.CONNECTED;
	}
	
	private void OnGUI(){
		if(this.alpha == 0 && this.bgAlpha == 0 ){
			return;
		}
		
		
			// Zooms from 0.9 at alpha 0 to 1.0 at alpha 1; alpha 0.5 gives 0.95, scaled around the
			// screen centre.
			float scale = this.alpha * 0.1f + 0.9f;
		
		
		GUI.color = new Color(1f, 1f, 1f, this.bgAlpha);
		GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), FullScreenBG);
		GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
		// A very low depth keeps this overlay above other OnGUI drawing.
		GUI.depth = -999;
		GUI.color = new Color(1f, 1f, 1f, this.alpha);
		
		if (this.hasFatalError)
			this.drawFatalError(550f, 500f);
		else
			this.drawDeviceSelection();		
	}
	
	
	public void hide(){
		// Stopping first keeps a running fade-in, or the content fade-in still waiting in
		// delayAlpha, from competing with this fade-out on the same fields.
		BMiTween.Stop(this.gameObject);
		StopAllCoroutines();
		BMiTween.ValueTo(this.gameObject, BMiTween.Hash("from", this.bgAlpha, "to", 0, "onupdate", "OnUpdateBG", "name", "bgAlpha", "time", 0.25f, "ignoretimescale", true, "easetype", BMiTween.EaseType.easeOutSine));
		BMiTween.ValueTo(this.gameObject, BMiTween.Hash("from", this.alpha, "to", 0, "onupdate", "OnUpdateAlpha", "name", "alpha", "easetype", BMiTween.EaseType.easeOutSine, "time", 0.25f, "ignoretimescale", true));
		
		this.showing = false;
		// Clearing the selection means no label is open the next time the panel is shown.
		DeviceLabel.selectedID = "";

		if( this.SFCStatusChange != null )
			this.SFCStatusChange( BMStatusEvent.HIDEDEVICES, null );
	}
	
	
	protected void showDeviceConnectWindow(){
		showingDeviceConnectWindow = true;
	}
	
	protected void hideDeviceConnectWindow(){
		showingDeviceConnectWindow = false;
	}
	
	protected bool showingDeviceConnectWindow = false;
	/// <summary>
	/// Waits on real time rather than scaled time, so the delay still ends when Time.timeScale is
	/// zero; then fades content to target over 0.5 seconds.
	/// </summary>
	protected IEnumerator delayAlpha(float delay, float target){
		float ct = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < ct+delay){
			yield return new WaitForEndOfFrame();
		}
		BMiTween.ValueTo(this.gameObject, BMiTween.Hash("from", this.alpha, "to", target, "onupdate", "OnUpdateAlpha", "name", "alpha", "time", 0.5f, "ignoretimescale", true, "oncomplete", "OnCompleteAlpha", "easetype", BMiTween.EaseType.easeOutSine));
		yield return null;
	}
	
	protected void showView(){
		BMiTween.ValueTo(this.gameObject, BMiTween.Hash("from", this.bgAlpha, "to", 1, "onupdate", "OnUpdateBG", "name", "bgAlpha", "time", 0.5f, "ignoretimescale", true, "easetype", BMiTween.EaseType.easeOutSine));
		// The backdrop takes 0.5 seconds while the content fade starts after 0.35 seconds, so the
		// content appears over an almost opaque backdrop.
		StartCoroutine(delayAlpha(0.35f,1));
		if( this.SFCStatusChange != null )
			this.SFCStatusChange( BMStatusEvent.SHOWDEVICES, null );
		
		this.showing = true;
	}
	
	/// <summary>
	/// Keeps the current currentErr and obtaNoDetection values unchanged.
	/// </summary>
	public void show() {
		this.showView();
	}
	
	/*
	In the event there is an error, show it here
	*/
	public void show(BMConnection obtaNoDetection, bool showPlayOnlineButton, string err) {
		// Clearing this lets canPressButton return true again unless a release is in progress.
		connectingDevice = false;
		this.currentErr = err;
		this.obtaNoDetection = obtaNoDetection;
		this.showView();	
	}
	
	
	protected void OnCompleteAlpha(){}
	
	/// <summary>
	/// The tween hashes refer to these callbacks by name through "onupdate", so renaming them stops
	/// the fades from updating.
	/// </summary>
	protected void OnUpdateBG(float amt){
		bgAlpha = amt;
	}
	
	protected void OnUpdateAlpha(float amt){
		this.alpha = amt;
	}
		
	protected List<DeviceLabel> labels;
	
}
