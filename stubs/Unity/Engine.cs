// Stand-in for the Unity engine (UnityEngine): objects, components, the transform hierarchy,
// messages by name, coroutines, invokes and the frame loop that the start program steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		private string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// Destruction here is immediate and OnDestroy is never sent, unlike Unity, which defers
		/// the destroy to the end of the frame and calls OnDestroy.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject) ((GameObject)obj).DestroyNow();
			else if (obj is Component) ((Component)obj).gameObject.RemoveComponent((Component)obj);
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.Root.keep = true;
		}

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj.destroyed;
		}

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b) return !a && !b;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>The components of the type on active objects, in the order the objects were made.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool keep;
		private string objectTag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return objectTag; } set { objectTag = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		internal GameObject Root
		{
			get { Transform t = transform; while (t.parent != null) t = t.parent; return t.gameObject; }
		}

		/// <summary>True when this object and all its parents are active.</summary>
		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			Change(() => activeSelf = value);
		}

		public void SetActiveRecursively(bool value)
		{
			Change(() => { foreach (GameObject go in Subtree()) go.activeSelf = value; });
		}

		private List<GameObject> Subtree()
		{
			List<GameObject> list = new List<GameObject> { this };
			foreach (Transform c in transform.children) list.AddRange(c.gameObject.Subtree());
			return list;
		}

		/// <summary>Applies a change of active flags, then sends the activation messages to each object whose state changed.</summary>
		private void Change(Action change)
		{
			List<GameObject> tree = Subtree();
			List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
			change();
			for (int i = 0; i < tree.Count; i++)
				if (tree[i].activeInHierarchy != before[i]) tree[i].ActivationChanged(!before[i]);
		}

		private void ActivationChanged(bool now)
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (now)
				{
					if (!mb.awoken) { mb.awoken = true; mb.Message("Awake"); }
					if (mb.enabled) mb.Message("OnEnable");
				}
				else
				{
					if (mb.enabled && mb.awoken) mb.Message("OnDisable");
					mb.StopAllCoroutines();
				}
			}
			// This stub sends OnBecameVisible or OnBecameInvisible whenever an object with a
			// Renderer turns active or inactive, while Unity sends them when cameras start or stop
			// seeing the renderer.
			if (GetComponent<Renderer>() != null) SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible");
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.owner = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy)
			{
				mb.awoken = true;
				mb.Message("Awake");
				if (mb.enabled) mb.Message("OnEnable");
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.enabled && mb.awoken && activeInHierarchy) mb.Message("OnDisable");
				mb.StopAllCoroutines();
			}
			c.destroyed = true;
			components.Remove(c);
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T) return c as T;
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			return components.OfType<T>().ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> found = new List<T>(GetComponents<T>());
			foreach (Transform c in transform.children) found.AddRange(c.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		/// <summary>Calls the named method on every MonoBehaviour of this object, private ones included.</summary>
		public void SendMessage(string methodName)
		{
			// With no receiver nothing happens here, unlike Unity, whose default RequireReceiver
			// option logs an error.
			SendMessage(methodName, null, false);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, true);
		}

		/// <summary>
		/// Messages here also reach objects that are inactive in the hierarchy, unlike Unity, which
		/// does not send messages to inactive objects.
		/// </summary>
		internal void SendMessage(string methodName, object value, bool hasValue)
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed) mb.Message(methodName, hasValue ? new object[] { value } : null);
			}
		}

		public static GameObject Find(string name)
		{
			// Only whole names are compared here, unlike Unity, which also accepts a path of names
			// split by slashes.
			return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, and an empty array in the method below,
			// unlike Unity, which throws.
			return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform c in transform.children.ToArray()) c.gameObject.DestroyNow();
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.enabled && mb.awoken) mb.Message("OnDisable");
				}
				// A visible renderer that goes with its object is no longer seen.
				if (GetComponent<Renderer>() != null) SendMessage("OnBecameInvisible");
			}
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
				c.destroyed = true;
			}
			destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			all.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public AudioSource audio { get { return owner.audio; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Light light { get { return owner.light; } }
		public GUITexture guiTexture { get { return owner.guiTexture; } }
		public GUIText guiText { get { return owner.guiText; } }

		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return owner.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && owner != null && owner.activeInHierarchy) mb.Message(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		private Vector3 local;
		private Vector3 scale = new Vector3(1, 1, 1);
		private Vector3 euler;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Only the world position is kept when the parent changes, while Unity also
				// adjusts the local scale and rotation so the world ones stay the same.
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		/// <summary>A child's offset is scaled with its parent, as in the engine; rotation is left out.</summary>
		public Vector3 position
		{
			get
			{
				if (parentTransform == null) return local;
				Vector3 s = parentTransform.lossyScale;
				return parentTransform.position + new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
			}
			set
			{
				if (parentTransform == null) { local = value; return; }
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				local = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }

		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = parentTransform == null ? new Vector3(1, 1, 1) : parentTransform.lossyScale;
				return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
			}
		}

		public Vector3 eulerAngles { get { return euler; } set { euler = value; } }

		public Quaternion rotation
		{
			get { return Quaternion.Euler(euler); }
			set { euler = value.eulerAngles; }
		}

		/// <summary>Set by LookAt; the engine draws nothing, so only the facing is kept.</summary>
		public Vector3 forward { get; set; } = new Vector3(0, 0, 1);

		public Transform Find(string name)
		{
			// Only direct children are searched by exact name, unlike Unity, which also follows
			// slash-separated paths.
			foreach (Transform c in children) if (c.name == name) return c;
			return null;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Unity's LookAt rotates the transform, but here rotation and eulerAngles stay as they
		/// were and only forward changes.
		/// </summary>
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.magnitude > 0) forward = d / d.magnitude;
		}

		public void Rotate(Vector3 eulerAngles) { euler = euler + eulerAngles; }
		/// <summary>
		/// relativeTo is ignored and the angles are simply added, unlike Unity, which composes the
		/// rotation in world or local space.
		/// </summary>
		public void Rotate(Vector3 eulerAngles, Space relativeTo) { euler = euler + eulerAngles; }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public enum Space { World, Self }

	public class Coroutine
	{
		internal IEnumerator routine;
		internal string methodName;
		internal MonoBehaviour owner;
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();

		internal static MethodInfo FindMethod(Type t, string name, int args)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && (args < 0 || m.GetParameters().Length == args)) return m;
			return null;
		}

		/// <summary>Calls a method by name as the engine does: a missing method is no error, an IEnumerator result runs as a coroutine.</summary>
		internal object Message(string method, object[] args = null)
		{
			MethodInfo m = FindMethod(GetType(), method, args == null ? 0 : args.Length);
			if (m == null && args != null) m = FindMethod(GetType(), method, 0);
			if (m == null) return null;
			object[] pass = m.GetParameters().Length == 0 ? null : args;
			if (pass != null) pass = pass.Select((a, i) => Engine.Convert(a, m.GetParameters()[i].ParameterType)).ToArray();
			object result;
			try
			{
				result = m.Invoke(this, pass);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			if (result is IEnumerator && m.ReturnType == typeof(IEnumerator)) return StartCoroutine((IEnumerator)result);
			return result;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = FindMethod(GetType(), methodName, 0);
			return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName, 1);
			return StartCoroutine((IEnumerator)m.Invoke(this, new object[] { value }), methodName);
		}

		private Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { routine = routine, methodName = name, owner = this };
			coroutines.Add(co);
			Engine.Advance(co);
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in coroutines.Where(c => c.methodName == methodName).ToArray()) { co.done = true; coroutines.Remove(co); }
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines) co.done = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			invokes.RemoveAll(i => i.method == methodName);
		}

	}

	/// <summary>
	/// The engine's frame loop, played by the start program and the tests: levels are built by the
	/// builders registered under their names, and each Step runs one frame.
	/// </summary>
	public static class Engine
	{
		internal class Invocation
		{
			public string method;
			public float at;
			public float repeat;
		}

		private static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static string pendingLevel;
		internal static AsyncOperation pendingOperation;
		private static readonly HashSet<long> touching = new HashSet<long>();

		/// <summary>Raised at the end of every frame, after OnGUI.</summary>
		public static event Action FrameEnded;

		public static void RegisterLevel(string name, Action builder)
		{
			levels[name] = builder;
		}

		/// <summary>Destroys every object, clears the time, input, prefs and levels: a fresh engine for a test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.all.ToArray()) go.DestroyNow();
			GameObject.all.Clear();
			levels.Clear();
			pendingLevel = null;
			pendingOperation = null;
			touching.Clear();
			FrameEnded = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			AudioListener.volume = 1;
		}

		/// <summary>Builds a level now: what DontDestroyOnLoad kept stays, everything else goes.</summary>
		public static void LoadLevelNow(string name)
		{
			Action builder;
			if (!levels.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in GameObject.all.ToArray())
				if (!go.Root.keep && go.transform.parent == null) go.DestroyNow();
			Application.loadedLevelName = name;
			// Unity's loadedLevel is the level's build index, while here it only counts loads from
			// the -1 that Reset sets.
			Application.loadedLevel++;
			builder();
		}

		/// <summary>Runs one frame of the given unscaled length (captureFramerate fixes it when set).</summary>
		public static void Step(float unscaledDelta)
		{
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				AsyncOperation op = pendingOperation;
				pendingLevel = null;
				pendingOperation = null;
				LoadLevelNow(level);
				if (op != null) op.isDone = true;
			}
			Time.BeginFrame(unscaledDelta);
			Input.BeginFrame();

			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && mb.enabled && Alive(mb)) { mb.started = true; mb.Message("Start"); }

			// No FixedUpdate, OnTriggerStay, OnTriggerExit or collision messages are ever sent
			// here, unlike Unity.
			Physics.CheckTriggers(touching);

			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && Alive(mb)) mb.Message("Update");

			RunInvokes();
			RunCoroutines(false);

			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && Alive(mb)) mb.Message("LateUpdate");

			// OnGUI runs once a frame here, while Unity calls it several times a frame, once for
			// layout and once for each event such as a repaint.
			GUI.BeginPass();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && Alive(mb)) mb.Message("OnGUI");

			RunCoroutines(true);
			Input.EndFrame();
			if (FrameEnded != null) FrameEnded();
		}

		/// <summary>Sends OnApplicationQuit to every behaviour.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours()) if (Alive(mb)) mb.Message("OnApplicationQuit");
		}

		internal static bool Alive(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy;
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.all.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		private static void RunInvokes()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!Alive(mb)) continue;
				foreach (Invocation inv in mb.invokes.ToArray())
				{
					if (Time.time < inv.at || !mb.invokes.Contains(inv)) continue;
					if (inv.repeat > 0) inv.at += Math.Max(inv.repeat, Time.deltaTime);
					else mb.invokes.Remove(inv);
					mb.Message(inv.method);
					if (!Alive(mb)) break;
				}
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Behaviours())
				foreach (Coroutine co in mb.coroutines.ToArray())
				{
					if (co.done || !Alive(mb)) continue;
					if (Ready(co, endOfFrame)) Advance(co);
				}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		/// <summary>Runs a coroutine to its next yield.</summary>
		internal static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				co.owner.coroutines.Remove(co);
				return;
			}
			co.waitingOn = co.routine.Current;
			if (co.waitingOn is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)co.waitingOn).seconds;
		}

		internal static object Convert(object value, Type to)
		{
			if (value == null || to.IsInstanceOfType(value)) return value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(to)) return System.Convert.ChangeType(value, to);
			return value;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
