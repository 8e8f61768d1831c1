/*
 * Animates the wall group in response to modifier and lighting events, and listens only while
 * enabled. Expand and contract tween the x scale to 2 or 0.5, and reset tweens it back to the
 * scale saved in Start. The offset event scrolls the textures of all four walls diagonally on a
 * repeating timer; reset stops the scroll and eases the offset to the nearest whole values.
 * Dimming and resetting the lights tween the color and, when PLAY_FOCUS_BEAT is set, fade the
 * audio in or out.
 */
using UnityEngine;

public class WallControl : MonoBehaviour
{
	public GameObject wallLeft;
	public GameObject wallTop;
	public GameObject wallRight;
	public GameObject wallBottom;

	/// <summary>
	/// Read in Start before the scale-from tween runs, so reset returns to the scale the object
	/// began with.
	/// </summary>
	private Vector3 _scale;
	private Vector2 _offset = Vector2.zero;

	private void Start()
	{
		_scale = transform.localScale;
		// ScaleFrom jumps to 1.5 and animates back to the current scale.
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.5f), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}

	private void OnEnable()
	{
		EventManager.OnModifierExpandWalls += OnExpandWalls;
		EventManager.OnModifierContractWalls += OnContractWalls;
		EventManager.OnModifierOffsetWalls += OnOffsetWalls;
		EventManager.OnModifierResetWalls += OnResetWalls;
		EventManager.OnDimLights += OnDimLights;
		EventManager.OnResetLights += OnResetLights;
	}

	private void OnDisable()
	{
		EventManager.OnModifierExpandWalls -= OnExpandWalls;
		EventManager.OnModifierContractWalls -= OnContractWalls;
		EventManager.OnModifierOffsetWalls -= OnOffsetWalls;
		EventManager.OnModifierResetWalls -= OnResetWalls;
		EventManager.OnDimLights -= OnDimLights;
		EventManager.OnResetLights -= OnResetLights;
	}

	private void OnExpandWalls()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(2f,1f,1f), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}

	private void OnContractWalls()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(.5f,1f,1f), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}

	private void OnOffsetWalls()
	{
		_offset = Vector2.zero;
		// Each tick, about every 16 ms, adds 0.0025 to both axes, so one second of scrolling moves
		// the offset by roughly 62.5 × 0.0025 ≈ 0.16.
		InvokeRepeating("UpdateTextureOffset", .016f, .016f);
	}

	private void OnResetWalls()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", _scale, "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));

		CancelInvoke("UpdateTextureOffset");

		// Each axis eases to its nearest whole number instead of back to zero: an offset of 0.3
		// goes to 0 and 0.6 goes to 1.
		iTween.ValueTo(gameObject, iTween.Hash("from", _offset, "to", new Vector2(Mathf.Round(_offset.x), Mathf.Round(_offset.y)), "time", 1f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "ResetTextureOffset", "onupdatetarget", gameObject));
	}
	
	private void OnDimLights()
	{
		iTween.ColorTo(gameObject, iTween.Hash("color", Constants.WALL_DIM_COLOR, "time", Constants.WALL_DIM_TIME));
		if(Constants.PLAY_FOCUS_BEAT)
		{
			// Volume starts at 0 so the clip fades in rather than starting at full level.
			audio.volume = 0;
			audio.Play();
			iTween.AudioTo(gameObject, iTween.Hash("volume", 1f, "time", Constants.WALL_DIM_TIME));
		}
	}

	private void OnResetLights()
	{
		iTween.ColorTo(gameObject, iTween.Hash("color", Color.white, "time", Constants.WALL_DIM_TIME * .5f));
		if(Constants.PLAY_FOCUS_BEAT)
		{
			// Volume fades to 0 first, and StopAudio halts playback only after that fade
			// completes.
			iTween.AudioTo(gameObject, iTween.Hash("volume", 0f, "time", 1.5f, "oncomplete", "StopAudio", "oncompletetarget", gameObject));
		}
	}

	private void ResetTextureOffset(Vector2 val)
	{
		_offset = val;
		SetTextureOffset(wallLeft);
		SetTextureOffset(wallTop);
		SetTextureOffset(wallRight);
		SetTextureOffset(wallBottom);
	}

	private void UpdateTextureOffset()
	{
		_offset.x += 0.0025f;
		_offset.y += 0.0025f;
		SetTextureOffset(wallLeft);
		SetTextureOffset(wallTop);
		SetTextureOffset(wallRight);
		SetTextureOffset(wallBottom);
	}

	private void SetTextureOffset(GameObject wall)
	{
		// The main and _Illum textures get the same offset so both layers stay aligned.
		wall.renderer.material.SetTextureOffset("_MainTex", _offset);
		wall.renderer.material.SetTextureOffset("_Illum", _offset);
	}

	private void StopAudio()
	{
		audio.Stop();
	}
}
