/*
 * Sends page views and events to Google.analytics and skips each call when that object is null;
 * Start logs the name of the loaded scene.
 */
using UnityEngine;

public class SceneTracker : MonoBehaviour
{
	private void Start()
	{
		if(Google.analytics!=null)
			Google.analytics.logPageView(Application.loadedLevelName);
	}
	
	//按页面跟踪
	static public void TrackPageView(string page)
	{
		if(Google.analytics!=null)
			Google.analytics.logPageView(page,Application.platform.ToString());
	}
	
	//按控件跟踪
	static public void TrackEvent(string page,string category,string action)
	{
		if(Google.analytics!=null)
			Google.analytics.logEvent(page,category,action);
	}
}
