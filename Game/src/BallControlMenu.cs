using UnityEngine;

/// <summary>
/// The main menu's demo ball for the two computer paddles: travels along z and bounces off the
/// walls, the paddles and the back walls, so the rally never ends.
/// </summary>
public class BallControlMenu : MonoBehaviour
{
	public Vector3 direction;
	public float speed = 10f;

	private Transform _myTransform;

	private void Start()
	{
		_myTransform = transform;
		// z stays exactly 1 or -1, since the computer paddles compare it with their own direction.
		direction = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 1);
	}

	private void Update()
	{
		_myTransform.position = _myTransform.position + (direction * Time.deltaTime * speed);
	}

	/// <summary>
	/// A paddle or back wall turns the ball only when it is heading that way, so touching both at
	/// once turns it once.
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
			direction.x *= -1;
		}
		else if((wall == "User1Paddle" || wall == "WallBack1") && direction.z < 0)
		{
			direction.z *= -1;
		}
		else if((wall == "User2Paddle" || wall == "WallBack2") && direction.z > 0)
		{
			direction.z *= -1;
		}
	}
}
