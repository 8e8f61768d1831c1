/*
 * On scene start, fades the camera in over LEVEL_FADE_TIME and then removes the fade overlay. With
 * sound on, it also raises the listener volume from 0 to 1 over three seconds.
 */
using System.Collections;
using UnityEngine;

public class LevelFadeIn : MonoBehaviour
{
	public static LevelFadeIn Instance = null;
	
	private void Start()
	{
		iTween.CameraFadeAdd();
		Hashtable hash = new Hashtable();
		hash.Add("amount", 1f);
		hash.Add("time", Constants.LEVEL_FADE_TIME);
		hash.Add("oncomplete", "OnFadeInComplete");
		hash.Add("oncompletetarget", gameObject);
		hash.Add("easetype", iTween.EaseType.linear);
		iTween.CameraFadeFrom(hash);

		if(PrefManager.SoundOn == 1)
		{
			AudioListener.volume = 0;
			// Instance points at this object only while that volume ramp runs; it stays null when
			// sound is off and is cleared in OnSetVolumeComplete.
			Instance = this;
			hash = new Hashtable();
			hash.Add("from", 0f);
			hash.Add("to", 1f);
			hash.Add("time", 3f);
			hash.Add("onupdate", "SetVolume");
			hash.Add("onupdatetarget", gameObject);
			hash.Add("oncomplete", "OnSetVolumeComplete");
			hash.Add("oncompletetarget", gameObject);
			iTween.ValueTo(gameObject, hash);
		}
	}

	private void OnSetVolumeComplete()
	{
		Instance = null;
	}
	
	private void SetVolume(float value)
	{
		if(PrefManager.SoundOn == 1) AudioListener.volume = value;
	}

	private void OnFadeInComplete()
	{
		iTween.CameraFadeDestroy();
	}
}
