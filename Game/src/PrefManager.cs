/*
 * Wraps PlayerPrefs in static accessors for options, per-difficulty CPU win and loss counts, and
 * the power-shot hint flag. Init seeds defaults on first run and applies the sound setting to the
 * global audio listener; Awake calls it, and it is public and static so it can also be called
 * without an instance. Counts are stored under one key per difficulty, chosen by string
 * comparison.
 */
using UnityEngine;

public class PrefManager : MonoBehaviour 
{	
	private void Awake()
	{
		Init();
	}
	
	public static void Init()
	{
		// PlayerPrefs returns 0 for a missing key, so a zero flag marks the first run; setting it
		// to 1 first means the defaults below are seeded only once.
		if(PlayerPrefs.GetInt(Constants.KEY_NOT_FIRST_RUN) == 0) // first run, null value
		{
			Debug.Log("PrefManager: FIRST RUN");
			
			PlayerPrefs.SetInt(Constants.KEY_NOT_FIRST_RUN, 1);
			
			// initial values
			SetCPUWins(Constants.DIFF_EASY, 0);
			SetCPUWins(Constants.DIFF_MEDIUM, 0);
			SetCPUWins(Constants.DIFF_HARD, 0);
			SetCPUWins(Constants.DIFF_INSANE, 0);
			
			SetCPULosses(Constants.DIFF_EASY, 0);
			SetCPULosses(Constants.DIFF_MEDIUM, 0);
			SetCPULosses(Constants.DIFF_HARD, 0);
			SetCPULosses(Constants.DIFF_INSANE, 0);
			
			SoundOn = 1;
			// Stored as a string constant, which AIPaddleControl compares to pick its easing.
			Difficulty = Constants.DIFF_MEDIUM;
			ModifiersOn = 1;
			MatchLength = 5;
			EffectsOn = 1;
			ControlsAreMouse = 1;
			PowerShotMessageShown = 0;
		}
		
		// Applied on every Init, so a changed SoundOn takes effect the next time Init runs.
		AudioListener.volume = (SoundOn == 1) ? 1f : 0f;
	}
	
	/// <summary>
	/// Also removes the first-run flag, so the next Init reseeds every default.
	/// </summary>
	public static void ClearAllPrefs()
	{
		Debug.Log("PlayerPrefs.DeleteAll");
		PlayerPrefs.DeleteAll();
		
	}
	
	/// <summary>
	/// Maps a difficulty string to its key; anything but the four constants returns 0.
	/// </summary>
	public static int GetCPUWins(string difficulty)
	{
		Debug.Log("PrefManager: GetCPUWins for " + difficulty);
		
		if(difficulty == Constants.DIFF_EASY)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_EASY);
		}
		else if(difficulty == Constants.DIFF_MEDIUM)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_MEDIUM);
		}
		else if(difficulty == Constants.DIFF_HARD)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_HARD);
		}
		else if(difficulty == Constants.DIFF_INSANE)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_INSANE);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Sums the four stored counts directly, without the per-difficulty lookup or its logging.
	/// </summary>
	public static int GetTotalCPUWins()
	{
		return PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_EASY) +
					PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_MEDIUM) +  
					PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_HARD) + 
					PlayerPrefs.GetInt(Constants.KEY_CPU_WINS_INSANE);
	}
	
	public static int GetCPULosses(string difficulty)
	{
		Debug.Log("PrefManager: GetCPULosses for " + difficulty);
		
		if(difficulty == Constants.DIFF_EASY)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_EASY);
		}
		else if(difficulty == Constants.DIFF_MEDIUM)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_MEDIUM);
		}
		else if(difficulty == Constants.DIFF_HARD)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_HARD);
		}
		else if(difficulty == Constants.DIFF_INSANE)
		{
			return PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_INSANE);
		}
		
		return 0;
	}
	
	public static int GetTotalCPULosses()
	{
		return PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_EASY) +
					PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_MEDIUM) +  
					PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_HARD) + 
					PlayerPrefs.GetInt(Constants.KEY_CPU_LOSSES_INSANE);
	}
	
	/// <summary>
	/// A difficulty outside the four constants writes nothing.
	/// </summary>
	public static void SetCPUWins(string difficulty, int wins)
	{
		Debug.Log("PrefManager: SetCPUWins for " + difficulty + " : " + wins);
		
		if(difficulty == Constants.DIFF_EASY)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_WINS_EASY, wins);
		}
		else if(difficulty == Constants.DIFF_MEDIUM)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_WINS_MEDIUM, wins);
		}
		else if(difficulty == Constants.DIFF_HARD)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_WINS_HARD, wins);
		}
		else if(difficulty == Constants.DIFF_INSANE)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_WINS_INSANE, wins);
		}
	}
	
	public static void SetCPULosses(string difficulty, int losses)
	{
		Debug.Log("PrefManager: SetCPULosses for " + difficulty + " : " + losses);
		
		if(difficulty == Constants.DIFF_EASY)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_LOSSES_EASY, losses);
		}
		else if(difficulty == Constants.DIFF_MEDIUM)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_LOSSES_MEDIUM, losses);
		}
		else if(difficulty == Constants.DIFF_HARD)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_LOSSES_HARD, losses);
		}
		else if(difficulty == Constants.DIFF_INSANE)
		{
			PlayerPrefs.SetInt(Constants.KEY_CPU_LOSSES_INSANE, losses);
		}
	}
	
	// persistent preferences --------------------
	public static int PowerShotMessageShown
	{
		get
		{
			return PlayerPrefs.GetInt(Constants.KEY_POWER_SHOT_MESSAGE);
		}
		set{
			PlayerPrefs.SetInt(Constants.KEY_POWER_SHOT_MESSAGE, value);
		}
	}
	
	
	// options preferences --------------------
	public static int SoundOn
	{
		get
		{
			return PlayerPrefs.GetInt(Constants.KEY_SOUND_ON);
		}
		set{
			PlayerPrefs.SetInt(Constants.KEY_SOUND_ON, value);
		}
	}
	
	public static string Difficulty
	{
		get
		{
			return PlayerPrefs.GetString(Constants.KEY_DIFFICULTY);
		}
		set{
			PlayerPrefs.SetString(Constants.KEY_DIFFICULTY, value);
		}
	}
	
	public static int ModifiersOn
	{
		
		get
		{
			return PlayerPrefs.GetInt(Constants.KEY_MODIFIERS_ON);
		}
		set{
			PlayerPrefs.SetInt(Constants.KEY_MODIFIERS_ON, value);
		}
	}

	/// <summary>
	/// Set to 5 on first run.
	/// </summary>
	public static int MatchLength
	{
		get
		{
			return PlayerPrefs.GetInt(Constants.KEY_MATCH_LENGTH);
		}
		set{
			PlayerPrefs.SetInt(Constants.KEY_MATCH_LENGTH, value);
		}
	}
	
	public static int EffectsOn
	{
		get
		{
			return PlayerPrefs.GetInt(Constants.KEY_EFFECTS_ON);
		}
		set{
			PlayerPrefs.SetInt(Constants.KEY_EFFECTS_ON, value);
		}
	}
	
	public static int ControlsAreMouse
	{
		get
		{
			return PlayerPrefs.GetInt(Constants.KEY_CONTROLS_ARE_MOUSE);
		}
		set{
			PlayerPrefs.SetInt(Constants.KEY_CONTROLS_ARE_MOUSE, value);
		}
	}
}
