/*
 * Runs one match by reacting to EventManager events: goals raise per-player counts shown as
 * "score/max" text, or as bare counts in practice mode, and reaching the match length marks the
 * game over. After a goal's flash sequence finishes, the match is ended for whichever player
 * reached the limit. Ending the match saves the CPU win or loss count for the current difficulty
 * in PrefManager, undoes any active modifier, slides paddles and cameras back to the origin and
 * shows a win or lose menu after a delay. Update handles pause, power bar, view toggle and debug
 * modifier keys until the game is over, and Instance gives other scripts static access.
 */
using System;
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Records which kind of modifier is active so ResetCurrentModifier can send the matching reset
	/// event; none means there is nothing to undo.
	/// </summary>
	public enum Modifier {ball, paddle, wall, none};

	/// <summary>
	/// Scene name that LoadingManager passes to the asynchronous level load.
	/// </summary>
	public static string PendingLevel;
	public static bool ShowOptionsFirst;

	/// <summary>
	/// Assigned in Awake; ImageEffectsManager reads Paused through it.
	/// </summary>
	public static GameManager Instance = null;

	public Transform pauseMenu;
	public Transform gameOverMenuWin;
	public Transform gameOverMenuLose;

	public TextMesh player1ScoreText;
	public TextMesh player2ScoreText;
	
	/// <summary>
	/// Optional second score displays: SetScore writes both of them only when player1ScoreText2 is
	/// assigned, so the pair must be set together.
	/// </summary>
	public TextMesh player1ScoreText2;
	public TextMesh player2ScoreText2;

	public GameObject explosion;
	
	public AudioClip explosionSound;
	public AudioClip powerDown;
	public AudioClip paddleScale;
	
	/// <summary>
	/// A non-null p2Camera switches on split-screen handling: per-player power-up keys, half-width
	/// rects in ToggleView and blur on both cameras.
	/// </summary>
	public Camera p2Camera;
	/// <summary>
	/// In practice mode the scores are shown without a limit and never end the match.
	/// </summary>
	public bool practiceMode;
	public Camera bgCamera;
	
	private bool _paused;
	private int _player1Score;
	private int _player2Score;
	/// <summary>
	/// The default of 5 is replaced by PrefManager.MatchLength in Start.
	/// </summary>
	private int _maxScore = 5;
	
	private MeshRenderer _backWall;
	private GameObject _spotLightsToUse;
	/// <summary>
	/// Counts toggles in SetWallVisibility; OnDisplayGoal resets it to zero for each goal.
	/// </summary>
	private int _flashCount;
	/// <summary>
	/// Loaded for the current difficulty in Start, then incremented and saved back in OnGameEnd.
	/// </summary>
	private int _playerWins;
	private int _playerLosses;
	private bool _viewIsNormal = true;
	
	/// <summary>
	/// Set once a score reaches _maxScore; it stops Update and is exposed through gameOver.
	/// </summary>
	private bool _gameOver;
	
	private Modifier _modifierType = Modifier.none;
	/// <summary>
	/// Bag of modifier names drawn without repeats and refilled once it is empty.
	/// </summary>
	private ArrayList _modifiers;

	void Awake(){
		Instance = this;
		
		// Awake runs before Start, so the preferences set here are in place when Start reads
		// Difficulty.
		if(Constants.USING_OBTANO){
			PrefManager.PowerShotMessageShown = 1;
		}
		
		// If we're using the web player and the FORCE_EASY_MODE is set, set the difficulty to DIFF_EASY
		if(Constants.FORCE_EASY_MODE && Application.isWebPlayer){
			PrefManager.Difficulty = Constants.DIFF_EASY;
		}
		
	}

	// Use this for initialization
	void Start () {
		EventManager.Instance.GameStarted();
		
		// Counts are stored per difficulty, so reading them after Awake has applied any
		// forced-easy override fetches the matching record.
		_playerWins = PrefManager.GetCPUWins(PrefManager.Difficulty);
		_playerLosses = PrefManager.GetCPULosses(PrefManager.Difficulty);
		_maxScore = PrefManager.MatchLength;
		
		// Draws the initial "0/max" with the loaded match length.
		SetScore();
		
		Debug.Log("Wins: " + _playerWins);
		Debug.Log("Losses: " + _playerLosses);
		
		Debug.Log("Practice Mode: " + practiceMode);
		
	}
	
	void OnEnable(){
		// Each handler added here is removed with the same delegate in OnDisable, so a disabled
		// manager no longer receives the static events.
		EventManager.OnGameStart += OnGameStart;
		EventManager.OnGameEnd += OnGameEnd;
		EventManager.OnPlayer1Scored += OnPlayer1Scored;
		EventManager.OnPlayer2Scored += OnPlayer2Scored;
		EventManager.OnDisplayGoal += OnDisplayGoal;
		
		EventManager.OnDimLights += OnDimLights;
		EventManager.OnResetLights += OnResetLights;
	}
	
	void OnDisable(){
		EventManager.OnGameStart -= OnGameStart;
		EventManager.OnGameEnd -= OnGameEnd;
		EventManager.OnPlayer1Scored -= OnPlayer1Scored;
		EventManager.OnPlayer2Scored -= OnPlayer2Scored;
		EventManager.OnDisplayGoal -= OnDisplayGoal;
		
		EventManager.OnDimLights -= OnDimLights;
		EventManager.OnResetLights -= OnResetLights;
	}

	void OnDimLights(){
		// Fades this object's audio to 0.2 volume over WALL_DIM_TIME; OnResetLights restores full
		// volume in half that time.
		iTween.AudioTo(gameObject, iTween.Hash("volume", 0.2f, "time", Constants.WALL_DIM_TIME));
	}
	
	void OnResetLights(){
		iTween.AudioTo(gameObject, iTween.Hash("volume", 1f, "time", Constants.WALL_DIM_TIME * 0.5f));
	}
	
	void OnGameStart(){
		// Clears the scores and the game-over flag, then shows both paddles; this needs objects
		// tagged User1Paddle and User2Paddle that carry a BasePaddleControl.
		_player1Score = 0;
		_player2Score = 0;
		_gameOver = false;
		GameObject.FindGameObjectWithTag("User1Paddle").GetComponent<BasePaddleControl>().Show();
		GameObject.FindGameObjectWithTag("User2Paddle").GetComponent<BasePaddleControl>().Show();
		Screen.showCursor = false;
		
		SceneTracker.TrackEvent(Application.loadedLevelName, PrefManager.Difficulty, "started");
		
	}
	
	void OnPlayer1Scored(){
		_player1Score++;
		
		SetScore();
		
		// In practice mode the count keeps climbing and the limit check is skipped, so _gameOver
		// stays false.
		if(practiceMode) return;
		
		// Equality check: with a match length of 5, the fifth goal sets _gameOver.
		if(_player1Score == _maxScore){
			_gameOver = true;
		}
		
	}
	
	void OnPlayer2Scored(){
		_player2Score++;
		
		SetScore();
		
		if(practiceMode) return;
		
		if(_player2Score == _maxScore){
			_gameOver = true;
		}
		
	}
	
		
	void SetScore(){
		if(!practiceMode){
			player1ScoreText.text = _player1Score + "/" + _maxScore;
			player2ScoreText.text = _player2Score + "/" + _maxScore;
			
			if(player1ScoreText2 != null){
				player1ScoreText2.text = _player1Score + "/" + _maxScore;
				player2ScoreText2.text = _player2Score + "/" + _maxScore;
			}
			
			// With both players at match point every goal ends the match, so the slow motion for a certain goal is switched on.
			if(_player1Score == _maxScore - 1 && _player2Score == _maxScore - 1){
				// With a match length of 5 this happens at 4–4.
				WinDetection winDetection = (WinDetection)FindObjectOfType(typeof(WinDetection));
				if(winDetection != null) winDetection.enabled = true;
			}
			
		} else {
			// Practice mode shows bare counts without the "/max" suffix.
			player1ScoreText.text = _player1Score.ToString();
			player2ScoreText.text = _player2Score.ToString();
		}
	}
	
	void OnGameEnd(int winner){
		// Setting _paused makes Pause return early and blocks the power bar and view keys in
		// Update.
		_paused = true;
		// Only winner 1 counts as a player win; any other value is recorded as a loss.
		if(winner == 1){
			_playerWins++;
			PrefManager.SetCPUWins(PrefManager.Difficulty, _playerWins);
			OnGameOverTransition(gameOverMenuWin);
			
			SceneTracker.TrackEvent(Application.loadedLevelName, PrefManager.Difficulty, "won");
		} else {
			_playerLosses++;
			PrefManager.SetCPULosses(PrefManager.Difficulty, _playerLosses);
			OnGameOverTransition(gameOverMenuLose);
			
			SceneTracker.TrackEvent(Application.loadedLevelName, PrefManager.Difficulty, "lost");
		}
		
		// Both players' power bars are cleared whichever side won.
		EventManager.Instance.ResetPowerBarAwesomeness();
		EventManager.Instance.ResetPowerBarAwesomenessP2();
		
		// Logged after the won or lost event, so every match end produces two tracking events.
		SceneTracker.TrackEvent(Application.loadedLevelName, PrefManager.Difficulty, "ended");
	}
	
	void OnGameOverTransition(Transform menu){
		// The tweens take 1 s and the menu appears after 1.25 s, so paddles and cameras reach the
		// origin before the menu shows.
		audio.PlayOneShot(powerDown);
		
		if(_modifierType != Modifier.none){
			ResetCurrentModifier();
		}
		
		EventManager.Instance.ResetTheLights();
		
		iTween.MoveTo(GameObject.FindGameObjectWithTag("User1Paddle"), iTween.Hash("x", 0f, "y", 0f, "time", 1f, "easetype", iTween.EaseType.easeInOutExpo));
		iTween.MoveTo(GameObject.FindGameObjectWithTag("User2Paddle"), iTween.Hash("x", 0f, "y", 0f, "time", 1f, "easetype", iTween.EaseType.easeInOutExpo));
		
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", 0f, "y", 0f, "time", 1f, "easetype", iTween.EaseType.easeInOutExpo));
		
		if(p2Camera != null){
			iTween.MoveTo(p2Camera.gameObject, iTween.Hash("x", 0f, "y", 0f, "time", 1f, "easetype", iTween.EaseType.easeInOutExpo));
		}
		
		StartCoroutine(ShowGameOverMenu(1.25f, menu));
		
	}
	
	/// <summary>
	/// After the delay, turns on blur for the main camera and for p2Camera if present, then
	/// activates the chosen menu and shows the cursor.
	/// </summary>
	IEnumerator ShowGameOverMenu(float delay, Transform menu){
		yield return new WaitForSeconds(delay);
		
		BlurEffect be = Camera.main.GetComponent<BlurEffect>();
		be.enabled = true;
		
		if(p2Camera != null){
			be = p2Camera.GetComponent<BlurEffect>();
			be.enabled = true;
		}
		
		menu.gameObject.SetActiveRecursively(true);
		
		Screen.showCursor = true;
	}
	
	/// <summary>
	/// Stores the wall renderer and light group for the flash coroutine and restarts the toggle
	/// count.
	/// </summary>
	void OnDisplayGoal(GameObject backWall, GameObject lights){
		_backWall = backWall.GetComponent<MeshRenderer>();
		_spotLightsToUse = lights;
		_flashCount = 0;
		StartCoroutine(SetWallVisibility());
	}
	
	/// <summary>
	/// Each call waits 0.025 s, toggles the back wall, the four spotlights and the aberration, then
	/// starts a fresh copy of itself. After 20 toggles (about 0.5 s) the wall and lights are back
	/// in their starting state, because the count is even. Outside practice mode the match then
	/// ends for the player at _maxScore, checking player 1 first; if neither is at the limit,
	/// nothing happens.
	/// </summary>
	IEnumerator SetWallVisibility(){
		yield return new WaitForSeconds(0.025f);
		
		_backWall.enabled = !_backWall.enabled;
		// Needs children named exactly "Spotlight Left", "Top", "Right" and "Bottom" under the
		// light group.
		_spotLightsToUse.transform.FindChild("Spotlight Left").gameObject.active = !_spotLightsToUse.transform.FindChild("Spotlight Left").gameObject.active;
		_spotLightsToUse.transform.FindChild("Spotlight Top").gameObject.active = !_spotLightsToUse.transform.FindChild("Spotlight Top").gameObject.active;
		_spotLightsToUse.transform.FindChild("Spotlight Right").gameObject.active = !_spotLightsToUse.transform.FindChild("Spotlight Right").gameObject.active;
		_spotLightsToUse.transform.FindChild("Spotlight Bottom").gameObject.active = !_spotLightsToUse.transform.FindChild("Spotlight Bottom").gameObject.active;
		
		Vignetting vig = Camera.main.GetComponent<Vignetting>();
		// Aberration is 30 while the wall is visible and 0 while it is hidden, so the effect
		// flashes along with the wall.
		if(_backWall.enabled){
			vig.chromaticAberration = 30;
		} else {
			vig.chromaticAberration = 0;
		}
		
		_flashCount++;
		
		if(_flashCount < 20) {
			StartCoroutine(SetWallVisibility());
		} else if(!practiceMode){
			if(_player1Score == _maxScore){
				EventManager.Instance.GameEnded(1);
			} else
			if(_player2Score == _maxScore){
				EventManager.Instance.GameEnded(2);
			}
		}
	}
	
	public bool gameOver {
		get {
			return _gameOver;
		}
	}
	
	/// <summary>
	/// Does nothing when ModifiersOn is 0. Each of the six names is drawn once before the bag
	/// refills; for example, after six calls the list is empty and the seventh call refills all
	/// six.
	/// </summary>
	public void SpawnRandomModifier(){
		if(PrefManager.ModifiersOn == 0) return;
		
		if(_modifiers == null) _modifiers = new ArrayList();
		
		if(_modifiers.Count == 0){
			_modifiers.Add("ExpandWalls");
			_modifiers.Add("ContractWalls");
			_modifiers.Add("SmallBalls");
			_modifiers.Add("BigBalls");
			_modifiers.Add("OffsetWalls");
			_modifiers.Add("SmallPaddles");
		}

		// The integer Range overload excludes the upper bound, so index runs from 0 to Count-1.
		int index = UnityEngine.Random.Range(0, _modifiers.Count);
		string mod = (string)_modifiers[index];
		
		_modifiers.RemoveAt(index);
		
		Debug.Log("SpawnRandomModifier: " + mod);
		
		switch(mod){
			case "ExpandWalls": 
				EventManager.Instance.ExpandWalls();
				_modifierType = Modifier.wall;
				break;
			case "ContractWalls": 
				EventManager.Instance.ContractWalls();
				_modifierType = Modifier.wall;
				break;
			case "SmallBalls": 
				EventManager.Instance.SmallBalls();
				_modifierType = Modifier.ball;
				break;
			case "BigBalls": 
				EventManager.Instance.BigBalls();
				_modifierType = Modifier.ball;
				break;
			case "OffsetWalls": 
				EventManager.Instance.OffsetWalls();
				_modifierType = Modifier.wall;
				break;
			case "SmallPaddles": 
				EventManager.Instance.SmallPaddles();
				_modifierType = Modifier.paddle;
				// Only the paddle modifier plays a sound here; ResetCurrentModifier plays the same
				// clip when it undoes it.
				audio.PlayOneShot(paddleScale);
				break;
		}
	}
	
	/// <summary>
	/// Numbered for the debug keys: 0 undoes the current modifier and 1–5 apply wall or ball
	/// modifiers. SmallPaddles has no number, and other values do nothing.
	/// </summary>
	public void SpawnModifier(int num){
		switch(num){
			case 0: 
				ResetCurrentModifier();
				break;
			case 1: 
				EventManager.Instance.ExpandWalls();
				_modifierType = Modifier.wall;
				break;
			case 2: 
				EventManager.Instance.ContractWalls();
				_modifierType = Modifier.wall;
				break;
			case 3: 
				EventManager.Instance.SmallBalls();
				_modifierType = Modifier.ball;
				break;
			case 4: 
				EventManager.Instance.BigBalls();
				_modifierType = Modifier.ball;
				break;
			case 5: 
				EventManager.Instance.OffsetWalls();
				_modifierType = Modifier.wall;
				break;
		}
	}
	
	/// <summary>
	/// Sends the reset event for the recorded kind, then sets none, so a second call sends nothing.
	/// </summary>
	public void ResetCurrentModifier(){
		switch(_modifierType){
			case Modifier.ball: 
				EventManager.Instance.ResetBalls();
				break;
			case Modifier.paddle: 
				EventManager.Instance.ResetPaddles();
				audio.PlayOneShot(paddleScale);
				break;
			case Modifier.wall: 
				EventManager.Instance.ResetWalls();
				break;
		}
		_modifierType = Modifier.none;
	}
	
	void Update(){
		// Once the game is over, no pause, power bar, view or debug input is handled.
		if(_gameOver) return;
		
		// Uses PauseMenu if the UIToolKit child has one and falls back to PauseMenuWeb otherwise.
		// Its transitioning flag keeps the pause key from acting while the menu animates.
		Menu menu = pauseMenu.Find("UIToolKit").gameObject.GetComponent<PauseMenu>();
		bool transitioning;
		
		if(menu != null) {
			transitioning = (menu as PauseMenu).transitioning;
		} else {
			menu = pauseMenu.Find("UIToolKit").gameObject.GetComponent<PauseMenuWeb>();
			transitioning = (menu as PauseMenuWeb).transitioning;
		}
		
		if(Input.GetButtonUp(Constants.PAUSE_KEY) && !transitioning){
			if(!_paused){
				Pause();
			} else {
				Resume();
			}
		}
		
		// With a single camera, any of the three power-up keys fires player one's bar. With
		// p2Camera, the P1 and P2 keys drive separate bars, and the else-if chain handles at most
		// one per frame.
		if(p2Camera == null){
			if(Input.GetButtonUp(Constants.POWERUP_KEY) || Input.GetButtonUp(Constants.POWERUP_KEY_P1) || Input.GetButtonUp(Constants.POWERUP_KEY_P2)){
			if(!_paused) EventManager.Instance.SetUsePowerBar();
			}
			
		} else if(Input.GetButtonUp(Constants.POWERUP_KEY_P1) && !_paused){
			EventManager.Instance.SetUsePowerBar();
		} else if(Input.GetButtonUp(Constants.POWERUP_KEY_P2) && !_paused){
			EventManager.Instance.SetUsePowerBarP2();
		}
		
		if(Input.GetButtonUp(Constants.TOGGLE_VIEW_KEY)){
			if(!_paused) ToggleView();
		}
		
		if(Constants.DEBUG_MODIFIERS){
			// Only the first key found down in this chain is handled each frame.
			if(Input.GetKeyUp(KeyCode.Alpha0)){
				SpawnModifier(0);
			} else if(Input.GetKeyUp(KeyCode.Alpha1)){
				SpawnModifier(1);
			} else if(Input.GetKeyUp(KeyCode.Alpha2)){
				SpawnModifier(2);
			} else if(Input.GetKeyUp(KeyCode.Alpha3)){
				SpawnModifier(3);
			} else if(Input.GetKeyUp(KeyCode.Alpha4)){
				SpawnModifier(4);
			} else if(Input.GetKeyUp(KeyCode.Alpha5)){
				SpawnModifier(5);
			}
		}
		
	}
	
	/// <summary>
	/// Switches between a full-height view at field of view 110 and a view limited to the middle
	/// 80% of the height (y 0.1 to 0.9) at 98, which also activates bgCamera. With p2Camera, each
	/// camera takes half the width. _viewIsNormal starts true, so the first toggle goes to the
	/// narrower view.
	/// </summary>
	private void ToggleView(){
		if(_viewIsNormal){
			if(p2Camera != null){
				p2Camera.rect = new Rect(.5f, .1f, .5f, .8f);
				p2Camera.fieldOfView = 98;
				
				Camera.main.rect = new Rect(0f, .1f, .5f, .8f);
			} else {
				Camera.main.rect = new Rect(0f, .1f, 1f, .8f);
			}
			Camera.main.fieldOfView = 98;
			
			if(bgCamera != null){
				bgCamera.gameObject.active = true;
			}
		} else {
			if(p2Camera != null){
				p2Camera.rect = new Rect(.5f, 0f, .5f, 1f);
				p2Camera.fieldOfView = 110;
				
				Camera.main.rect = new Rect(0f, 0f, .5f, 1f);
			} else {
				Camera.main.rect = new Rect(0f, 0f, 1f, 1f);
			}
			
			Camera.main.fieldOfView = 110;
			
			if(bgCamera != null){
				bgCamera.gameObject.active = false;
			}
			
		}
		
		_viewIsNormal = !_viewIsNormal;
		
	}
	
	public void Pause(){
		// The guard makes repeated calls have no further effect. Blur is applied only when
		// EffectsOn is 1, and any tween on the LevelFadeIn object is stopped.
		if(_paused) return;
		_paused = true;
		Screen.showCursor = true;
		
		if(PrefManager.EffectsOn == 1){
			BlurEffect be = Camera.main.GetComponent<BlurEffect>();
			be.enabled = true;
			
			if(p2Camera != null){
				be = p2Camera.GetComponent<BlurEffect>();
				be.enabled = true;
			}
		}
		
		pauseMenu.gameObject.SetActiveRecursively(true);
		
		if(LevelFadeIn.Instance != null){
			iTween.Stop(LevelFadeIn.Instance.gameObject);
		}
	}
	
	/// <summary>
	/// Hides the cursor, removes the blur when effects are on and asks the pause menu to transition
	/// out with "Resume". Within this class, _paused goes back to false only through the Paused
	/// setter.
	/// </summary>
	public void Resume(){
		if(!_paused) return;
		Screen.showCursor = false;

		if(PrefManager.EffectsOn == 1){
			BlurEffect be = Camera.main.GetComponent<BlurEffect>();
			be.enabled = false;
			
			if(p2Camera != null){
				be = p2Camera.GetComponent<BlurEffect>();
				be.enabled = false;
			}
		}
		
		Menu menu = pauseMenu.Find("UIToolKit").gameObject.GetComponent<PauseMenu>();
		if(menu != null) {
			(menu as PauseMenu).TransitionOutMenu("Resume");
		} else {
			menu = pauseMenu.Find("UIToolKit").gameObject.GetComponent<PauseMenuWeb>();
			(menu as PauseMenuWeb).TransitionOutMenu("Resume");
		}
	
	}
	
	/// <summary>
	/// ImageEffectsManager reads this to decide whether blur belongs on while effects are enabled.
	/// </summary>
	public bool Paused {
		get {
			return _paused;
		}
		set {
			_paused = value;
		}
	}
}
