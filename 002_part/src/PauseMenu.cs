using UnityEngine;

public class PauseMenu : Menu
{
	private bool _transitioning;

	public bool transitioning
	{
		get { return _transitioning; }
	}

	public void TransitionOutMenu(string level)
	{
	}
}
