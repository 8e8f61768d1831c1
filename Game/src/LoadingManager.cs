/*
 * Starts loading the scene named in GameManager.PendingLevel asynchronously on Start and hides the
 * loading text if the load has already finished.
 */
using UnityEngine;
using System.Collections;

public class LoadingManager : MonoBehaviour {
	public Transform loadingText;

	private AsyncOperation _async;
	
	void Start () {
		StartCoroutine(LoadPendingLevel());
	}
	
	IEnumerator LoadPendingLevel(){
		_async = Application.LoadLevelAsync(GameManager.PendingLevel);
		if(_async.isDone) loadingText.gameObject.active = false;
		
		yield return _async;
	}
}
