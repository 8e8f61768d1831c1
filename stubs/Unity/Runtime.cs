// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, player prefs,
// logging, random numbers and box physics, all driven by the frames that Engine.Step runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static int captureFramerate { get; set; }

		private static float scale = 1;
		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void BeginFrame(float unscaledDelta)
		{
			if (captureFramerate > 0) unscaledDelta = 1f / captureFramerate;
			deltaTime = unscaledDelta * scale;
			time += deltaTime;
			// This sums the stepped lengths rather than wall-clock time as in Unity, so a test
			// that steps quickly sees only the times it passed.
			realtimeSinceStartup += unscaledDelta;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = time = realtimeSinceStartup = 0;
			frameCount = captureFramerate = 0;
			scale = 1;
		}
	}

	public enum KeyCode { None, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Escape, Space, Return }

	/// <summary>
	/// Input is set by the start for each frame: a press is down in one frame and up in the next.
	/// Buttons, keys and mouse buttons share one set of names ("mouse0" for the left button).
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<string> held = new HashSet<string>();
		private static readonly HashSet<string> down = new HashSet<string>();
		private static readonly HashSet<string> up = new HashSet<string>();
		private static readonly HashSet<string> pressNext = new HashSet<string>();
		private static readonly HashSet<string> releaseNext = new HashSet<string>();
		private static readonly HashSet<string> oneFrame = new HashSet<string>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		/// <summary>Down in the next frame and up in the one after.</summary>
		public static void Press(string name)
		{
			pressNext.Add(name);
			oneFrame.Add(name);
		}

		/// <summary>Down in the next frame, held until Release.</summary>
		public static void Hold(string name)
		{
			pressNext.Add(name);
			oneFrame.Remove(name);
		}

		public static void Release(string name)
		{
			releaseNext.Add(name);
		}

		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (string n in releaseNext) if (held.Remove(n)) up.Add(n);
			releaseNext.Clear();
			foreach (string n in pressNext) if (held.Add(n)) down.Add(n);
			pressNext.Clear();
		}

		internal static void EndFrame()
		{
			foreach (string n in down) if (oneFrame.Remove(n)) releaseNext.Add(n);
		}

		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); pressNext.Clear(); releaseNext.Clear(); oneFrame.Clear(); axes.Clear();
			mousePosition = Vector3.zero;
		}

		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButtonUp(string name) { return up.Contains(name); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key.ToString()); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse" + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains("mouse" + button); }

		public static float GetAxis(string name)
		{
			float v;
			return axes.TryGetValue(name, out v) ? v : 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed here, while in Unity they follow the actual window or display.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static bool showCursor { get; set; } = true;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isWebPlayer { get; set; }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string absoluteURL { get; set; } = "";
		public static bool isQuitting { get; private set; }

		/// <summary>Loads at the start of the next frame, as the engine does.</summary>
		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.pendingLevel = name;
			Engine.pendingOperation = new AsyncOperation();
			return Engine.pendingOperation;
		}

		/// <summary>
		/// This only prints and sets isQuitting, unlike Unity, where the player closes (the call is
		/// ignored in the editor).
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("[Application] Quit");
			isQuitting = true;
		}

		/// <summary>
		/// This is only printed here, while Unity opens the address, and ExternalEval below only
		/// prints where Unity runs the script in the hosting web page.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("[Application] OpenURL " + url);
		}

		public static void ExternalEval(string script)
		{
			Console.WriteLine("[Application] ExternalEval " + script);
		}

		/// <summary>Writes a blank placeholder PNG: nothing is rendered here.</summary>
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}

		internal static void Reset()
		{
			loadedLevelName = "";
			loadedLevel = -1;
			isQuitting = false;
		}
	}

	/// <summary>An in-memory store for the run.</summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	public static class Random
	{
		private static System.Random rng = new System.Random();

		/// <summary>
		/// Unity's float Range includes the maximum, but here the draw comes from NextDouble, which
		/// stays below one.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

		/// <summary>The maximum is excluded, as in the engine.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider.transform; } }
	}

	/// <summary>Each collider is an axis-aligned box from its transform's position and scale.</summary>
	public static class Physics
	{
		internal static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled) list.Add((Collider)c);
			return list;
		}

		/// <summary>OnTriggerEnter goes once to both objects when two boxes begin to overlap.</summary>
		internal static void CheckTriggers(HashSet<long> touching)
		{
			List<Collider> cs = Colliders();
			HashSet<long> now = new HashSet<long>();
			// Any two overlapping enabled colliders on different objects fire here, with no
			// trigger flag or Rigidbody needed as Unity requires, and no exit message follows.
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
				{
					if (cs[i].gameObject == cs[j].gameObject || !cs[i].bounds.Intersects(cs[j].bounds)) continue;
					long key = PairKey(cs[i], cs[j]);
					now.Add(key);
					if (touching.Contains(key)) continue;
					if (cs[i].gameObject.activeInHierarchy) cs[i].gameObject.SendMessage("OnTriggerEnter", cs[j]);
					if (cs[j].gameObject.activeInHierarchy) cs[j].gameObject.SendMessage("OnTriggerEnter", cs[i]);
				}
			touching.Clear();
			touching.UnionWith(now);
		}

		private static long PairKey(Collider a, Collider b)
		{
			long x = a.id, y = b.id;
			return x < y ? (x << 32) | y : (y << 32) | x;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float len = direction.magnitude;
			if (len == 0) return hits.ToArray();
			Vector3 d = direction / len;
			foreach (Collider c in Colliders())
			{
				float t;
				if (c.bounds.IntersectRay(origin, d, out t) && t <= distance) hits.Add(new RaycastHit { collider = c, distance = t });
			}
			return hits.ToArray();
		}

	}

	public class WWW : YieldInstruction
	{
		private static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private readonly System.Threading.Tasks.Task task;

		public string url { get; private set; }
		public string error { get; private set; }
		public string text { get; private set; }
		public string data { get { return text; } }
		public bool isDone { get { return task.IsCompleted; } }

		/// <summary>A real HTTP GET, done when the reply is in.</summary>
		public WWW(string url)
		{
			this.url = url;
			task = System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					System.Net.Http.HttpResponseMessage r = await client.GetAsync(url);
					text = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.Message;
					text = "";
				}
			});
		}
	}
}
