using UnityEngine;

/// <summary>
/// The splash screen's demo ball. The splash table lies along x, so the ball travels along x
/// between the two computer paddles, and the left and right walls bound z.
/// </summary>
public class BallControlSplash : MonoBehaviour
{
	public Vector3 direction;
	public float speed = 10f;

	private Transform _myTransform;

	private void Start()
	{
		_myTransform = transform;
		// x stays exactly 1 or -1, since the computer paddles compare it with their own direction.
		direction = new Vector3(1, Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
	}

	private void Update()
	{
		_myTransform.position = _myTransform.position + (direction * Time.deltaTime * speed);
	}

	/// <summary>
	/// A paddle or back wall turns the ball only when it is heading that way.
	/// </summary>
	private void OnTriggerEnter(Collider collisionInfo)
	{
		string wall = collisionInfo.gameObject.tag;
		if(wall == "WallTop" || wall == "WallBottom")
		{
			direction.y *= -1;
		}
		else if(wall == "WallLeft" || wall == "WallRight")
		{
			direction.z *= -1;
		}
		else if((wall == "User1Paddle" || wall == "WallBack1") && direction.x < 0)
		{
			direction.x *= -1;
		}
		else if((wall == "User2Paddle" || wall == "WallBack2") && direction.x > 0)
		{
			direction.x *= -1;
		}
	}
}
