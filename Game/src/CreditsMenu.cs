/*
 * Shows a credits screen with three link buttons and a back button that fade in. Each link opens
 * an external page and logs a tracking event, and back returns to the main menu. Back can come
 * from a tap, from the GoBack override, or from the CheckForInput coroutine polling the menu-back
 * input each frame, and all three routes meet in HandleButtonClick. The back case clears
 * _inputEnabled, which ends the polling loop, then LoadLevel fades the buttons, camera and volume.
 * OnFadeOutComplete then unhooks the listeners, stores the target in GameManager.PendingLevel and
 * loads the Loader scene.
 */
using UnityEngine;
using System.Collections;

public class CreditsMenu : Menu
{
    /// <summary>
    /// Ids given to the buttons in CreateMenu and matched in HandleButtonClick's switch; a tap does
    /// something only when the button's id equals one of these.
    /// </summary>
    private const string GARRILOR_WEB = "volyWeb";
    private const string GARRILOR_TWITTER = "volyTwitter";
    private const string MSS_TWITTER = "mssTwitter";
	private const string BACK = "back";

    /// <summary>
    /// Starts true so polling begins with Start; only the back case sets it false, which both ends
    /// CheckForInput's loop and blocks a repeated back.
    /// </summary>
    private bool _inputEnabled = true;
    /// <summary>
    /// Target scene name, set just before LoadLevel and handed to GameManager once the camera fade
    /// finishes.
    /// </summary>
    private string _pendingLevel;

    /////////////////////////////////////////////////////////////////
	
	private UIButton _garrilorWeb;
    private UIButton _garrilorTwitter;
    private UIButton _zenmeTiaTwitter;
	private UIButton _back;

    /////////////////////////////////////////////////////////////////

    private void Awake()
	{
		// Adds an AudioSource only when none exists, so one already on the object keeps its
		// settings; playOnAwake is turned off only on the added one.
		if(GetComponent<AudioSource>() == null)
		{
	        gameObject.AddComponent<AudioSource>();
	        audio.playOnAwake = false;
		}
	}

    /////////////////////////////////////////////////////////////////
   	
    protected override void Start() 
    {
        base.Start();
        // Sets the volume of the shared UI object's AudioSource, not this object's.
        UI.instance.GetComponent<AudioSource>().volume = 0.35f;
        CreateMenu();
		// Started by name so that StopCoroutine("CheckForInput") in OnFadeOutComplete can stop it;
		// Unity stops a coroutine started from a string only through that string.
		StartCoroutine("CheckForInput");
    }
   	
    /////////////////////////////////////////////////////////////////

    private IEnumerator CheckForInput() 
    {
        while(_inputEnabled)
        {
     		// GetButtonUp is true only on the frame the button is released, so one press triggers
     		// back once; the hidden check keeps back inactive while the button is hidden.
     		if (Input.GetButtonUp(Constants.MENU_BACK) && !_back.hidden)
		    {
                HandleButtonClick(_back);
                PlayButtonSelectSound();
            }
            // Waits one frame before checking again.
            yield return null;
        }
    }

    /// <summary>
    /// Takes the same path as the polled back input, so every back route passes HandleButtonClick's
    /// guard.
    /// </summary>
    protected override void GoBack() 
    {
		if (!_back.hidden)
        {
        	HandleButtonClick(_back);
        	PlayButtonSelectSound();
        }
    }

    /////////////////////////////////////////////////////////////////
   	
    private void CreateMenu()
    {
        float fadetime = 1.4f;
		// The three link buttons share this row at x offsets -109, 0 and 115 from the screen
		// centre; back sits lower at y -190.
		int yPos = -140;

		_garrilorWeb = UIButton.create("gui_garrilor.png", "gui_garrilor_down.png", 0,0);
		_garrilorWeb.positionCenterWithOffset(-109,yPos);
		_garrilorWeb.touchDownSound = this.buttonSound;
		_garrilorWeb.id = GARRILOR_WEB;
		// Each button animates its alpha from 0 over fadetime, 1.4 seconds, so all four appear
		// together.
		_garrilorWeb.alphaFrom(fadetime, 0, Easing.Linear.easeIn);

		_garrilorTwitter = UIButton.create("gui_@garrilor.png", "gui_@garrilor_down.png", 0,0);
		_garrilorTwitter.positionCenterWithOffset(0,yPos);
		_garrilorTwitter.touchDownSound = this.buttonSound;
		_garrilorTwitter.id = GARRILOR_TWITTER;
		_garrilorTwitter.alphaFrom(fadetime, 0, Easing.Linear.easeIn);

		_zenmeTiaTwitter = UIButton.create("gui_@zenmetia.png", "gui_@zenmetia_down.png", 0,0);
		_zenmeTiaTwitter.positionCenterWithOffset(115,yPos);
		_zenmeTiaTwitter.touchDownSound = this.buttonSound;
		_zenmeTiaTwitter.id = MSS_TWITTER;
		_zenmeTiaTwitter.alphaFrom(fadetime, 0, Easing.Linear.easeIn);

		_back = UIButton.create("gui_back_credits.png", "gui_back_credits_down.png", 0,0);
		_back.positionCenterWithOffset(0,-190);
		_back.touchDownSound = this.buttonSound;
		_back.id = BACK;
		_back.alphaFrom(fadetime, 0, Easing.Linear.easeIn);

        AddButtonListeners(true);
    }

    /// <summary>
    /// True subscribes HandleButtonClick to every button's touch-up-inside event, and false removes
    /// the same handlers; it is called with false before the scene changes.
    /// </summary>
    private void AddButtonListeners(bool doAdd)
    {
        if(doAdd)
        {
			_garrilorWeb.onTouchUpInside += HandleButtonClick;
            _garrilorTwitter.onTouchUpInside += HandleButtonClick;
            _zenmeTiaTwitter.onTouchUpInside += HandleButtonClick;
			_back.onTouchUpInside += HandleButtonClick;
        }
        else
        {
			_garrilorWeb.onTouchUpInside -= HandleButtonClick;
            _garrilorTwitter.onTouchUpInside -= HandleButtonClick;
            _zenmeTiaTwitter.onTouchUpInside -= HandleButtonClick;
			_back.onTouchUpInside -= HandleButtonClick;
        }
    }
   	
    /////////////////////////////////////////////////////////////////

    protected override void HandleButtonClick(UIButton sender) 
    {
        switch (sender.id) 
		{
			case GARRILOR_WEB:// gui_garrilor.png
                openURL("http://garrilor.com", "garrilor");
                // Each link is tracked under the current scene's name with the category External
                // Link.
                SceneTracker.TrackEvent(Application.loadedLevelName, "External Link", "garrilor.com");
				break;
			case GARRILOR_TWITTER:// gui_@garrilor.png
                openURL("http://twitter.com/garrilor", "garrilor on twitter");
                SceneTracker.TrackEvent(Application.loadedLevelName, "External Link", "twitter garrilor");
				break;
			case MSS_TWITTER:// gui_@zenmetia.png
                openURL("http://twitter.com/zenmetia", "zenmetia on twitter");
                SceneTracker.TrackEvent(Application.loadedLevelName, "External Link", "twitter zenmetia");
				break;
			case BACK:// gui_back_credits.png
				// Input is turned off before the fade starts, so a second back cannot queue a
				// second load.
				if(!_inputEnabled) break;
				_inputEnabled = false;
				_pendingLevel = "MainMenu";
				LoadLevel();
				break;
        }
    }

    private void openURL(string url, string name) 
    {
        // In the web player the page is opened through a JavaScript window.open call in the
        // hosting page; elsewhere Application.OpenURL hands the address to the system.
        if(Application.isWebPlayer)
        {
            Application.ExternalEval("window.open('"+url+"')");
        }
        else
        {
            Application.OpenURL(url);
        }
    }

    /////////////////////////////////////////////////////////////////

	private void LoadLevel()
	{
        // Order: notify listeners, fade the buttons to 0 over 0.5 seconds, then fade the camera;
        // the scene switch waits for the camera fade's oncomplete callback.
        EventManager.Instance.LevelFadingOut();
		_garrilorWeb.alphaTo(0.5f, 0, Easing.Linear.easeOut);
		_garrilorTwitter.alphaTo(0.5f, 0, Easing.Linear.easeOut);
		_zenmeTiaTwitter.alphaTo(0.5f, 0, Easing.Linear.easeOut);
		_back.alphaTo(0.5f, 0, Easing.Linear.easeOut);

		// CameraFadeAdd creates iTween's fade overlay, which CameraFadeTo drives to full opacity
		// (amount 1) over LEVEL_FADE_TIME before calling OnFadeOutComplete on this object.
		iTween.CameraFadeAdd();
		Hashtable fadeOut = new Hashtable();
		fadeOut.Add("amount", 1f);				
		fadeOut.Add("time", Constants.LEVEL_FADE_TIME);
		fadeOut.Add("oncomplete", "OnFadeOutComplete");
		fadeOut.Add("oncompletetarget", gameObject);
		fadeOut.Add("easetype", iTween.EaseType.linear);
		iTween.CameraFadeTo(fadeOut);

		// When sound is on, a value tween from 1 to 0 over the same LEVEL_FADE_TIME calls
		// SetVolume on each update, so the audio reaches silence as the fade ends.
		if(PrefManager.SoundOn == 1)
		{
			Hashtable fadeVol = new Hashtable();
			fadeVol.Add("from", 1f);				
			fadeVol.Add("to", 0f);
			fadeVol.Add("time", Constants.LEVEL_FADE_TIME);
			fadeVol.Add("onupdate", "SetVolume");
			fadeVol.Add("onupdatetarget", gameObject);		
			iTween.ValueTo(gameObject, fadeVol);
		}
	}

	void SetVolume(float value)
	{
		// Rechecks the preference on every update, so the listener volume changes only while sound
		// is on.
		if(PrefManager.SoundOn == 1)
			AudioListener.volume = value;
	}

	void OnFadeOutComplete() 
	{   
        // Handlers are removed and polling stopped before the load, so nothing on this menu reacts
        // during the switch.
        AddButtonListeners(false);
        StopCoroutine("CheckForInput");
		// The target scene travels through GameManager, and the Loader scene is loaded instead of
		// the target itself.
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}

}
