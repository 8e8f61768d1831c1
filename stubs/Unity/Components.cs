// Stand-in for the Unity engine (UnityEngine): the built-in components and assets. Nothing is
// rendered or heard: renderers, cameras, lights and audio keep their fields, colliders are boxes.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; } = 64;
		public int height { get; protected set; } = 64;
	}

	/// <summary>Placeholder art: a blank texture of a fixed size unless one is given.</summary>
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(string name) { this.name = name; }

		/// <summary>A blank (transparent) PNG of the texture's size.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteInt(ihdr, 0, width);
			WriteInt(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int i = 0; i < height; i++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			WriteInt(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xffffffff;
			foreach (byte x in body)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(len, 0, (int)~crc);
			s.Write(len, 0, 4);
		}
	}

	public class AudioClip : Object { }
	public class Font : Object { }
	public class Mesh : Object { }

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { mainTextureOffset = offset; }
	}

	public class Renderer : Component
	{
		private Material mat;
		public bool enabled { get; set; } = true;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		private static int nextId;
		internal readonly int id = ++nextId;
		public bool enabled { get; set; } = true;

		/// <summary>The box of the transform: its position, its scale as the size.</summary>
		public Bounds bounds
		{
			get
			{
				// The box is the transform's position and scale, unlike Unity, where a collider's
				// bounds come from its own shape and size in world space.
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class BoxCollider : Collider { }

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// The camera is taken even when it is disabled, unlike Unity, where Camera.main
				// gives only an enabled camera tagged MainCamera.
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public float fieldOfView { get; set; } = 60;
	}

	public class Light : Behaviour
	{
		public float range { get; set; } = 10;
		public float intensity { get; set; } = 1;
		public Color color { get; set; } = Color.white;
	}

	public class Projector : Behaviour { }

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}

	/// <summary>Keeps its fields; PlayOneShot only counts the clips it was asked to play.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pan { get; set; }
		public float panLevel { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public int oneShots { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop is called, unlike Unity, where it turns false once a
		/// clip that does not loop has ended.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { oneShots++; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots++; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class GUIElement : Behaviour
	{
		/// <summary>Screen rect in pixels from the bottom left, as Input.mousePosition is.</summary>
		public Rect pixelInset { get; set; }

		public bool HitTest(Vector3 screenPosition)
		{
			return gameObject.activeInHierarchy && enabled && pixelInset.Contains(screenPosition);
		}
	}

	public class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Vector2 pixelOffset { get; set; }
		public Material material { get; set; } = new Material();
	}

	public class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }
	}

	public class GUIStyle
	{
		public string name;

		public GUIStyle() { }
		public GUIStyle(string name) { this.name = name; }

		/// <summary>
		/// The style gets only the name, unlike Unity, which looks the name up in the current GUI
		/// skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle(name); }
	}
}
