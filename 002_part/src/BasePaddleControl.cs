using UnityEngine;

public class BasePaddleControl : MonoBehaviour
{
	public float MAX_X = 4f;
	public float MAX_Y = 3f;
	public Camera myCam;

	protected Transform _myTransform;
	protected Vector3 _lastPos;

	public void Show()
	{
	}

	public Vector3 GetVelocityDiff()
	{
		return Vector3.zero;
	}
}
