using System.Collections;

using UnityEngine;

using ObtaNo.Util;

public class UnityMessengerService : MonoBehaviour {
	
	/** Determines whether the system is still running */
	protected bool running;
	
	/**
	 * Starts processing messages when the service is created.
	 */
	protected void Awake() {
		running = true;
		// The coroutine is started by name, so it can also be stopped by that name.
		StartCoroutine("Tick");
	}
	
	/**
	 * Tick method run in a coroutine to process queued messages.
	 */
	protected IEnumerator Tick() {
		// The messenger instance is fetched once and kept for the life of the coroutine.
		BMMessengerService service = BMMessengerService.getInstance();
		// Clearing running ends the loop at its next check, so a pass already waiting for the
		// frame end still processes once.
		while (running) {
			// Wait until the end of the frame to process messages
			yield return new WaitForEndOfFrame();
			
			// Process the queued messages.
			service.ProcessMessages();
		}
	}
	
	/**
	 * Called when the app is quitting and ends our tick method.
	 */
	protected void OnApplicationQuit() {
		running = false;
	}
	
}
