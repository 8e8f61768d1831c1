/*
 * Tints the object's GUITexture with pressColor while pressed and restores the color saved in
 * Start on release. When the release counts, it forwards its level string to ButtonManager.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour 
{
	public Color pressColor = Color.white;
	protected Color _normalColor;
	public string level = string.Empty;

	public virtual void Start()
	{
		_normalColor = guiTexture.color;
	}
	
	public virtual void MouseDown()
	{
		guiTexture.color = pressColor;
	}
	
	public virtual void MouseUp(bool loadLevel)
	{
		guiTexture.color = _normalColor;
		if(loadLevel) ButtonManager.Instance.HandleButtonClick(level);
	}
}
