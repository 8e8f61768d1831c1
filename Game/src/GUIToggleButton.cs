/*
 * Cycles a GUITexture through a list of textures on each counted release and reports the matching
 * action string to ButtonManager. It starts at the index that matches a stored preference.
 */
using UnityEngine;

public class GUIToggleButton : GUIButton 
{
	/// <summary>
	/// textures and actions are indexed together by _index, so actions needs at least as many
	/// entries as textures.
	/// </summary>
	public Texture[] textures; 
	public string[] actions;
	public string prefToCheck;
	private int _index;

	public override void Start()
	{
		// Replaces GUIButton.Start without calling it, so no normal color is saved; the starting
		// texture comes from the preferences instead.
		checkActionPrefs();
	}
	
	/// <summary>
	/// Left empty so a press gives no tint.
	/// </summary>
	public override void MouseDown()
	{
	}
	
	public override void MouseUp(bool loadLevel)
	{
		// A press released off the button is cancelled, as in GUIButton.
		if(!loadLevel) return;
		_index++;
		// Wraps to the first entry after the last: with four textures, index 3 advances to 4 and
		// resets to 0.
		if (_index == textures.Length) 
		{
			_index = 0;
		}
		gameObject.guiTexture.texture = textures[_index];
		ButtonManager.Instance.HandleToggleButtonClick(actions[_index]);
	}
	
	private void checkActionPrefs()
	{
		// An unknown prefToCheck, or a stored value that matches no case, leaves _index at 0.
		switch(prefToCheck)
		{
		    case "Difficulty":
				string difficulty = PrefManager.Difficulty;

				if(difficulty == Constants.DIFF_EASY)
					_index = 0;
				else if(difficulty == Constants.DIFF_MEDIUM)
		        	_index = 1;
		        else if(difficulty == Constants.DIFF_HARD)
		        	_index = 2;
				else if(difficulty == Constants.DIFF_INSANE)
		        	_index = 3;
		            break;
   		    case "MatchLength":
				int length = PrefManager.MatchLength;
		        if(length == 5)
		        	_index = 0;
		        else if(length == 10)
		        	_index = 1;
		        else if(length == 15)
		        	_index = 2;
		        else if(length == 20)
		        	_index = 3;
		            break;
		    case "Modifiers":
		        if(PrefManager.ModifiersOn == 1)
		        	_index = 0;
		        else
		        	_index = 1;
		            break;
		    case "Sound":
		        if(PrefManager.SoundOn == 1)
		        	_index = 0;
		        else
		        	_index = 1;
		            break;
		    case "Effects":
		        if(PrefManager.EffectsOn == 1)
		        	_index = 0;
		        else
		        	_index = 1;
		            break;
		}
		gameObject.guiTexture.texture = textures[_index];
	}
}
