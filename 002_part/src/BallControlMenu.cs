using UnityEngine;

public class BallControlMenu : MonoBehaviour
{
	public Vector3 direction;
}
