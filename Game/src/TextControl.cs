/*
 * Slides the left and right text objects to fixed x positions when the wall modifier events fire,
 * and listens only while enabled. Expand moves them outward to -3.95 and 3.95, contract crosses
 * them to 2 and -2, and reset brings both to the origin, each over WALL_TRANS_TIME.
 */
using UnityEngine;

public class TextControl : MonoBehaviour
{
	public GameObject leftText;
	public GameObject rightText;

	private void OnEnable()
	{
		EventManager.OnModifierExpandWalls += OnExpandWalls;
		EventManager.OnModifierContractWalls += OnContractWalls;
		EventManager.OnModifierResetWalls += OnResetWalls;
	}

	private void OnDisable()
	{
		EventManager.OnModifierExpandWalls -= OnExpandWalls;
		EventManager.OnModifierContractWalls -= OnContractWalls;
		EventManager.OnModifierResetWalls -= OnResetWalls;
	}

	private void OnExpandWalls()
	{
		// The sound plays only when the left text is not already at the target x, so a repeated
		// expand stays silent while the tween still runs.
		if(leftText.transform.position.x != -3.95f) audio.Play();
		iTween.MoveTo(leftText, iTween.Hash("position", new Vector3(-3.95f, 0, 0), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.MoveTo(rightText, iTween.Hash("position", new Vector3(3.95f, 0, 0), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}
	
	private void OnContractWalls()
	{
		// The signs are swapped against expand: the left text goes to +2 and the right to -2.
		if(leftText.transform.position.x != 2) audio.Play();
		iTween.MoveTo(leftText, iTween.Hash("position", new Vector3(2, 0, 0), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.MoveTo(rightText, iTween.Hash("position", new Vector3(-2, 0, 0), "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}
	
	private void OnResetWalls()
	{
		if(leftText.transform.position.x != 0) audio.Play();
		iTween.MoveTo(leftText, iTween.Hash("position", Vector3.zero, "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.MoveTo(rightText, iTween.Hash("position", Vector3.zero, "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}
}
