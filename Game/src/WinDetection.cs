/*
 * Every 0.03 s while enabled, moves this object to the ball, aims it along the ball's direction
 * and casts a 3-unit ray ahead. If the ray reaches a back wall but no paddle, it disables both
 * paddle controllers, sets the time scale to 0.2, and switches from these checks to keeping the
 * main camera aimed at the ball.
 */
using UnityEngine;

public class WinDetection : MonoBehaviour
{
	public Transform ball;
	public GameObject paddle1;
	public GameObject paddle2;

	private Transform _myTransform;

	private BallControl _ballControl;
	private RaycastHit[] _hits;

	private void Start()
	{
		_myTransform = gameObject.transform;
		_ballControl = ball.GetComponent<BallControl>();
	}

	private void OnEnable()
	{
		InvokeRepeating("UpdatePosition", .03f, .03f);
	}

	private void OnDisable()
	{
		CancelInvoke("UpdatePosition");
	}

	private void UpdatePosition()
	{
		_myTransform.position = ball.position;
		_myTransform.LookAt(_myTransform.position + _ballControl.direction);

		bool wallHit = false;
		bool paddleHit = false;

		_hits = Physics.RaycastAll(_myTransform.position, _ballControl.direction, 3f);
		foreach(RaycastHit hit in _hits)
		{
			// The flags are gathered over all hits, so a paddle anywhere within the 3 units blocks
			// the slow motion, even one lying past the wall.
			if(hit.collider.tag == "WallBack1" || hit.collider.tag == "WallBack2") wallHit = true;
			if(hit.collider.tag == "User1Paddle" || hit.collider.tag == "User2Paddle") paddleHit = true;
		}

		if(wallHit && !paddleHit)
		{
			ShowSlowMo();
		}
	}

	private void UpdateCamera()
	{
		Camera.main.transform.LookAt(ball.position);
	}

	private void ShowSlowMo()
	{
		BasePaddleControl paddleControl = paddle1.GetComponent<PaddleControl>();
		paddleControl.enabled = false;
		paddleControl = paddle2.GetComponent<PaddleControl>();
		if(paddleControl == null) paddleControl = paddle2.GetComponent<AIPaddleControl>();
		paddleControl.enabled = false;
		Time.timeScale = .2f;
		CancelInvoke("UpdatePosition");
		InvokeRepeating("UpdateCamera", .016f, .016f);
	}
}
