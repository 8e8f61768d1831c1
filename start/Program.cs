/*
 * Drives the game without a window: Main reads the flags, registers the levels, loads the first
 * one and then turns each line of standard input into input events and engine steps. Command
 * parses one line's words and calls Frames, which advances the engine in fixed steps of 1/fps
 * seconds against one shared Stopwatch and running frame time. PrintScreen dumps the current scene
 * as text lines between two "---" markers. Main must set _fps and start _clock before any command
 * runs, since Frames reads both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the game. It builds the first level, then reads the
/// player's commands from standard input, one a line, and runs the frames.
/// </summary>
public static class Program
{
	/// <summary>
	/// Printed to standard error for any unknown or malformed flag, after which Main returns 2 and
	/// nothing is loaded.
	/// </summary>
	private const string USAGE = "usage: dotnet run --project start -- [--web | --website] [--phones [--discovery udp|socket|web] [--registry 127.0.0.1]] [--debug] [--debug-modifiers] [--screenshots] [--fps N] [--fast]";

	private static int _fps = 50;
	private static bool _fast;
	private static Stopwatch _clock;
	/// <summary>
	/// The total game time of every frame run so far, in seconds; Frames compares it with _clock to
	/// pace the frames.
	/// </summary>
	private static double _frameTime;

	public static int Main(string[] args)
	{
		Scenes.Options options = new Scenes.Options();
		for(int i = 0; i < args.Length; i++)
		{
			switch(args[i])
			{
				case "--web": options.web = true; break;
				case "--website": options.website = true; break;
				case "--phones": options.phones = true; break;
				case "--screenshots": options.screenshots = true; break;
				case "--debug": Constants.DEBUG = true; break;
				case "--debug-modifiers": Constants.DEBUG_MODIFIERS = true; break;
				case "--fast": _fast = true; break;
				case "--discovery":
					DiscoveryKind kind;
					// Enum.IsDefined is needed because Enum.TryParse also accepts numbers, so
					// "--discovery 7" parses but names no kind; the match ignores case, so "Web"
					// and "web" both pick Web.
					if(i + 1 < args.Length && Enum.TryParse(args[i + 1], true, out kind) && Enum.IsDefined(typeof(DiscoveryKind), kind)) { SettingsManager.DISCOVERY = kind; i++; break; }
					Console.Error.WriteLine(USAGE);
					return 2;
				case "--registry":
					// The registry's address: this machine only.
					if(i + 1 < args.Length && args[i + 1] == "127.0.0.1") { SettingsManager.RegistryURL = args[i + 1]; i++; break; }
					Console.Error.WriteLine(USAGE);
					return 2;
				case "--fps":
					// Only a positive whole number passes, so 1/_fps stays finite; any other value
					// ends the run with the usage text.
					if(i + 1 < args.Length && int.TryParse(args[i + 1], out _fps) && _fps > 0) { i++; break; }
					Console.Error.WriteLine(USAGE);
					return 2;
				default:
					Console.Error.WriteLine(USAGE);
					return 2;
			}
		}

		Google.analytics = new GoogleAnalytics();
		Scenes.Register(options);
		Engine.LoadLevelNow(Scenes.FIRST_LEVEL);
		// The clock starts only after the first level is built, so the time spent loading does not
		// count against the frame pacing.
		_clock = Stopwatch.StartNew();

		string line;
		// Reading stops at end of input or once the game asks to quit; Engine.Quit runs in both
		// cases.
		while((line = Console.ReadLine()) != null && !Application.isQuitting)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines whose first word starts with "#" are skipped without running
			// any frames.
			if(words.Length == 0 || words[0].StartsWith("#")) continue;
			if(words[0] == "quit") break;
			if(!Command(words)) Console.Error.WriteLine("? " + line);
		}
		Engine.Quit();
		return 0;
	}

	private static bool Command(string[] w)
	{
		switch(w[0])
		{
			case "wait":
				float seconds;
				if(w.Length != 2 || !TryFloat(w[1], out seconds)) return false;
				// Seconds are rounded to whole frames. At 50 fps, "wait 0.5" runs 25 frames, and
				// "wait 0.01" gives 0.5, which Math.Round takes to 0, so no frame runs.
				Frames((int)Math.Round(seconds * _fps));
				return true;
			case "screen":
				if(w.Length != 1) return false;
				PrintScreen();
				return true;
			case "hold":
				if(w.Length != 2) return false;
				Input.Hold(w[1]);
				Frames(1);
				return true;
			case "release":
				if(w.Length != 2) return false;
				Input.Release(w[1]);
				Frames(1);
				return true;
			case "axis":
				float value;
				if(w.Length != 3 || !TryFloat(w[2], out value)) return false;
				Input.SetAxis(w[1], value);
				Frames(1);
				return true;
			case "mouse":
			case "click":
				float x, y;
				if(w.Length != 3 || !TryFloat(w[1], out x) || !TryFloat(w[2], out y)) return false;
				Input.mousePosition = new Vector3(x, y, 0);
				if(w[0] == "click") Input.Press("mouse0");
				// A click sets the position and presses the left button, then runs two frames so
				// the press and the release land in different frames.
				Frames(w[0] == "click" ? 2 : 1);
				return true;
			default:
				// A button or key: down in one frame, up in the next.
				if(w.Length != 1) return false;
				Input.Press(w[0]);
				Frames(2);
				return true;
		}
	}

	/// <summary>Runs frames of 1/fps seconds, paced to real time unless --fast.</summary>
	private static void Frames(int count)
	{
		for(int i = 0; i < count && !Application.isQuitting; i++)
		{
			_frameTime += 1.0 / _fps;
			if(!_fast)
			{
				// The wait is measured against total elapsed time, not per frame. At 50 fps, frame
				// 10 is due at 200 ms; at 185 ms on the clock it sleeps 15 ms. Time spent waiting
				// for input lines counts too, so after a pause frames run without sleeping until
				// they are back on schedule.
				int ahead = (int)(_frameTime * 1000 - _clock.ElapsedMilliseconds);
				if(ahead > 0) Thread.Sleep(ahead);
			}
			Engine.Step(1f / _fps);
		}
	}

	/// <summary>Prints what a screen would show now.</summary>
	private static void PrintScreen()
	{
		// All numbers use the invariant culture, so the output reads the same whatever the
		// machine's locale.
		Console.WriteLine("--- screen: level " + Application.loadedLevelName + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture)
			+ (Time.timeScale != 1 ? ", time scale " + Time.timeScale.ToString("F2", CultureInfo.InvariantCulture) : "")
			+ ", fade " + iTween.CameraFadeAmount.ToString("F2", CultureInfo.InvariantCulture)
			+ ", volume " + AudioListener.volume.ToString("F2", CultureInfo.InvariantCulture));
		foreach(Camera cam in UnityEngine.Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>())
		{
			BlurEffect blur = cam.GetComponent<BlurEffect>();
			Vignetting vig = cam.GetComponent<Vignetting>();
			Rect r = cam.rect;
			Console.WriteLine("camera " + cam.name + " " + string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, w:{2}, h:{3})", r.x, r.y, r.width, r.height) + " fov " + cam.fieldOfView
				+ (blur != null && blur.enabled ? " blur" : "") + (vig != null && vig.enabled ? " vignetting" : ""));
		}
		// the table: ball, paddles, walls, power bar
		foreach(Renderer r in UnityEngine.Object.FindObjectsOfType(typeof(Renderer)).Cast<Renderer>())
			if(r.GetComponent<Menu>() == null)
				Console.WriteLine("object " + r.name + " at " + r.transform.position + " size " + r.transform.lossyScale
					+ (r.material.color != Color.white ? " color " + r.material.color : "") + (r.enabled ? "" : " (hidden)"));
		int lights = UnityEngine.Object.FindObjectsOfType(typeof(Light)).Length;
		if(lights > 0) Console.WriteLine("lights " + lights + " on");
		foreach(UISprite s in UIToolkit.VisibleSprites) Console.WriteLine("sprite " + s);
		foreach(GUITexture t in UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)).Cast<GUITexture>())
			if(t.enabled) Console.WriteLine("texture " + t.name + " " + (t.texture == null ? "(none)" : t.texture.name) + " " + t.pixelInset);
		foreach(GUIText t in UnityEngine.Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>())
			if(t.enabled) Console.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " / "));
		foreach(TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>())
			Console.WriteLine("text " + t.name + ": " + t.text);
		foreach(string item in GUI.Drawn) Console.WriteLine("gui " + item.Replace("\n", " / "));
		Console.WriteLine("---");
	}

	private static bool TryFloat(string s, out float value)
	{
		// The invariant culture means "0.5" always parses and "0,5" never does.
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}
}
