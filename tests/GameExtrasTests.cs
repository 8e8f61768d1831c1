/*
 * Checks two optional modes through GameRun: the screenshots option, which writes numbered frames
 * into a new folder, and the DEBUG flag, which adds an FPS readout and tween samples to the main
 * menu.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameExtrasTests
{
	[Fact]
	public void ScreenshoterWritesNumberedFramesIntoANewFolder()
	{
		// HOME points at a fresh temp folder that already holds Desktop/Screenshots, so the frames
		// must land in Screenshots1; finally restores HOME and deletes the folder.
		string home = Environment.GetEnvironmentVariable("HOME");
		string temp = Path.Combine(Path.GetTempPath(), "screens-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(temp, "Desktop", "Screenshots"));
		Environment.SetEnvironmentVariable("HOME", temp);
		try
		{
			GameRun.Load("Controls", new Scenes.Options { screenshots = true });
			GameRun.Run(0.1f);
			string folder = Path.Combine(temp, "Desktop", "Screenshots1");
			// 0.1 s at 50 steps per second is 5 frames, hence five files.
			Assert.Equal(new[] { "screenshot_1.png", "screenshot_2.png", "screenshot_3.png", "screenshot_4.png", "screenshot_5.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
			Assert.Equal(1f / 30, Time.deltaTime, 4);
		}
		finally
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.Delete(temp, true);
		}
	}

	[Fact]
	public void DebugShowsTheFpsAndTheTweenSamples()
	{
		GameRun.Load("MainMenu");
		Assert.Null(GameObject.Find("FPS"));
		Constants.DEBUG = true;
		try
		{
			GameRun.Load("MainMenu");
			GameRun.Run(1);
			// One second of 0.02 s steps reads as 50 FPS.
			Assert.Equal("FPS: 50\nGNOP GNOP BETA", GameObject.Find("FPS").guiText.text);

			Transform move = GameObject.Find("Sample Move").transform;
			Transform rotate = GameObject.Find("Sample Rotate").transform;
			// Both go and come back: 2 units along x, a quarter turn about x.
			Assert.Equal(2, move.position.x, 1);
			Assert.InRange(rotate.eulerAngles.x, 45, 95);
			GameRun.Run(1.5f);
			Assert.InRange(move.position.x, 0, 0.5f);
			Assert.InRange(rotate.eulerAngles.x, -10, 45);
			Assert.Equal("label (x:10, y:10, w:200, h:20) iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.", GUI.Drawn[0]);
			Assert.StartsWith("button (x:215, y:35, w:200, h:20) http://itween.pixelplacement.com", GUI.Drawn[2]);
		}
		finally
		{
			// DEBUG is static, so it is reset even when an assertion fails.
			Constants.DEBUG = false;
		}
	}
}
