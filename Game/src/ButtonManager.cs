/*
 * Routes mouse presses to GUITexture buttons and carries out the string actions that menus hand
 * it. Update finds the button under the cursor on press, sends it MouseDown, remembers it, and on
 * release sends MouseUp with whether the cursor is still over it. HandleButtonClick and
 * HandleToggleButtonClick play a click, then switch panels, quit, resume, write preferences or
 * start a level load. A level load stores the name, raises the fade-out event, and fades the
 * camera and, when sound is on, the listener volume through iTween. Only when the camera fade
 * completes does OnFadeOutComplete hand the name to GameManager and load the "Loader" scene.
 */
using UnityEngine;
using System.Collections;

public class ButtonManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last ButtonManager to wake is the one other code reaches.
    /// </summary>
    public static ButtonManager     Instance;
    public AudioClip                buttonClick;
    public GameObject               mainMenu;
    public GameObject               optionsMenu;
    
    /// <summary>
    /// Holds the level name between LoadLevel and OnFadeOutComplete, because the iTween completion
    /// callback takes no arguments.
    /// </summary>
    string                          _pendingLevel;
    /// <summary>
    /// Scales only the click sound in PlayOneShot; it does not touch AudioListener.volume.
    /// </summary>
    float                           _volume                 = 0.35f;
    /// <summary>
    /// Button that received MouseDown, kept so the release goes to that same button even if the
    /// cursor has moved; null while nothing is pressed.
    /// </summary>
    GameObject                      _pressedButton;
    
    // bind our class instance to this object (since there will only ever be 1 of these)
    void Awake()
    {
        Instance = this;
    }
    
    /// <summary>
    /// Presses the GUITexture buttons: the one under the mouse gets MouseDown, and on release
    /// MouseUp(true) if the mouse is still over it or MouseUp(false) if it has moved off.
    /// </summary>
    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            // Scans every GUITexture in the scene on each press; the first hit carrying GUIButton
            // or GUIButton2 wins and the loop stops, so of overlapping buttons only one is
            // pressed.
            foreach(GUITexture t in FindObjectsOfType(typeof(GUITexture)))
            {
                if(t.HitTest(Input.mousePosition) && (t.GetComponent<GUIButton>() != null || t.GetComponent<GUIButton2>() != null))
                {
                    _pressedButton = t.gameObject;
                    _pressedButton.SendMessage("MouseDown");
                    break;
                }
            }
        }
        else if(Input.GetMouseButtonUp(0) && _pressedButton != null)
        {
            // The bool tells the receiver whether the release happened over the button (a
            // completed click) or off it; clearing the field afterwards stops a later release from
            // reaching it again.
            _pressedButton.SendMessage("MouseUp", _pressedButton.guiTexture.HitTest(Input.mousePosition));
            _pressedButton = null;
        }
    }
    
    public void HandleButtonClick(string level)
    {
        audio.PlayOneShot(buttonClick, _volume);
        
        // An empty action string gets only the click sound.
        if(level != string.Empty)
        {
            switch(level)
            {
                case "Exit":
                    Application.Quit();
                    break;
                
                case "Resume":
                    // Unity's object bool test skips the call when there is no GameManager or it
                    // has been destroyed.
                    if(GameManager.Instance)
                    {
                        GameManager.Instance.Resume();
                    }
                    break;
                
                case "Options":
                    mainMenu.SetActiveRecursively(false);
                    optionsMenu.SetActiveRecursively(true);
                    break;
                
                case "Back":
                    // Back from the Credits scene leaves the scene through the fade; anywhere else
                    // it only swaps the two panels back.
                    if(Application.loadedLevelName == "Credits")
                    {
                        LoadLevel("MainMenu");
                    }
                    else
                    {
                        mainMenu.SetActiveRecursively(true);
                        optionsMenu.SetActiveRecursively(false);
                    }
                    break;
                
                // credits
                case "Ixrotro":
                    // Each credits entry opens an external page and records the click through
                    // SceneTracker under the current scene name.
                    Application.OpenURL("http://studio.example");
                    SceneTracker.TrackEvent(Application.loadedLevelName, "External Link", "studio.example");
                    break;
                case "TwitterIxrotro":
                    Application.OpenURL("http://social.example/studio");
                    SceneTracker.TrackEvent(Application.loadedLevelName, "External Link", "social studio");
                    break;
                case "TwitterMSS":
                    Application.OpenURL("http://social.example/artist");
                    SceneTracker.TrackEvent(Application.loadedLevelName, "External Link", "social artist");
                    break;
                
                default:
                    // Any unmatched string is taken as a scene name; the time scale is put back to
                    // normal before the fade and load start.
                    Time.timeScale = 1;
                    LoadLevel(level);
                    break;
            }
        }
    }
    
    public void HandleToggleButtonClick(string action)
    {
        // Preferences are written at once; an unknown action string only plays the click.
        audio.PlayOneShot(buttonClick, _volume);
        
        switch(action)
        {
            case "SoundOn":
                PrefManager.SoundOn = 1;
                // Setting the listener volume as well as the preference makes the change audible
                // immediately.
                AudioListener.volume = 1;
                break;
            case "SoundOff":
                PrefManager.SoundOn = 0;
                AudioListener.volume = 0;
                break;
            
            case "DiffEasy":
                // Difficulty is stored as one of the Constants string keys, not as its numeric
                // value.
                PrefManager.Difficulty = Constants.DIFF_EASY;
                break;
            case "DiffMedium":
                PrefManager.Difficulty = Constants.DIFF_MEDIUM;
                break;
            case "DiffHard":
                PrefManager.Difficulty = Constants.DIFF_HARD;
                break;
            case "DiffInsane":
                PrefManager.Difficulty = Constants.DIFF_INSANE;
                break;
            
            case "MatchLength5":
                PrefManager.MatchLength = 5;
                break;
            case "MatchLength10":
                PrefManager.MatchLength = 10;
                break;
            case "MatchLength15":
                PrefManager.MatchLength = 15;
                break;
            case "MatchLength20":
                PrefManager.MatchLength = 20;
                break;
            
            case "ModifiersOn":
                PrefManager.ModifiersOn = 1;
                break;
            case "ModifiersOff":
                PrefManager.ModifiersOn = 0;
                break;
            
            case "EffectsOn":
                PrefManager.EffectsOn = 1;
                // Raising the event lets listeners react to the new setting; this needs
                // EventManager.Instance to exist.
                EventManager.Instance.ImageEffectsChanged();
                break;
            case "EffectsOff":
                PrefManager.EffectsOn = 0;
                EventManager.Instance.ImageEffectsChanged();
                break;
        }
    }
    
    void LoadLevel(string level)
    {
        // Must be stored before the fade begins, since OnFadeOutComplete reads it when the fade
        // ends.
        _pendingLevel = level;
        // Listeners hear about the transition before the fade is set up.
        EventManager.Instance.LevelFadingOut();
        
        // add the fading behaviour
        iTween.CameraFadeAdd();
        Hashtable fadeArgs = new Hashtable();
        fadeArgs.Add("amount", 1f);
        fadeArgs.Add("time", Constants.LEVEL_FADE_TIME);
        // iTween sends OnFadeOutComplete to this object once the camera reaches full fade (amount
        // 1) after LEVEL_FADE_TIME.
        fadeArgs.Add("oncomplete", "OnFadeOutComplete");
        fadeArgs.Add("oncompletetarget", gameObject);
        
        // tell the camera to fade out
        iTween.CameraFadeTo(fadeArgs);
        
        // The volume tween runs from 1 to 0 over the same time as the camera fade, so the sound is
        // silent when the picture goes dark.
        if(PrefManager.SoundOn == 1)
        {
            // fade out the volume
            Hashtable volArgs = new Hashtable();
            volArgs.Add("from", 1f);
            volArgs.Add("to", 0f);
            volArgs.Add("time", Constants.LEVEL_FADE_TIME);
            volArgs.Add("onupdate", "SetVolume");
            volArgs.Add("onupdatetarget", gameObject);
            iTween.ValueTo(gameObject, volArgs);
        }
    }
    
    void SetVolume(float value)
    {
        // Checked on every tween update, so turning sound off mid-fade is not overwritten by the
        // tween.
        if(PrefManager.SoundOn == 1)
        {
            AudioListener.volume = value;
        }
    }
    
    void OnFadeOutComplete()
    {
        // The target level goes to GameManager's static field and the "Loader" scene is loaded
        // rather than the target itself.
        GameManager.PendingLevel = _pendingLevel;
        Application.LoadLevel("Loader");
    }
}
