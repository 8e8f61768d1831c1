/*
 * Unity component that, on Start, asks the registry's verify service whether appID and devKey are
 * valid and raises AuthenticationCompleteEvent or AuthenticationErrorEvent with the outcome. Awake
 * stores the component in a static instance.
 */
using System.Collections;
using ObtaNo.Util.Logging;
using LitJson;

using UnityEngine;

public class ObtaNoAuthenticationModule : MonoBehaviour {

	
	public static ObtaNoAuthenticationModule instance;
	
	public static ObtaNoAuthenticationModule Instance
	{
		get { return instance; }
	}
	
	public string appID = "";
	public string devKey = "";
	
	/// <summary>
	/// Starts true, so IsAppVerified reports true until a check fails; a transport error leaves it
	/// unchanged.
	/// </summary>
	private bool isAppVerfied = true;
	
	public event AuthenticationComplete AuthenticationCompleteEvent;
	
	public event AuthenticationError AuthenticationErrorEvent;
	
	private static ILogger logger = LoggerFactory.GetLogger("ObtaNoAuthenticationModule");
	
	public void Awake()
	{
		instance = this;
	}
	
	public bool IsAppVerified {
	  get { return isAppVerfied; }
	}
	
	// Use this for initialization
	public void Start () {
		this.StartCoroutine(CheckWebService());	
	}

	
	public void LogStat(StatTypes statType, params object[] parameters)
	{

	}
	
	private IEnumerator CheckWebService()
	{
      string url = "http://" + SettingsManager.GetRegistryURL() + ":8080/bmregistry/BMVerify?app=" + appID + "&devKey=" + devKey;
		   	
      WWW getDataFromUrl = new WWW(url);
        // Wait for download to complete
        yield return getDataFromUrl;
		
			if (getDataFromUrl.error != null) {
				logger.Error("Error in getting data: " + getDataFromUrl.error);
			} else {
				// If there was no error (e.g we got something back, then parse))
				if (getDataFromUrl.data.ToString().Length > 0) {
					// Any non-empty body counts as failure, and the message is the text between
					// <h1> and </h1>; e.g. "<html><h1>Bad key</h1>" gives start 6+4=10, end 17, so
					// "Bad key".
					string errorString = getDataFromUrl.data.ToString();
					int ind = errorString.IndexOf("<h1>") + 4;
					int ind2 = errorString.IndexOf("</h1>");
					errorString = errorString.Substring(ind, ind2 - ind);
					logger.Error("Authentication request failed with message: " + errorString);
					isAppVerfied = false;
					if (AuthenticationErrorEvent != null)
						AuthenticationErrorEvent(errorString);
				} else {
					// Only an empty body counts as success.
					logger.Debug("Successful authentication");
					isAppVerfied = true;
					if (AuthenticationCompleteEvent != null)
						AuthenticationCompleteEvent(isAppVerfied);
		        }
			}
      
  
  }
	

}
