// Stand-in for the UIToolkit add-on (sprite UI: UI, UIToolkit, UISprite, UIButton, UIUVRect, Easing):
// nothing is drawn; sprites keep their file, position, size, hidden flag and alpha, and the UI
// component turns mouse clicks into button touches. Positions are pixels from the bottom left of the
// screen, as Input.mousePosition is: x is the sprite's left edge, y its bottom edge.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void UIButtonTouchUpInside(UIButton sender);

/// <summary>The scene's UI object: makes the toolkit in Awake and, each frame, runs the sprite
/// animations and the button touches.</summary>
public class UI : MonoBehaviour
{
	public static UI instance;
	public static UIToolkit firstToolkit;

	private UIButton pressed;
	private float lastRealTime;

	private void Awake()
	{
		if (firstToolkit != null) firstToolkit.Clear();
		instance = this;
		firstToolkit = new UIToolkit();
		// The touch sounds play on the UI object's AudioSource.
		if (GetComponent<AudioSource>() == null) gameObject.AddComponent<AudioSource>();
		lastRealTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		float dt = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		if (firstToolkit == null) return;
		firstToolkit.Animate(dt);

		Vector2 mouse = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			pressed = firstToolkit.ButtonAt(mouse);
			if (pressed != null)
			{
				pressed.highlighted = true;
				AudioSource source = GetComponent<AudioSource>();
				if (source != null && pressed.touchDownSound != null) source.PlayOneShot(pressed.touchDownSound);
			}
		}
		if (Input.GetMouseButtonUp(0) && pressed != null)
		{
			UIButton button = pressed;
			pressed = null;
			button.highlighted = false;
			if (button.touchable && button.hitTest(mouse)) button.TouchUpInside();
		}
	}
}

public class UIToolkit
{
	private readonly List<UISprite> sprites = new List<UISprite>();

	/// <summary>The live sprites of the current UI object, in the order they were made (empty when
	/// the UI object is gone).</summary>
	public static List<UISprite> AllSprites
	{
		get
		{
			if (UI.firstToolkit == null) return new List<UISprite>();
			if (!UI.instance) UI.firstToolkit.Clear();
			return new List<UISprite>(UI.firstToolkit.sprites);
		}
	}

	/// <summary>The live sprites that are not hidden.</summary>
	public static List<UISprite> VisibleSprites
	{
		get { return AllSprites.FindAll(s => !s.hidden); }
	}

	public UISprite addSprite(string file, int x, int y)
	{
		return new UISprite(this, file, x, y);
	}

	public UISprite addSprite(string file)
	{
		return addSprite(file, 0, 0);
	}

	internal void Add(UISprite sprite)
	{
		sprites.Add(sprite);
	}

	internal void Remove(UISprite sprite)
	{
		sprites.Remove(sprite);
	}

	internal void Clear()
	{
		foreach (UISprite s in sprites.ToArray()) s.destroy();
		sprites.Clear();
	}

	internal void Animate(float dt)
	{
		foreach (UISprite s in sprites.ToArray()) s.Animate(dt);
	}

	/// <summary>The topmost visible button under the point, or null.</summary>
	internal UIButton ButtonAt(Vector2 point)
	{
		for (int i = sprites.Count - 1; i >= 0; i--)
		{
			UIButton b = sprites[i] as UIButton;
			if (b != null && b.touchable && b.hitTest(point)) return b;
		}
		return null;
	}
}

/// <summary>The part of the texture atlas a sprite shows; the placeholder art has none, so it is only kept.</summary>
public struct UIUVRect
{
	public int x, y, width, height;

	public UIUVRect(int x, int y, int width, int height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}
}

public class UISprite
{
	/// <summary>The size of the blank placeholder art every sprite file stands for.</summary>
	public static int PlaceholderWidth = 128;
	public static int PlaceholderHeight = 32;

	protected UIToolkit manager;
	private float alphaFromValue, alphaToValue, alphaDuration, alphaElapsed;
	private Func<float, float> alphaEase;
	private bool alphaRunning;

	public string file { get; protected set; }
	public Vector3 position { get; set; }
	public float width { get; set; }
	public float height { get; set; }
	public int depth { get; set; }
	public bool hidden { get; set; }
	public float alpha { get; set; } = 1;
	public bool destroyed { get; private set; }
	public UIUVRect uvFrame { get; set; }

	internal UISprite(UIToolkit manager, string file, int x, int y)
	{
		this.manager = manager;
		this.file = file;
		position = new Vector3(x, y, 0);
		width = PlaceholderWidth;
		height = PlaceholderHeight;
		if (manager != null) manager.Add(this);
	}

	public UISprite(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame)
	{
		this.manager = manager;
		position = new Vector3(frame.x, frame.y, 0);
		width = frame.width;
		height = frame.height;
		this.depth = depth;
		this.uvFrame = uvFrame;
		if (manager != null) manager.Add(this);
	}

	/// <summary>Puts the sprite's bottom left corner this many pixels from the screen's bottom left.</summary>
	public void pixelsFromBottomLeft(int bottom, int left)
	{
		position = new Vector3(left, bottom, position.z);
	}

	/// <summary>Centres the sprite on the screen's centre moved by the offset (y up).</summary>
	public void positionCenterWithOffset(float x, float y)
	{
		position = new Vector3((Screen.width - width) / 2 + x, (Screen.height - height) / 2 + y, position.z);
	}

	/// <summary>Sets the alpha to the given one and animates it back to the current alpha.</summary>
	public void alphaFrom(float duration, float alpha, Func<float, float> ease)
	{
		float target = this.alpha;
		this.alpha = alpha;
		StartAlpha(duration, alpha, target, ease);
	}

	/// <summary>Animates the alpha from the current one to the given one.</summary>
	public void alphaTo(float duration, float alpha, Func<float, float> ease)
	{
		StartAlpha(duration, this.alpha, alpha, ease);
	}

	private void StartAlpha(float duration, float from, float to, Func<float, float> ease)
	{
		alphaFromValue = from;
		alphaToValue = to;
		alphaDuration = duration;
		alphaElapsed = 0;
		alphaEase = ease;
		alphaRunning = true;
	}

	/// <summary>Runs the alpha animation by one frame of real time.</summary>
	internal void Animate(float dt)
	{
		if (!alphaRunning) return;
		alphaElapsed += dt;
		float t = alphaDuration <= 0 ? 1 : Mathf.Clamp01(alphaElapsed / alphaDuration);
		float e = t >= 1 ? 1 : alphaEase == null ? t : alphaEase(t);
		alpha = alphaFromValue + (alphaToValue - alphaFromValue) * e;
		if (t >= 1) alphaRunning = false;
	}

	/// <summary>Removes the sprite from its toolkit.</summary>
	public void destroy()
	{
		destroyed = true;
		alphaRunning = false;
		if (manager != null) manager.Remove(this);
	}

	public override string ToString()
	{
		return string.Format("{0} at ({1:F0}, {2:F0}) size {3:F0}x{4:F0}{5}", file, position.x, position.y, width, height, alpha < 1 ? " alpha " + alpha.ToString("F2") : "");
	}
}

public class UIButton : UISprite
{
	public string highlightedFile { get; protected set; }
	public string id { get; set; }
	public AudioClip touchDownSound { get; set; }
	public bool highlighted { get; set; }

	public event UIButtonTouchUpInside onTouchUpInside;

	internal UIButton(UIToolkit manager, string file, string highlightedFile, int x, int y) : base(manager, file, x, y)
	{
		this.highlightedFile = highlightedFile;
	}

	public UIButton(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe) : base(manager, frame, depth, uvFrame)
	{
	}

	public static UIButton create(string file, string highlightedFile, int x, int y)
	{
		return new UIButton(UI.firstToolkit, file, highlightedFile, x, y);
	}

	public static UIButton create(string file, string highlightedFile)
	{
		return create(file, highlightedFile, 0, 0);
	}

	/// <summary>Whether the screen point (pixels from the bottom left) is inside the button.</summary>
	public bool hitTest(Vector2 point)
	{
		return point.x >= position.x && point.x < position.x + width && point.y >= position.y && point.y < position.y + height;
	}

	/// <summary>Visible buttons take touches: not hidden and not destroyed.</summary>
	public bool touchable
	{
		get { return !hidden && !destroyed; }
	}

	/// <summary>Raises onTouchUpInside, as a touch released over the button does.</summary>
	public void TouchUpInside()
	{
		if (onTouchUpInside != null) onTouchUpInside(this);
	}
}

public static class Easing
{
	public static class Linear
	{
		public static float easeIn(float t)
		{
			return t;
		}

		public static float easeOut(float t)
		{
			return t;
		}

		public static float easeInOut(float t)
		{
			return t;
		}
	}
}
