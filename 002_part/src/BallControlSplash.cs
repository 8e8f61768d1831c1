using UnityEngine;

public class BallControlSplash : MonoBehaviour
{
	public Vector3 direction;
}
