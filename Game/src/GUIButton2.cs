/*
 * Swaps the GUITexture's texture to pressTex while pressed and back to the starting texture on
 * release, forwarding level to ButtonManager when the release counts.
 */
using UnityEngine;

public class GUIButton2 : MonoBehaviour 
{
	public Texture normalTex;
	public Texture pressTex;
	protected Color _normalColor;
	public string level = string.Empty;

	public virtual void Start()
	{
		// Replaces any inspector value with the texture the object starts with.
		normalTex = guiTexture.texture;
	}
	
	public virtual void MouseDown()
	{
		guiTexture.texture = pressTex;
	}
	
	public virtual void MouseUp(bool loadLevel)
	{
		guiTexture.texture = normalTex;
		if(loadLevel) ButtonManager.Instance.HandleButtonClick(level);
	}
}
