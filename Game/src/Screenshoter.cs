using System.Collections;
using UnityEngine;

public class Screenshoter : MonoBehaviour {
	public string folder = "Screenshots";
	public int frameRate = 30;
	
	private string realFolder = string.Empty;
	
	void  Start ()
	{
		// Set the playback framerate (real time will not relate to game time after this).
		string desktop = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Desktop);
		// Fixing the capture rate makes each frame advance game time by 1/frameRate, here 1/30 s,
		// however long the capture takes.
		Time.captureFramerate = frameRate;
		realFolder = desktop+"/"+folder;
		
		// Create the folder
		int count = 1;
		// A numbered suffix is added until the name is new, so Screenshots, Screenshots1,
		// Screenshots2 and so on, and old captures are kept.
		while (System.IO.Directory.Exists(realFolder))
		{
			realFolder = desktop + "/" + folder+count;
			count++;
		}
		System.IO.Directory.CreateDirectory(realFolder);
		
		StartCoroutine("Capture");
	}
	
	// Start this coroutine to start screenshot "animation" with desired fps
	private IEnumerator Capture ()
	{
		while (true)
		{
			// Using the frame number in the file name gives every frame its own file.
			Application.CaptureScreenshot(realFolder+"/screenshot_"+Time.frameCount+".png");
			
			yield return null;
		}
	}
} 
