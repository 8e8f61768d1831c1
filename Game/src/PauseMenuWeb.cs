/// <summary>
/// The web build's pause screen: PauseMenu without an exit button.
/// </summary>
public class PauseMenuWeb : PauseMenu
{
	protected override bool HasExit
	{
		get { return false; }
	}
}
