using System.Collections;
using UnityEngine;

public class SplashScreenTransitions : MonoBehaviour
{
	private void Start()
	{
		iTween.CameraFadeAdd();
		Hashtable hash = new Hashtable();
		hash.Add("amount", 1f);
		hash.Add("time", 1.5f);
		hash.Add("oncomplete", "OnFadeInComplete");
		hash.Add("oncompletetarget", gameObject);
		iTween.CameraFadeFrom(hash);

		if(PrefManager.SoundOn == 1)
		{
			AudioListener.volume = 0;
			hash = new Hashtable();
			hash.Add("from", 0f);
			hash.Add("to", 1f);
			hash.Add("time", 1.5f);
			hash.Add("onupdate", "SetVolume");
			hash.Add("onupdatetarget", gameObject);
			iTween.ValueTo(gameObject, hash);
		}
	}

	private void OnFadeInComplete()
	{
		float delay = 2.5f;

		Hashtable hash = new Hashtable();
		hash.Add("amount", 1f);
		hash.Add("time", 1.5f);
		hash.Add("oncomplete", "OnFadeOutComplete");
		hash.Add("oncompletetarget", gameObject);
		hash.Add("delay", delay);
		iTween.CameraFadeTo(hash);

		hash = new Hashtable();
		hash.Add("from", 1f);
		hash.Add("to", 0f);
		hash.Add("time", 1.5f);
		hash.Add("onupdate", "SetVolume");
		hash.Add("onupdatetarget", gameObject);
		hash.Add("delay", delay);
		iTween.ValueTo(gameObject, hash);
	}

	private void OnFadeOutComplete()
	{
		GameManager.PendingLevel = "MainMenu";
		if(Application.isWebPlayer)
		{
			bool _shouldGoToErrorPopup = false;
			#if UNITY_WEBPLAYER
	        string _url = Application.absoluteURL;
		    if(_url.IndexOf("game.example") == -1 && _url.IndexOf("studio.example") == -1 && _url.IndexOf("playobtano.com") == -1  && _url.IndexOf("?BYPASS_SECRET_PLACEHOLDER") == -1)
			{
				_shouldGoToErrorPopup = true;
			}
			#endif
			
			if(_shouldGoToErrorPopup)
			{
				GameManager.PendingLevel = "PirateScreen";
			}
		}

		Application.LoadLevel("Loader");
	}

	private void SetVolume(float value)
	{
		if(PrefManager.SoundOn == 1) AudioListener.volume = value;
	}
}
