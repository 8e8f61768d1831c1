/*
 * Moves the ball through the arena each frame along direction times speed, clamping x and y inside
 * the walls while z runs free so goals are caught by the back-wall triggers. OnTriggerEnter
 * bounces off walls and paddles, scores goals, and counts rallies that spawn modifiers, dim lights
 * and fill the power bar; a full bar can be armed by an event so the next User1 hit multiplies
 * speed, and a User2 hit undoes it. After each goal ResetBall disables play and hides the ball,
 * then an iTween chain OpenHole, RevealBall, CloseHole ends in OnResetComplete, which re-enables
 * play and starts refreshing the wall bounds every 0.2 s.
 */
using UnityEngine;
using System.Collections;

public class BallControl : MonoBehaviour 
{
	// constants -----------------
	private const float OFFSET = 0.055f;
	
	// references -----------------
	public Transform shadowParent;
	
	/// <summary>
	/// Index 0 is the wall hit, 3 and 4 the goal sounds and 5 the paddle hit, so at least six clips
	/// are needed.
	/// </summary>
	public AudioClip[] collisionSounds;
	public AudioClip powerUp;
	public AudioClip powerUpReady;
	public AudioClip powerUpRelease;
	
	/// <summary>
	/// Per-axis travel; z is set to ±1 on reset, x and y start within ±0.05 and change through
	/// bounces and paddle hits.
	/// </summary>
	public Vector3 direction;
	
	/// <summary>
	/// Uniform base scale that the modifier handlers and ResetBall multiply from.
	/// </summary>
	public float originalScale;
	public GameObject user1Paddle;
	public GameObject user2Paddle;
	
	public GameObject spotLights1;
	public GameObject spotLights2;
	
	public Transform powerBar;
	public Transform walls;
	public Transform wallLeft;
	public Transform wallRight;
	public Transform wallTop;
	public Transform wallBottom;
	
	public bool panAudio;
	public Texture powerShotTexture;
	public Color powerShotColor;
	
	public GameObject ballCollisionPrefab;
	public GameObject powerShotMessage;
	
	// public settings -----------------
	public float speed = 10f;
	public float goalAudioVolume = 0.5f;
	
	// private/protected -----------------
	protected bool _gameEnabled = true;
	
	protected float _originalSpeed;
	/// <summary>
	/// Counts paddle hits toward spawning and clearing modifiers; it restarts at MODIFIER_RESET,
	/// while _rallyLength runs until the next goal.
	/// </summary>
	protected int _subRallyLength;
	protected int _rallyLength;
	/// <summary>
	/// Paddle-1 hits since the last power shot, capped at POWERUP_TRIGGER; the bar's y scale is
	/// this count over that cap.
	/// </summary>
	protected float _powerUpCount;
	protected Color _powerBarColor;
	protected bool _usePowerUp;
	protected Vector2 _textureOffset = Vector2.zero;
	
	protected Vector3 _previousPos;
	protected Vector3 _newPos;
	/// <summary>
	/// Circumference from the collider's x extent, used to turn distance travelled into roll;
	/// recomputed whenever the scale changes.
	/// </summary>
	protected float _circ;
	
	protected BasePaddleControl _paddle1Control;
	protected BasePaddleControl _paddle2Control;
	
	protected Transform _myTransform;
	protected bool _modifierOn;
	protected Texture _originalTexture;
	protected Color _originalColor;
	

	// startup
	private void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Captures speed, texture and colours before ResetBall, since every reset restores these
	/// cached originals.
	/// </summary>
	protected virtual void Init()
	{
		_myTransform = transform;
		
		_originalSpeed = speed;
		_originalTexture = renderer.material.mainTexture;
		_originalColor = renderer.material.color;
		
		_paddle1Control = user1Paddle.GetComponent<BasePaddleControl>();
		_paddle2Control = user2Paddle.GetComponent<BasePaddleControl>();
		
		_powerBarColor = powerBar.Find("bar").renderer.material.color;
		// Full 3D audio, so the pan set in Update acts on top of positional sound.
		audio.panLevel = 1;
		
		if(powerShotMessage != null)
		{
			powerShotMessage.SetActiveRecursively(false);
		}
		
		// Starts the first reveal sequence, so play begins only after OnResetComplete.
		ResetBall(1);
	}
	
	/// <summary>
	/// Subscriptions are paired with OnDisable so a disabled ball no longer reacts to modifier or
	/// power-bar events.
	/// </summary>
	protected virtual void OnEnable()
	{
		EventManager.OnModifierBigBalls += OnBigBalls;
		EventManager.OnModifierSmallBalls += OnSmallBalls;
		EventManager.OnModifierResetBalls += OnResetBalls;
		EventManager.OnUsePowerBar += OnUsePowerBar;
	}
	
	protected virtual void OnDisable()
	{
		EventManager.OnModifierBigBalls -= OnBigBalls;
		EventManager.OnModifierSmallBalls -= OnSmallBalls;
		EventManager.OnModifierResetBalls -= OnResetBalls;
		EventManager.OnUsePowerBar -= OnUsePowerBar;
	}
	
	private void OnBigBalls()
	{
		// ball scale
		_myTransform.localScale = new Vector3(originalScale, originalScale, originalScale) * 2;
		// The collider bounds are read after the rescale so the roll rate matches the new size.
		_circ = Mathf.PI*2 * collider.bounds.extents.x;
		
		// light range
		Transform t = _myTransform.Find("PointLight");
		t.GetComponent<Light>().range = 2.2f;
		
		_modifierOn = true;
	}
	
	private void OnSmallBalls()
	{
		// ball scale
		_myTransform.localScale = new Vector3(originalScale, originalScale, originalScale) * 0.65f;
		_circ = Mathf.PI*2 * collider.bounds.extents.x;
		
		// light range
		Transform t = _myTransform.Find("PointLight");
		t.GetComponent<Light>().range = 0.55f;
		
		_modifierOn = true;
	}
	
	/// <summary>
	/// Restores base scale and light range and stops the texture scroll that Update runs while
	/// _modifierOn is set.
	/// </summary>
	private void OnResetBalls()
	{
		// ball scale
		_myTransform.localScale = new Vector3(originalScale, originalScale, originalScale);
		_circ = Mathf.PI*2 * collider.bounds.extents.x;
		
		// light range
		Transform t = _myTransform.Find("PointLight");
		t.GetComponent<Light>().range = 1.1f;
		
		_modifierOn = false;
		_textureOffset = Vector2.zero;
		renderer.material.mainTextureOffset = _textureOffset;
	}
	
	// declared once, since wall scaling does not happen during game play
	private float _minX;
	private float _maxX;
	private float _minY;
	private float _maxY;
	
	/// <summary>
	/// Rebuilds the x and y limits that Update clamps against, each wall's inner face minus half
	/// the ball's scale, using each wall's localScale.x times the parent scale as its thickness.
	/// </summary>
	private void ConstrainPosition()
	{
		float wallScale = walls.localScale.x;
		float ballScale = _myTransform.localScale.x * 0.5f;
		
		// With wallLeft at x -5, thickness 0.2, wall scale 1 and ball scale 0.5: -5 + 0.1 + 0.25 -
		// 0.055 = -4.705.
		_minX = wallLeft.position.x + (wallLeft.localScale.x * wallScale * 0.5f) + ballScale - OFFSET;
		_maxX = wallRight.position.x - (wallRight.localScale.x * wallScale * 0.5f) - ballScale + OFFSET;
		
		_minY = wallBottom.position.y + (wallBottom.localScale.x * wallScale * 0.5f) + ballScale - OFFSET;
		_maxY = wallTop.position.y - (wallTop.localScale.x * wallScale * 0.5f) - ballScale + OFFSET;
		
		// force us back in bounds
		if(_myTransform.position.y == _maxY)
		{
			// Clamp returns the bound itself, so exact equality means the ball is pinned on a
			// wall; only the first matching side, checked top, bottom, right, left, gets a 0.05
			// nudge inward per call.
			direction.y -= 0.05f;
		}
		else if(_myTransform.position.y == _minY)
		{
			direction.y += 0.05f;
		}
		else if(_myTransform.position.x == _maxX)
		{
			direction.x -= 0.05f;
		}
		else if(_myTransform.position.x == _minX)
		{
			direction.x += 0.05f;
		}
	}
	
	// GAME LOOP -----------------------------
	private void Update () 
	{
		// Nothing moves while a reset animation runs or the game is paused.
		if(!_gameEnabled || GameManager.Instance.Paused) return;
		
		// position
		_newPos = new Vector3(
				Mathf.Clamp(_myTransform.position.x + (direction.x * Time.deltaTime * speed), _minX, _maxX),
				Mathf.Clamp(_myTransform.position.y + (direction.y * Time.deltaTime * speed), _minY, _maxY),
				_myTransform.position.z + (direction.z * Time.deltaTime * speed)
			);
		// x and y use the bounds from the last ConstrainPosition call; z is not clamped.
		_myTransform.position = _newPos;
		
		// The shadow tracks only the ball's depth, staying on the x/y origin.
		shadowParent.position = new Vector3(0f, 0f, _myTransform.position.z);
		
		if(panAudio){
			// z of 5 pans to 0.5; beyond ±10 the value exceeds the usual pan range.
			audio.pan = _newPos.z/10;
		}
		
		if(_modifierOn)
		{
			// The texture scrolls 0.01 per frame, not per second, while a modifier is active.
			_textureOffset.y += 0.01f;
			renderer.material.mainTextureOffset = _textureOffset;
		}
		
		// rotation
		Vector3 distanceTravelled = _myTransform.position - _previousPos;
		// The roll axis is perpendicular to horizontal travel; vertical motion adds no spin.
		Vector3 rotationAxis = new Vector3(distanceTravelled.z, 0, -distanceTravelled.x);
		// Angles are distance over circumference times 90; moving 0.1 in z with _circ 1 turns the
		// ball 9 degrees about x.
		_myTransform.Rotate((rotationAxis/_circ)*90,Space.World);
		
		// set previous position
		_previousPos = _myTransform.position;
	}
	
	// COLLISION HANDLING -----------------------------
	protected virtual void OnTriggerEnter(Collider collisionInfo) 
	{
		if(collisionInfo.gameObject.tag == "WallTop" || collisionInfo.gameObject.tag == "WallBottom"){
			direction.y *= -1;
			PlaySound(false);
			EventManager.Instance.WallCollision(collisionInfo.gameObject);
			
		}else if(collisionInfo.gameObject.tag == "WallLeft" || collisionInfo.gameObject.tag == "WallRight") {
			direction.x *= -1;
			PlaySound(false);
			EventManager.Instance.WallCollision(collisionInfo.gameObject);
			
		}else if(collisionInfo.gameObject.tag == "WallBack1"){
			// Ball reaching the paddle-1 end scores for player 2 and is served back toward +z by
			// ResetBall(1).
			direction.z *= -1;
			
			EventManager.Instance.Player2Scored();
			EventManager.Instance.DisplayGoal(collisionInfo.gameObject, spotLights1);
			
			audio.PlayOneShot(collisionSounds[4], goalAudioVolume);
			
			ResetBall(1);
			
			// A goal also marks the power-shot hint as seen and hides it.
			if(PrefManager.PowerShotMessageShown == 0 && powerShotMessage != null){
				PrefManager.PowerShotMessageShown = 1;
				powerShotMessage.SetActiveRecursively(false);
			}
			
		}else if(collisionInfo.gameObject.tag == "WallBack2"){
			direction.z *= -1;
			
			EventManager.Instance.Player1Scored();
			EventManager.Instance.DisplayGoal(collisionInfo.gameObject, spotLights2);
			
			audio.PlayOneShot(collisionSounds[3], goalAudioVolume);
			
			ResetBall(-1);
			
			if(PrefManager.PowerShotMessageShown == 0 && powerShotMessage != null){
				PrefManager.PowerShotMessageShown = 1;
				powerShotMessage.SetActiveRecursively(false);
			}
			
		}else if(collisionInfo.gameObject.tag == "User1Paddle" && direction.z < 0){
			// The direction.z sign test in the condition counts each hit once, so staying inside
			// the trigger cannot flip the ball back.
			direction.z *= -1;
			
			if(_usePowerUp){
				UsePowerUp();
			}else{
				// Only paddle-1 hits fill the bar; an armed power-up is spent instead of counted.
				_powerUpCount = Mathf.Clamp((_powerUpCount + 1), 0, Constants.POWERUP_TRIGGER);
			}
			
			_subRallyLength++;
			_rallyLength++;
			CheckRallyLength();
			
			PlaySound(true);
			// Adds the paddle's reported velocity change to the bounce, so paddle motion can angle
			// or speed the ball.
			direction += _paddle1Control.GetVelocityDiff();
			
			EventManager.Instance.HighlightPaddle(collisionInfo.gameObject);
			
		}else if(collisionInfo.gameObject.tag == "User2Paddle" && direction.z > 0){
			direction.z *= -1;
			
			// A return by paddle 2 undoes a power shot, detected by speed above the original.
			if(speed > _originalSpeed)
			{
				ResetPowerUp();
			}
			
			_subRallyLength++;
			_rallyLength++;
			CheckRallyLength();
			
			PlaySound(true);
			direction += _paddle2Control.GetVelocityDiff();
			
			EventManager.Instance.HighlightPaddle(collisionInfo.gameObject);
		}
	}
	
	/// <summary>
	/// Runs on every paddle hit from either side, after the rally counters are incremented.
	/// </summary>
	protected virtual void CheckRallyLength()
	{
		// Equality checks fire each trigger once per count; DEBUG_MODIFIERS disables both modifier
		// steps.
		if(_subRallyLength == Constants.MODIFIER_TRIGGER && !Constants.DEBUG_MODIFIERS)
		{
			GameManager.Instance.SpawnRandomModifier();
			
		}else if(_subRallyLength == Constants.MODIFIER_RESET && !Constants.DEBUG_MODIFIERS){
			
			GameManager.Instance.ResetCurrentModifier();
			// Restarting the sub-count repeats the spawn and reset cycle during a long rally.
			_subRallyLength = 0;
		}
		
		// Fires once per rally, as _rallyLength only returns to zero in ResetBall.
		if(_rallyLength == Constants.DIM_TRIGGER)
		{
			EventManager.Instance.DimTheLights();
		}
		
		// A full bar is left alone so the ready state and its pulsing colour persist.
		if(powerBar.localScale.y == 1f)
		{
			// full, nothing to do here...
			return;
		}
		
		// Animates the bar to count over cap; if POWERUP_TRIGGER were 5, a count of 2 gives 0.4,
		// and reaching the cap triggers SetPowerBarWidthComplete's ready state.
		iTween.ScaleTo(powerBar.gameObject, iTween.Hash(
			"scale", new Vector3(1, (_powerUpCount/Constants.POWERUP_TRIGGER), 1),
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "SetPowerBarWidthComplete",
			"oncompletetarget", this.gameObject));
	}
	
	protected void SetPowerBarWidthComplete()
	{
		// Only an exact y scale of 1 counts as full, reached when the count equals
		// POWERUP_TRIGGER.
		if(powerBar.localScale.y == 1f)
		{
			audio.PlayOneShot(powerUpReady);
			iTween.ColorTo(powerBar.Find("bar").gameObject, iTween.Hash(
				"color", Constants.POWERUP_COLOR,
				"time", 0.25f,
				"looptype", iTween.LoopType.pingPong));
			if(PrefManager.PowerShotMessageShown == 0 && powerShotMessage != null)
			{
				powerShotMessage.SetActiveRecursively(true);
			}
		}
	}
	
	protected void OnUsePowerBar()
	{
		Debug.Log("BallControl: OnUsePowerBar: " + powerBar.localScale.y);
		// Arms only a full, unarmed bar; the shot fires on the next paddle-1 hit in
		// OnTriggerEnter.
		if(powerBar.localScale.y == 1f && !_usePowerUp)
		{
			Debug.Log("BallControl: using power up");
			_usePowerUp = true;
			iTween.ColorTo(powerBar.Find("bar").gameObject, iTween.Hash(
				"color", Constants.POWERUP_COLOR,
				"time", 0.25f));
			audio.PlayOneShot(powerUp, 0.5f);
			
			if(PrefManager.PowerShotMessageShown == 0 && powerShotMessage != null)
			{
				PrefManager.PowerShotMessageShown = 1;
				powerShotMessage.SetActiveRecursively(false);
			}
		}
	}
	
	protected void UsePowerUp()
	{
		_usePowerUp = false;
		// Speed is multiplied here and divided back in ResetPowerUp or restored in ResetBall.
		speed *= Constants.POWERUP_VALUE;
		audio.PlayOneShot(powerUpRelease);
		EventManager.Instance.TriggerPowerBarAwesomeness();
		
		_powerUpCount = 0;

		renderer.material.mainTexture = powerShotTexture;
		renderer.material.color = powerShotColor;

		iTween.ColorTo(powerBar.Find("bar").gameObject, iTween.Hash(
				"color", _powerBarColor,
				"time", 0.25f));
		
		iTween.ScaleTo(powerBar.gameObject, iTween.Hash(
			"scale", new Vector3(1, 0, 1),
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutExpo));
	}
	
	protected void ResetPowerUp()
	{
		// With original speed 10 and a factor of 2, 20 returns to 10; the floor keeps it from
		// dropping below the original.
		speed /= Constants.POWERUP_VALUE;
		if(speed < _originalSpeed){
			speed = _originalSpeed;
		}
		
		EventManager.Instance.ResetPowerBarAwesomeness();
		
		renderer.material.mainTexture = _originalTexture;
		renderer.material.color = _originalColor;
	}
	
	protected virtual void ResetBall(float dir)
	{
		// Stops the periodic bound refresh, so OnResetComplete can start a single new one.
		CancelInvoke("ConstrainPosition");
		
		_subRallyLength = 0;
		_rallyLength = 0;
		_powerUpCount = 0;
		
		_usePowerUp = false;
		powerBar.localScale = new Vector3(1,0,1);
		iTween.ColorTo(powerBar.Find("bar").gameObject, iTween.Hash(
				"color", _powerBarColor,
				"time", 0.1f));
		
		speed = _originalSpeed;
		renderer.material.mainTexture = _originalTexture;
		renderer.material.color = _originalColor;
		
		_gameEnabled = false;
		
		// reset ball transform
		_myTransform.rotation = new Quaternion(0, 0, 0, 1);
		
		// A small random x and y angle with z set to dir (±1), so serves differ slightly.
		direction = new Vector3(Random.Range(-0.05f, 0.05f), Random.Range(-0.05f, 0.05f), dir); // random angle!
		_previousPos = Vector3.zero;
		
		// Parks the ball below the arena, where RevealBall later lifts it to the origin.
		_myTransform.position = new Vector3(0, -10, 0);
		
		_myTransform.localScale = new Vector3(originalScale, originalScale, originalScale);
		_circ = Mathf.PI*2 * collider.bounds.extents.x;
		
		shadowParent.position = _myTransform.position;
		
		// At game over the ball stays hidden and disabled with no reveal sequence.
		if(GameManager.Instance.gameOver) return;
		
		GameManager.Instance.ResetCurrentModifier();
		EventManager.Instance.ResetTheLights();
		EventManager.Instance.ResetPowerBarAwesomeness();
		
		// The hole starts at y -4 before OpenHole raises it.
		GameObject.Find("BallHole").transform.position = new Vector3(0,-4,0);
		
		OpenHole();
	}
	
	protected void OnResetComplete()
	{
		Debug.Log("OnResetComplete");
		_gameEnabled = true;
		// Bounds refresh every 0.2 s from now on, so Update uses limits matching the current ball
		// scale.
		InvokeRepeating("ConstrainPosition", 0.2f, 0.2f);
	}
	
	///ANIMATIONS -----------------------------------
	protected void OpenHole()
	{
		// Raises BallHole to y 5 over one second, then calls RevealBall on this object.
		Hashtable args = new Hashtable();
		args.Add("position", new Vector3(0,5,0));
		args.Add("time", 1.0f);
		args.Add("easetype", iTween.EaseType.easeInOutCubic);
		args.Add("oncomplete", "RevealBall");
		args.Add("oncompletetarget", this.gameObject);
			
		iTween.MoveTo(GameObject.Find("BallHole"), args);
	}
	
	/// <summary>
	/// Lifts the ball and its shadow to the origin together over 1.25 s with a spin, then CloseHole
	/// runs when the move finishes.
	/// </summary>
	protected void RevealBall()
	{
		float time = 1.25f;
		
		// translation
		Hashtable args = new Hashtable();
		args.Add("position", Vector3.zero);
		args.Add("time", time);
		args.Add("easetype", iTween.EaseType.easeOutBack);
		args.Add("oncomplete", "CloseHole");
			
		iTween.MoveTo(gameObject, args);
		
		// x-axis rotation
		args = new Hashtable();
		args.Add("x", 2f);
		args.Add("time", time);
		args.Add("easetype", iTween.EaseType.easeOutBack);
		
		iTween.RotateBy(gameObject, args);
		
		// shadow
		args = new Hashtable();
		args.Add("position", Vector3.zero);
		args.Add("time", time);
		args.Add("easetype", iTween.EaseType.easeOutBack);
			
		iTween.MoveTo(shadowParent.gameObject, args);
	}
	
	protected void CloseHole()
	{
		// Lowers the hole back to y -4; its completion re-enables play through OnResetComplete.
		Hashtable args = new Hashtable();
		args.Add("position", new Vector3(0,-4,0));
		args.Add("time", 1.0f);
		args.Add("easetype", iTween.EaseType.easeInOutCubic);
		args.Add("oncomplete", "OnResetComplete");
		args.Add("oncompletetarget", this.gameObject);
			
		iTween.MoveTo(GameObject.Find("BallHole"), args);
	}
	
	/// <summary>
	/// Paddle hits use clip 5 and wall hits clip 0.
	/// </summary>
	protected void PlaySound(bool isPaddle)
	{
		if(isPaddle)
		{
			audio.PlayOneShot(collisionSounds[5]);
		}else{
			audio.PlayOneShot(collisionSounds[0]);
		}
	}
}
