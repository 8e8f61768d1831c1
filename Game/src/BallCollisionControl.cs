/*
 * Blinks the Projector on this object for a short effect, then removes the object. Each coroutine
 * run flips the projector, waits 0.05 s and starts the next run until ten flips, about half a
 * second, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class BallCollisionControl : MonoBehaviour 
{
	private Projector _projector;
	private int _count;
	
	void Start () 
	{
		_projector = gameObject.GetComponent<Projector>();
		StartCoroutine(ToggleVisible());
	}
	
	private IEnumerator ToggleVisible()
	{
		Debug.Log("ToggleVisible");
		_projector.enabled = !_projector.enabled;
		_count++;
		
		yield return new WaitForSeconds(0.05f);
		// After ten flips the projector is back in its starting state just before destruction.
		if(_count < 10)
			StartCoroutine(ToggleVisible());
		else
			Destroy(gameObject);
	}
}
