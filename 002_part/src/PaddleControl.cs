using UnityEngine;
using ObtaNo.Devices;

public class PaddleControl : BasePaddleControl
{
	public void SetTouch(TouchState touch)
	{
	}
}
