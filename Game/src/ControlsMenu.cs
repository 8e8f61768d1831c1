/*
 * Shows a single back button that fades in, and returns to the main menu when it is clicked, when
 * the menu-back input is released, or when GoBack is called. Every path goes through
 * HandleButtonClick, which clears _inputEnabled and then fades out the camera and, with sound on,
 * the listener volume. When the camera fade ends, OnFadeOutComplete detaches the listener, stops
 * the polling coroutine and loads the Loader scene with MainMenu as the pending level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControlsMenu : Menu
{
	#region Constants
	private const string BACK = "back";
	#endregion Constants

	/// <summary>
	/// Level name passed to GameManager.PendingLevel once the fade-out finishes; only the back case
	/// sets it.
	/// </summary>
	private string _pendingLevel;

	private UIButton _back;

	private void Awake()
	{
		// Adds an AudioSource when none exists so the audio accessor below has a component, and
		// keeps it silent on load.
		if(GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
			audio.playOnAwake = false;
		}
	}

	protected override void Start()
	{
		base.Start();
		// Sets the volume on the UI object's AudioSource, not on this menu's own.
		UI.instance.GetComponent<AudioSource>().volume = .35f;
		CreateMenu();
		StartCoroutine("CheckForInput");
	}

	/// <summary>
	/// Cleared on the first back press, which ends the polling loop and turns later back presses
	/// into no-ops.
	/// </summary>
	private bool _inputEnabled = true;
	private IEnumerator CheckForInput()
	{
		while(_inputEnabled)
		{
			// The hidden check ignores the input while the button is not shown.
			if(Input.GetButtonUp(Constants.MENU_BACK) && !_back.hidden)
			{
				HandleButtonClick(_back);
				PlayButtonSelectSound();
			}
			yield return null;
		}
	}

	protected override void GoBack()
	{
		if(!_back.hidden)
		{
			HandleButtonClick(_back);
			PlayButtonSelectSound();
		}
	}

	#region Private member functions
	private void CreateMenu()
	{
		float delay = 1.4f;

		_back = UIButton.create("gui_back_credits.png", "gui_back_credits_down.png", 0, 0);
		_back.positionCenterWithOffset(0, -265f);
		_back.touchDownSound = buttonSound;
		_back.id = BACK;
		_back.alphaFrom(delay, 0f, Easing.Linear.easeIn);

		AddButtonListeners(true);
	}

	private void AddButtonListeners(bool doAdd)
	{
		if(doAdd)
		{
			_back.onTouchUpInside += HandleButtonClick;
		}
		else
		{
			_back.onTouchUpInside -= HandleButtonClick;
		}
	}
	#endregion Private member functions

	#region Protected member functions
	protected override void HandleButtonClick(UIButton sender)
	{
		switch(sender.id)
		{
			case BACK:
				// Lets the fade and level load start only once, even if the input loop and a touch
				// both fire.
				if(!_inputEnabled) break;
				_inputEnabled = false;
				GameManager.ShowOptionsFirst = true;
				_pendingLevel = "MainMenu";
				LoadLevel();
				break;
		}
	}
	#endregion Protected member functions

	#region Other Functions
	private void LoadLevel()
	{
		EventManager.Instance.LevelFadingOut();
		_back.alphaTo(.5f, 0f, Easing.Linear.easeOut);
		
		iTween.CameraFadeAdd();
		Hashtable hash = new Hashtable();
		hash.Add("amount", 1f);
		hash.Add("time", Constants.LEVEL_FADE_TIME);
		hash.Add("oncomplete", "OnFadeOutComplete");
		hash.Add("oncompletetarget", gameObject);
		hash.Add("easetype", iTween.EaseType.linear);
		iTween.CameraFadeTo(hash);
		
		if(PrefManager.SoundOn == 1)
		{
			hash = new Hashtable();
			hash.Add("from", 1f);
			hash.Add("to", 0f);
			hash.Add("time", Constants.LEVEL_FADE_TIME);
			hash.Add("onupdate", "SetVolume");
			hash.Add("onupdatetarget", gameObject);
			iTween.ValueTo(gameObject, hash);
		}
	}
	
	private void SetVolume(float value)
	{
		if(PrefManager.SoundOn == 1) AudioListener.volume = value;
	}
	
	private void OnFadeOutComplete()
	{
		AddButtonListeners(false);
		StopCoroutine("CheckForInput");
		GameManager.PendingLevel = _pendingLevel;
		Application.LoadLevel("Loader");
	}
	#endregion Other Functions
}
