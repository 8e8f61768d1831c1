using UnityEngine;
using ObtaNo.Devices;

/// <summary>
/// A player's paddle. In a one-camera game the player uses the mouse or the keyboard, as the
/// controls option says; in split screen both players use their own keys. A phone controller
/// places the paddle through SetTouch. The camera follows like the computer paddle's.
/// </summary>
public class PaddleControl : BasePaddleControl
{
	// constants
	private const float KEY_SPEED = 8f;
	
	public int playerNum = 1;
	
	private Vector3 _newPos;
	private Vector3 _camPos;
	private bool _useMouse;
	private float _side;
	private string _horizontalAxis;
	private string _verticalAxis;
	private string _speedButton;
	
	private void Start()
	{
		_myTransform = transform;
		
		_newPos = _myTransform.position;
		_lastPos = _myTransform.position;
		
		// Requires myCam to be assigned before Start.
		_camPos = myCam.transform.position;
		
		// The mouse option is for one player only, and phone play steers through SetTouch instead.
		_useMouse = PrefManager.ControlsAreMouse == 1 && GameManager.Instance.p2Camera == null && !Constants.USING_OBTANO;
		
		// Player 2 looks down the table from the other end, so left and right are mirrored in x.
		_side = (playerNum == 1) ? 1f : -1f;
		
		_horizontalAxis = "HorizontalP" + playerNum;
		_verticalAxis = "VerticalP" + playerNum;
		_speedButton = (playerNum == 1) ? Constants.SPEED_INCREASE_P1 : Constants.SPEED_INCREASE_P2;
	}
	
	/// <summary>
	/// Does nothing while the game is paused or over, so the paddle and camera keep still under the
	/// menus and the end-of-match glide to the centre is not undone.
	/// </summary>
	private void Update()
	{
		if(GameManager.Instance.Paused) return;
		
		_lastPos = _myTransform.position;
		
		if(_useMouse)
		{
			// The whole screen maps onto the limits: the centre is the middle of the table.
			_newPos.x = ((Input.mousePosition.x / Screen.width) * 2 - 1) * MAX_X;
			_newPos.y = ((Input.mousePosition.y / Screen.height) * 2 - 1) * MAX_Y;
		}
		else
		{
			// Holding the speed button doubles the key speed.
			float speed = Input.GetButton(_speedButton) ? KEY_SPEED * 2 : KEY_SPEED;
			_newPos.x += Input.GetAxis(_horizontalAxis) * _side * speed * Time.deltaTime;
			_newPos.y += Input.GetAxis(_verticalAxis) * speed * Time.deltaTime;
		}
		ConstrainPosition();
		
		_myTransform.position = _newPos;
		
		// Camera follows at half the paddle offset with 0.1 easing, as the computer paddle's does.
		_camPos.x += ((_myTransform.position.x*0.5f) - _camPos.x) * 0.1f;
		_camPos.y += ((_myTransform.position.y*0.5f) - _camPos.y) * 0.1f;
		myCam.transform.position = _camPos;
	}
	
	/// <summary>
	/// The phone's screen maps onto the limits, its centre on the middle of the table. Phone
	/// positions run from the top of the screen, so y is turned over. Update moves the paddle there.
	/// </summary>
	public void SetTouch(TouchState touch)
	{
		_newPos.x = (touch.NormalisedPosition.x * 2 - 1) * MAX_X * _side;
		_newPos.y = (1 - touch.NormalisedPosition.y * 2) * MAX_Y;
	}
	
	private void ConstrainPosition()
	{
		_newPos.x = Mathf.Clamp(_newPos.x, -MAX_X, MAX_X);
		_newPos.y = Mathf.Clamp(_newPos.y, -MAX_Y, MAX_Y);
	}
}
