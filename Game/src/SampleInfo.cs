/*
 * Draws an immediate-mode GUI every frame: labels describing iTween and a button that opens its
 * documentation page in the browser.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour {
	private void OnGUI () {
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		// The second label and the button sit side by side in one horizontal row.
		GUILayout.BeginHorizontal();
		GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		if(GUILayout.Button("http://itween.pixelplacement.com")){
			Application.OpenURL("http://itween.pixelplacement.com");
		}
		GUILayout.EndHorizontal();
	}
}
