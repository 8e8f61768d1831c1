/*
 * Runs a simpler computer paddle for the splash scene, easing in z and y toward the ball when it
 * is within 11 units and moving in myDirection along x, else back home. It overrides the inherited
 * limits in Start and steps once per frame in Update.
 */
using UnityEngine;

public class AIPaddleControlSplash : BasePaddleControl 
{	
	// constants	
	private const float BALL_DIST = 11f;

	// references
	public Transform ballPosition;
	public bool moveCam;
	public float myDirection;
	
	private BallControlSplash _ballControl;
	
	public float ease = 0.1f;
	
	private Vector3 _newPos;
	private Vector3 _targPos;
	private Vector3 _origPos;
	
	private void Start()
	{
		_newPos = transform.position;
		_origPos = transform.position;
		
		// MAX_X here limits z, since this paddle moves across z instead of x.
		MAX_X = 5f;
		MAX_Y = 1f;
		
		_ballControl = GameObject.Find("Ball").GetComponent<BallControlSplash>();
	}

	private void Update()
	{
		// Skips frames where time is stopped, so the paddle freezes with the scene.
		if(Time.deltaTime == 0) return;
		
		_lastPos = transform.position;
		
		float direction = _ballControl.direction.x;
		if(Vector3.Distance(ballPosition.position, transform.position) <= BALL_DIST && direction == myDirection)
		{
			_targPos = ballPosition.position;
		}else{
			_targPos = _origPos;
		}
		
		// Easing is per frame, not scaled by deltaTime, so the chase rate follows the frame rate.
		_newPos.z += (_targPos.z - _newPos.z) * ease;
		_newPos.y += (_targPos.y - _newPos.y) * ease;
		ConstrainPosition();
		
		transform.position = _newPos;
	}
	
	/// <summary>
	/// Same clamp as Mathf.Clamp: z to ±MAX_X and y to ±MAX_Y.
	/// </summary>
	private void ConstrainPosition()
	{
		if(_newPos.z < -MAX_X)
		{
			_newPos.z = -MAX_X;
		}
		else if(_newPos.z > MAX_X)
		{
			_newPos.z = MAX_X;
		}
		
		if(_newPos.y < -MAX_Y)
		{
			_newPos.y = -MAX_Y;
		}
		else if(_newPos.y > MAX_Y)
		{
			_newPos.y = MAX_Y;
		}
	}
}
