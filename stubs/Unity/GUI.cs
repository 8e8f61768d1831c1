// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIUtility): nothing is
// drawn; each OnGUI pass records what it would draw, and a button is pressed when the frame's
// mouse click fell inside its rect (group and scroll offsets applied).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		private static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		private static List<string> pass = new List<string>();

		/// <summary>What the last complete OnGUI pass drew, one line an item.</summary>
		public static List<string> Drawn { get; private set; } = new List<string>();

		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		internal static void BeginPass()
		{
			Drawn = pass;
			pass = new List<string>();
			offsets.Clear();
			offsets.Push(Vector2.zero);
			color = Color.white;
			GUILayout.next = new Vector2(10, 10);
		}

		internal static Rect Screen(Rect r)
		{
			Vector2 o = offsets.Count > 0 ? offsets.Peek() : Vector2.zero;
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		internal static void Record(string kind, Rect r, string what)
		{
			pass.Add(kind + " " + Screen(r) + (what == null ? "" : " " + what) + (color.a < 1 ? " alpha " + color.a.ToString("F2") : ""));
		}

		/// <summary>True when this frame's click was released inside the rect.</summary>
		internal static bool Clicked(Rect r)
		{
			if (!Input.GetMouseButtonUp(0)) return false;
			Vector3 m = Input.mousePosition;
			return Screen(r).Contains(new Vector2(m.x, UnityEngine.Screen.height - m.y));
		}

		public static void BeginGroup(Rect position)
		{
			Rect s = Screen(position);
			offsets.Push(new Vector2(s.x, s.y));
		}

		public static void EndGroup()
		{
			if (offsets.Count > 1) offsets.Pop();
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Rect s = Screen(position);
			offsets.Push(new Vector2(s.x - scrollPosition.x, s.y - scrollPosition.y));
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			EndGroup();
		}

		public static void Box(Rect position, string text)
		{
			Record("box", position, text);
		}

		public static void Label(Rect position, string text)
		{
			Record("label", position, text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("label", position, text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Record("texture", position, image == null ? "(none)" : image.name);
		}

		public static bool Button(Rect position, string text)
		{
			Record("button", position, text);
			return Clicked(position);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			Record("button", position, image == null ? "(none)" : image.name);
			return Clicked(position);
		}
	}

	/// <summary>Lays items out top to bottom from (10, 10), side by side inside a horizontal group.</summary>
	public static class GUILayout
	{
		internal static Vector2 next;
		private static bool horizontal;
		private static float rowStart;

		private static Rect Place()
		{
			Rect r = new Rect(next.x, next.y, 200, 20);
			if (horizontal) next.x += 205;
			else next.y += 25;
			return r;
		}

		public static void Label(string text)
		{
			GUI.Record("label", Place(), text);
		}

		public static bool Button(string text)
		{
			Rect r = Place();
			GUI.Record("button", r, text);
			return GUI.Clicked(r);
		}

		public static void BeginHorizontal()
		{
			horizontal = true;
			rowStart = next.x;
		}

		public static void EndHorizontal()
		{
			horizontal = false;
			next = new Vector2(rowStart, next.y + 25);
		}
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}
}
