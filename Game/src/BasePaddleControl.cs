using UnityEngine;

/// <summary>
/// Shared by the player and computer paddles: the movement limits, the camera that follows, the
/// fade in at match start, the small paddles modifier and the flash on a ball hit. Each subclass
/// writes _lastPos before it moves, so the last move is known when the ball hits.
/// </summary>
public class BasePaddleControl : MonoBehaviour
{
	// constants
	private const float SMALL_SCALE = 0.65f;
	
	public float MAX_X = 4f;
	public float MAX_Y = 3f;
	public Camera myCam;

	protected Transform _myTransform;
	protected Vector3 _lastPos;
	
	private Vector3 _scale;
	private Color _color;
	
	private void Awake()
	{
		// Read before any tween, so the reset scale and the colour are the ones from the scene.
		_scale = transform.localScale;
		_color = renderer.material.color;
	}
	
	protected virtual void OnEnable()
	{
		EventManager.OnModifierSmallPaddles += OnSmallPaddles;
		EventManager.OnModifierResetPaddles += OnResetPaddles;
		EventManager.OnHighlightPaddle += OnHighlightPaddle;
	}
	
	protected virtual void OnDisable()
	{
		EventManager.OnModifierSmallPaddles -= OnSmallPaddles;
		EventManager.OnModifierResetPaddles -= OnResetPaddles;
		EventManager.OnHighlightPaddle -= OnHighlightPaddle;
	}
	
	/// <summary>
	/// Paddles are hidden until the match starts; this turns the renderer on and fades the paddle in
	/// from transparent over the time the walls take to settle.
	/// </summary>
	public void Show()
	{
		renderer.material.color = new Color(_color.r, _color.g, _color.b, 0);
		renderer.enabled = true;
		iTween.ColorTo(gameObject, iTween.Hash("color", _color, "time", Constants.WALL_TRANS_TIME));
	}
	
	/// <summary>
	/// The move of the last tick, which the ball adds to its direction on a hit. z is left out so the
	/// ball's z direction stays 1 or -1, and x and y are held within MAX_DIRECTION_X so a sudden jump
	/// cannot send the ball almost sideways.
	/// </summary>
	public Vector3 GetVelocityDiff()
	{
		Vector3 diff = transform.position - _lastPos;
		return new Vector3(
			Mathf.Clamp(diff.x, -Constants.MAX_DIRECTION_X, Constants.MAX_DIRECTION_X),
			Mathf.Clamp(diff.y, -Constants.MAX_DIRECTION_X, Constants.MAX_DIRECTION_X),
			0);
	}
	
	private void OnSmallPaddles()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", _scale * SMALL_SCALE, "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}
	
	private void OnResetPaddles()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", _scale, "time", Constants.WALL_TRANS_TIME, "easetype", iTween.EaseType.easeInOutQuad));
	}
	
	/// <summary>
	/// Every paddle hears the event; only the one that was hit flashes white and fades back.
	/// </summary>
	private void OnHighlightPaddle(GameObject paddle)
	{
		if(paddle != gameObject) return;
		
		renderer.material.color = Color.white;
		iTween.ColorTo(gameObject, iTween.Hash("color", _color, "time", 0.25f));
	}
}
