/*
 * A UIButton variant whose Update logs, every frame, whether the current mouse position hits the
 * button.
 */
using UnityEngine;

public class CustomUIButton : UIButton
{
	public CustomUIButton (UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe) : base(manager, frame, depth, uvFrame, highlightedUVframe)
	{
	}

	void Update()
	{
		if(hitTest(new Vector2(Input.mousePosition.x, Input.mousePosition.y)))
			Debug.Log("MOUSE OVER");
		else
			Debug.Log("MOUSE OUT");
	}
}
