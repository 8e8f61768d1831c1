// Stand-in for the iTween add-on (tweening): a tween is an iTween component on its target that moves
// position, scale, rotation, colour, audio volume, the camera fade amount or a plain value from its
// start to its end over "time" after "delay", and calls "onupdate"/"oncomplete" by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// The stub's list stops at the Back curves, but iTween also has Circ, Quart, Quint, Bounce,
	/// Elastic, spring and punch. Such an "easetype" fails to parse in Launch here, so the tween
	/// keeps easeOutExpo.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInBack, easeOutBack, easeInOutBack
	}

	public enum LoopType { none, loop, pingPong }

	private static GameObject cameraFade;
	private static float fadeAmount;

	/// <summary>How dark the camera fade is (0 clear .. 1 covered); 0 when there is no fade object.</summary>
	public static float CameraFadeAmount
	{
		get { return cameraFade ? fadeAmount : 0; }
	}

	// "move", "scale", "rotate", "color", "audio", "camerafade" or "value"
	private string tweenType;
	private Hashtable tweenArgs;
	private string tweenName;
	private float duration;
	private float delay;
	private float elapsed;
	private float lastRealTime;
	private bool ignoreTimeScale;
	private bool begun;
	private bool reverse;
	private bool isChild;
	private EaseType ease;
	private LoopType loop;
	private AudioSource audioSource;
	private object startValue;
	private object endValue;
	private bool endsFixed;

	/// <summary>Builds the argument table from key/value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// An odd count gives an empty table in this stub, whereas iTween returns null after
		// logging the same kind of error.
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween Error: Hash requires an even number of arguments!");
			return table;
		}
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>
	/// MoveTo here always sets the world position, and MoveBy adds "amount" along world axes,
	/// ignoring "islocal", "space" and "path". iTween's MoveBy moves in the object's own space by
	/// default, so a rotated object ends in a different place there.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", false); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", true); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", false); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, "audio", false); }

	/// <summary>Jumps the scale to the given one now and tweens back to the current scale.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		if (!target) return;
		Hashtable a = Clean(args);
		Vector3 current = target.transform.localScale;
		Vector3 from = VectorArg(a, "scale", current);
		target.transform.localScale = from;
		iTween t = Launch(target, a, "scale", false);
		if (t != null) t.FixEnds(from, current);
	}

	/// <summary>Tweens the colour of the object's renderer, GUITexture, GUIText or light, and of its children.</summary>
	public static void ColorTo(GameObject target, Hashtable args)
	{
		if (!target) return;
		Hashtable a = Clean(args);
		if (!a.ContainsKey("includechildren") || System.Convert.ToBoolean(a["includechildren"]))
			foreach (Transform child in target.transform)
			{
				Hashtable copy = (Hashtable)a.Clone();
				copy["ischild"] = true;
				ColorTo(child.gameObject, copy);
			}
		Launch(target, a, "color", false);
	}

	/// <summary>Tweens a float, Vector2, Vector3, Color or Rect from "from" to "to", passing it to "onupdate".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		object from = a["from"], to = a["to"];
		// Only "from" and "to" are checked in this stub; iTween's ValueTo also logs an error and
		// starts nothing when there is no "onupdate" callback.
		if (from == null || to == null)
		{
			Debug.LogError("iTween Error: ValueTo() requires 'from' and 'to' values.");
			return;
		}
		if (!IsStructValue(from)) from = ToFloat(from);
		if (!IsStructValue(to)) to = ToFloat(to);
		iTween t = Launch(target, a, "value", false);
		if (t != null) t.FixEnds(from, to);
	}

	/// <summary>Ends every tween on the object.</summary>
	public static void Stop(GameObject target)
	{
		if (!target) return;
		foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
	}

	/// <summary>Creates the (invisible) camera fade object if there is none; the fade starts clear.</summary>
	public static GameObject CameraFadeAdd()
	{
		if (cameraFade) return cameraFade;
		cameraFade = new GameObject("iTween Camera Fade");
		fadeAmount = 0;
		return cameraFade;
	}

	/// <summary>Fades from the current amount to "amount".</summary>
	public static void CameraFadeTo(Hashtable args)
	{
		// The stub makes the fade object itself, here and in CameraFadeFrom, while iTween logs an
		// error and does nothing when CameraFadeAdd was not called first.
		CameraFadeAdd();
		Launch(cameraFade, args, "camerafade", false);
	}

	/// <summary>Jumps to "amount" now and fades back to clear.</summary>
	public static void CameraFadeFrom(Hashtable args)
	{
		CameraFadeAdd();
		Hashtable a = Clean(args);
		float amount = a.ContainsKey("amount") ? ToFloat(a["amount"]) : 1;
		fadeAmount = amount;
		iTween t = Launch(cameraFade, a, "camerafade", false);
		if (t != null) t.FixEnds(amount, 0f);
	}

	public static void CameraFadeDestroy()
	{
		if (cameraFade) Destroy(cameraFade);
		cameraFade = null;
		fadeAmount = 0;
	}

	private static iTween Launch(GameObject target, Hashtable args, string type, bool by)
	{
		if (!target)
		{
			Debug.LogError("iTween Error: the target object is missing.");
			return null;
		}
		Hashtable a = Clean(args);
		if (by) a["__by"] = true;
		iTween t = target.AddComponent<iTween>();
		t.tweenType = type;
		t.tweenArgs = a;
		t.tweenName = a["name"] as string;
		t.delay = a.ContainsKey("delay") ? ToFloat(a["delay"]) : 0;
		t.duration = a.ContainsKey("time") ? ToFloat(a["time"]) : 1;
		t.ignoreTimeScale = a.ContainsKey("ignoretimescale") && System.Convert.ToBoolean(a["ignoretimescale"]);
		t.isChild = a.ContainsKey("ischild");
		t.ease = EaseType.easeOutExpo;
		t.loop = LoopType.none;
		EaseType e;
		if (a["easetype"] != null && Enum.TryParse(a["easetype"].ToString(), true, out e)) t.ease = e;
		LoopType l;
		if (a["looptype"] != null && Enum.TryParse(a["looptype"].ToString(), true, out l)) t.loop = l;
		t.lastRealTime = Time.realtimeSinceStartup;
		return t;
	}

	/// <summary>A copy of the arguments with lower-case keys.</summary>
	private static Hashtable Clean(Hashtable args)
	{
		Hashtable a = new Hashtable();
		if (args == null) return a;
		foreach (DictionaryEntry d in args) a[d.Key.ToString().ToLowerInvariant()] = d.Value;
		return a;
	}

	private void FixEnds(object from, object to)
	{
		startValue = from;
		endValue = to;
		endsFixed = true;
	}

	private void Update()
	{
		float dt = ignoreTimeScale ? Time.realtimeSinceStartup - lastRealTime : Time.deltaTime;
		lastRealTime = Time.realtimeSinceStartup;
		elapsed += dt;
		if (elapsed < delay) return;
		if (!begun)
		{
			begun = true;
			TweenBegin();
			if (destroyed) return;
		}
		float t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
		float p = reverse ? 1 - t : t;
		object value = p >= 1 ? endValue : p <= 0 ? startValue : Interpolate(startValue, endValue, Ease(ease, p));
		TweenApply(value);
		if (tweenType == "value") TweenCallBack("onupdate", value, true);
		else TweenCallBack("onupdate", null, false);
		if (destroyed || t < 1) return;
		if (loop == LoopType.none) Destroy(this);
		else
		{
			if (loop == LoopType.pingPong) reverse = !reverse;
			elapsed = 0;
		}
		TweenCallBack("oncomplete", null, false);
	}

	/// <summary>Takes the start and end values when the delay is over and ends older tweens of the same kind.</summary>
	private void TweenBegin()
	{
		if (tweenType != "value")
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.begun && other.tweenType == tweenType) Destroy(other);

		if (tweenType == "audio")
		{
			audioSource = tweenArgs["audiosource"] as AudioSource ?? GetComponent<AudioSource>();
			if (audioSource == null)
			{
				Debug.LogError("iTween Error: AudioTo requires an AudioSource.");
				Destroy(this);
				return;
			}
		}
		if (!endsFixed)
		{
			bool by = tweenArgs.ContainsKey("__by");
			switch (tweenType)
			{
				case "move":
					startValue = transform.position;
					endValue = by ? transform.position + VectorArg(tweenArgs, "amount", Vector3.zero) : VectorArg(tweenArgs, "position", transform.position);
					break;
				case "rotate":
					startValue = transform.eulerAngles;
					endValue = transform.eulerAngles + VectorArg(tweenArgs, "amount", Vector3.zero) * 360;
					break;
				case "scale":
					startValue = transform.localScale;
					endValue = VectorArg(tweenArgs, "scale", transform.localScale);
					break;
				case "color":
					startValue = GetColor(gameObject);
					endValue = ColorArg(tweenArgs, (Color)startValue);
					break;
				case "audio":
					startValue = audioSource.volume;
					endValue = tweenArgs.ContainsKey("volume") ? ToFloat(tweenArgs["volume"]) : audioSource.volume;
					break;
				case "camerafade":
					startValue = fadeAmount;
					endValue = tweenArgs.ContainsKey("amount") ? ToFloat(tweenArgs["amount"]) : 0f;
					break;
			}
		}
		if (tweenArgs.ContainsKey("speed") && !tweenArgs.ContainsKey("time"))
		{
			float speed = ToFloat(tweenArgs["speed"]);
			duration = speed > 0 ? Distance(startValue, endValue) / speed : 0;
		}
	}

	private void TweenApply(object value)
	{
		switch (tweenType)
		{
			case "move": transform.position = (Vector3)value; break;
			case "rotate": transform.eulerAngles = (Vector3)value; break;
			case "scale": transform.localScale = (Vector3)value; break;
			case "color": SetColor(gameObject, (Color)value); break;
			case "audio": if (audioSource) audioSource.volume = (float)value; break;
			case "camerafade": fadeAmount = (float)value; break;
		}
	}

	/// <summary>Calls the named method on the "...target" object, or on this tween's object.</summary>
	private void TweenCallBack(string key, object value, bool hasValue)
	{
		string method = tweenArgs[key] as string;
		if (string.IsNullOrEmpty(method) || isChild) return;
		GameObject target = tweenArgs[key + "target"] as GameObject;
		if (ReferenceEquals(target, null)) target = gameObject;
		if (!target) return;
		if (tweenArgs.ContainsKey(key + "params")) target.SendMessage(method, tweenArgs[key + "params"]);
		else if (hasValue) target.SendMessage(method, value);
		else target.SendMessage(method);
	}

	private static bool IsStructValue(object v)
	{
		return v is Vector3 || v is Vector2 || v is Color || v is Rect;
	}

	private static float ToFloat(object v)
	{
		return System.Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>A Vector3 from the key (a Vector3 or a Transform), with "x", "y", "z" overriding single axes.</summary>
	private static Vector3 VectorArg(Hashtable a, string key, Vector3 basis)
	{
		Vector3 v = basis;
		object o = a[key];
		if (o is Vector3) v = (Vector3)o;
		else if (o is Vector2) v = (Vector2)o;
		else if (o is Transform) v = key == "scale" ? ((Transform)o).localScale : ((Transform)o).position;
		if (a.ContainsKey("x")) v.x = ToFloat(a["x"]);
		if (a.ContainsKey("y")) v.y = ToFloat(a["y"]);
		if (a.ContainsKey("z")) v.z = ToFloat(a["z"]);
		return v;
	}

	private static Color ColorArg(Hashtable a, Color basis)
	{
		Color c = a["color"] is Color ? (Color)a["color"] : basis;
		if (a.ContainsKey("r")) c.r = ToFloat(a["r"]);
		if (a.ContainsKey("g")) c.g = ToFloat(a["g"]);
		if (a.ContainsKey("b")) c.b = ToFloat(a["b"]);
		if (a.ContainsKey("a")) c.a = ToFloat(a["a"]);
		return c;
	}

	private static Color GetColor(GameObject go)
	{
		if (go.guiTexture != null) return go.guiTexture.color;
		if (go.guiText != null) return go.guiText.material.color;
		if (go.renderer != null) return go.renderer.material.color;
		if (go.light != null) return go.light.color;
		return Color.white;
	}

	private static void SetColor(GameObject go, Color c)
	{
		if (go.guiTexture != null) go.guiTexture.color = c;
		else if (go.guiText != null) go.guiText.material.color = c;
		else if (go.renderer != null) go.renderer.material.color = c;
		else if (go.light != null) go.light.color = c;
	}

	private static object Interpolate(object a, object b, float e)
	{
		if (a is Vector3)
		{
			Vector3 x = (Vector3)a, y = (Vector3)b;
			return x + (y - x) * e;
		}
		if (a is Vector2)
		{
			Vector2 x = (Vector2)a, y = (Vector2)b;
			return new Vector2(x.x + (y.x - x.x) * e, x.y + (y.y - x.y) * e);
		}
		if (a is Color)
		{
			Color x = (Color)a, y = (Color)b;
			return new Color(x.r + (y.r - x.r) * e, x.g + (y.g - x.g) * e, x.b + (y.b - x.b) * e, x.a + (y.a - x.a) * e);
		}
		if (a is Rect)
		{
			Rect x = (Rect)a, y = (Rect)b;
			return new Rect(x.x + (y.x - x.x) * e, x.y + (y.y - x.y) * e, x.width + (y.width - x.width) * e, x.height + (y.height - x.height) * e);
		}
		float fa = ToFloat(a), fb = ToFloat(b);
		return fa + (fb - fa) * e;
	}

	private static float Distance(object a, object b)
	{
		if (a is Vector3) return Vector3.Distance((Vector3)a, (Vector3)b);
		if (a is Vector2) return Vector3.Distance((Vector2)a, (Vector2)b);
		if (a is float) return Math.Abs((float)b - (float)a);
		return 0;
	}

	/// <summary>The eased fraction (0..1, Back overshoots) for a time fraction t in 0..1.</summary>
	private static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f, s2 = 1.70158f * 1.525f;
		float u;
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2 - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: u = t - 1; return u * u * u + 1;
			case EaseType.easeInOutCubic: u = t - 1; return t < 0.5f ? 4 * t * t * t : 4 * u * u * u + 1;
			case EaseType.easeInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
			case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.easeInOutSine: return (float)(1 - Math.Cos(Math.PI * t)) / 2;
			case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return 1 - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
			case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
			case EaseType.easeOutBack: u = t - 1; return u * u * ((s + 1) * u + s) + 1;
			case EaseType.easeInOutBack:
				u = 2 * t;
				if (u < 1) return u * u * ((s2 + 1) * u - s2) / 2;
				u -= 2;
				return (u * u * ((s2 + 1) * u + s2) + 2) / 2;
			default: return t;
		}
	}
}
