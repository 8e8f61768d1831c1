/*
 * Drives a computer paddle that chases the ball in x and y and returns to its start point
 * otherwise, optionally dragging the camera along. Start reads the difficulty into the easing
 * factor, finds the object named "Ball" and starts a fixed 0.016 s repeating UpdatePosition. Each
 * tick picks a target, eases toward it by a fraction of the gap, clamps to the inherited
 * MAX_X/MAX_Y and writes the transform.
 */
using UnityEngine;

public class AIPaddleControl : BasePaddleControl 
{	
	// constants	
	private const float BALL_DIST = 12f;

	// references
	public Transform ballPosition;
	public bool moveCam;
	/// <summary>
	/// Compared for exact equality with the ball's direction.z, so the paddle only chases while the
	/// ball travels with this sign.
	/// </summary>
	public float myDirection;
	
	/// <summary>
	/// Holds either a BallControl or a BallControlMenu; UpdatePosition tests the type each tick to
	/// read direction.z.
	/// </summary>
	private MonoBehaviour _ballControl;
	
	/// <summary>
	/// Fraction of the remaining gap covered per tick; unless the stored difficulty matches one of
	/// the four constants, the value given here or in the Inspector stays.
	/// </summary>
	public float ease = 0.1f;
	
	private Vector3 _newPos;
	private Vector3 _targPos;
	private Vector3 _origPos;
	private Vector3 _camPos;
	
	private void Start()
	{
		SetDifficulty();
		
		_myTransform = transform;
		
		_newPos = _myTransform.position;
		_origPos = _myTransform.position;
		
		_camPos = myCam.transform.position;
		
		GameObject ball = GameObject.Find("Ball");
		_ballControl = ball.GetComponent<BallControl>();
		if(_ballControl == null) _ballControl = ball.GetComponent<BallControlMenu>();
		
		// Easing is applied per call rather than scaled by time, so chase speed depends on this
		// 0.016 s interval.
		InvokeRepeating("UpdatePosition", 0.016f, 0.016f);
	}
	
	private void UpdatePosition()
	{		
		// Records the position before this step in the inherited _lastPos.
		_lastPos = _myTransform.position;
		
		float direction = 0;
		if(_ballControl is BallControl) direction = (_ballControl as BallControl).direction.z;
		else direction = (_ballControl as BallControlMenu).direction.z;
		// Chase only when the ball is within 12 units and heading this way; otherwise head back to
		// the start position.
		if(Vector3.Distance(ballPosition.position, _myTransform.position) <= BALL_DIST && direction == myDirection)
		{
			_targPos = ballPosition.position;
		}else{
			_targPos = _origPos;
		}
		
		// With ease 0.1, _newPos.x 0 and target 2, x becomes 0.2, then 0.38 on the next tick.
		_newPos.x += (_targPos.x - _newPos.x) * ease;
		_newPos.y += (_targPos.y - _newPos.y) * ease;
		ConstrainPosition();
		
		_myTransform.position = _newPos;
		
		// The camera eases 10% per tick toward half the paddle's x and y, so it moves half as far
		// as the paddle.
		if(moveCam)
		{
			// camera
			_camPos.x += ((_myTransform.position.x*0.5f) - _camPos.x) * 0.1f;
			_camPos.y += ((_myTransform.position.y*0.5f) - _camPos.y) * 0.1f;
			myCam.transform.position = _camPos;
		}
	}
	
	private void SetDifficulty()
	{
		if(PrefManager.Difficulty == Constants.DIFF_EASY)
		{
			ease = Constants.DIFF_VALUE_EASY;
		}
		else if(PrefManager.Difficulty == Constants.DIFF_MEDIUM)
		{
			ease = Constants.DIFF_VALUE_MEDIUM;
		}
		else if(PrefManager.Difficulty == Constants.DIFF_HARD)
		{
			ease = Constants.DIFF_VALUE_HARD;
		}
		else if(PrefManager.Difficulty == Constants.DIFF_INSANE)
		{
			ease = Constants.DIFF_VALUE_INSANE;
		}
	}
	
	private void ConstrainPosition()
	{
		_newPos.x = Mathf.Clamp(_newPos.x, -MAX_X, MAX_X);
		_newPos.y = Mathf.Clamp(_newPos.y, -MAX_Y, MAX_Y);
	}
}
