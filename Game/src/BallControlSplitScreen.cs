using UnityEngine;

/// <summary>
/// The split-screen ball: player 2 gets the power bar player 1 has. Paddle 2's hits fill
/// powerBarP2, OnUsePowerBarP2 arms it when full, and paddle 2's next hit fires the shot.
/// </summary>
public class BallControlSplitScreen : BallControl
{
	public Transform powerBarP2;

	protected float _powerUpCountP2;
	protected bool _usePowerUpP2;
	protected Color _powerBarColorP2;

	protected override void Init()
	{
		// Read before base.Init, whose ResetBall resets this bar to its colour.
		_powerBarColorP2 = powerBarP2.Find("bar").renderer.material.color;
		base.Init();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		EventManager.OnUsePowerBarP2 += OnUsePowerBarP2;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		EventManager.OnUsePowerBarP2 -= OnUsePowerBarP2;
	}

	protected override void OnTriggerEnter(Collider collisionInfo)
	{
		bool paddle1 = collisionInfo.gameObject.tag == "User1Paddle" && direction.z < 0;
		bool paddle2 = collisionInfo.gameObject.tag == "User2Paddle" && direction.z > 0;
		bool shotP2 = paddle2 && _usePowerUpP2;

		// A ball that reaches paddle 1 faster than normal carries player 2's shot, which paddle 1's
		// return ends, as paddle 2's return ends player 1's.
		if(paddle1 && speed > _originalSpeed)
		{
			ResetPowerUpP2();
		}
		if(paddle2 && !shotP2)
		{
			// Counted before the base's CheckRallyLength scales the bar to it.
			_powerUpCountP2 = Mathf.Clamp((_powerUpCountP2 + 1), 0, Constants.POWERUP_TRIGGER);
		}

		base.OnTriggerEnter(collisionInfo);

		// Fired after the base has ended any shot of player 1's on this hit.
		if(shotP2)
		{
			UsePowerUpP2();
		}
	}

	protected override void CheckRallyLength()
	{
		base.CheckRallyLength();

		if(powerBarP2.localScale.y == 1f)
		{
			return;
		}

		iTween.ScaleTo(powerBarP2.gameObject, iTween.Hash(
			"scale", new Vector3(1, (_powerUpCountP2/Constants.POWERUP_TRIGGER), 1),
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "SetPowerBarP2WidthComplete",
			"oncompletetarget", this.gameObject));
	}

	protected void SetPowerBarP2WidthComplete()
	{
		if(powerBarP2.localScale.y == 1f)
		{
			audio.PlayOneShot(powerUpReady);
			iTween.ColorTo(powerBarP2.Find("bar").gameObject, iTween.Hash(
				"color", Constants.POWERUP_COLOR,
				"time", 0.25f,
				"looptype", iTween.LoopType.pingPong));
		}
	}

	protected void OnUsePowerBarP2()
	{
		if(powerBarP2.localScale.y == 1f && !_usePowerUpP2)
		{
			_usePowerUpP2 = true;
			iTween.ColorTo(powerBarP2.Find("bar").gameObject, iTween.Hash(
				"color", Constants.POWERUP_COLOR,
				"time", 0.25f));
			audio.PlayOneShot(powerUp, 0.5f);
		}
	}

	protected void UsePowerUpP2()
	{
		_usePowerUpP2 = false;
		speed *= Constants.POWERUP_VALUE;
		audio.PlayOneShot(powerUpRelease);
		EventManager.Instance.TriggerPowerBarAwesomenessP2();

		_powerUpCountP2 = 0;

		renderer.material.mainTexture = powerShotTexture;
		renderer.material.color = powerShotColor;

		iTween.ColorTo(powerBarP2.Find("bar").gameObject, iTween.Hash(
				"color", _powerBarColorP2,
				"time", 0.25f));

		iTween.ScaleTo(powerBarP2.gameObject, iTween.Hash(
			"scale", new Vector3(1, 0, 1),
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutExpo));
	}

	protected void ResetPowerUpP2()
	{
		speed /= Constants.POWERUP_VALUE;
		if(speed < _originalSpeed){
			speed = _originalSpeed;
		}

		EventManager.Instance.ResetPowerBarAwesomenessP2();

		renderer.material.mainTexture = _originalTexture;
		renderer.material.color = _originalColor;
	}

	protected override void ResetBall(float dir)
	{
		// A goal empties both bars.
		_powerUpCountP2 = 0;
		_usePowerUpP2 = false;
		powerBarP2.localScale = new Vector3(1,0,1);
		iTween.ColorTo(powerBarP2.Find("bar").gameObject, iTween.Hash(
				"color", _powerBarColorP2,
				"time", 0.1f));

		base.ResetBall(dir);
	}
}
