using System.Linq;
using UnityEngine;
using Xunit;

// Rules of the game's paddle and pause classes and of the GUIButton caller in ButtonManager (issue 7).
public class GameClassesTests
{
	private static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Step(1f / 60);
	}

	private static Camera NewCamera(string name, string tag)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.AddComponent<BlurEffect>();
		return go.AddComponent<Camera>();
	}

	private static PaddleControl NewPaddle(int player, Camera cam)
	{
		GameObject go = new GameObject("Paddle" + player);
		go.tag = "User" + player + "Paddle";
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		PaddleControl paddle = go.AddComponent<PaddleControl>();
		paddle.playerNum = player;
		paddle.myCam = cam;
		return paddle;
	}

	/// <summary>A match scene without the ball: what GameManager, the paddles and the pause menu need.</summary>
	private static GameObject BuildMatch(bool splitScreen)
	{
		Engine.Reset();
		PrefManager.Init();
		new GameObject("EventManager").AddComponent<EventManager>();
		new GameObject("UI").AddComponent<UI>();
		Camera cam1 = NewCamera("Main Camera", "MainCamera");
		Camera cam2 = splitScreen ? NewCamera("P2 Camera", "Untagged") : null;

		GameObject pause = new GameObject("PauseMenu");
		GameObject toolkit = new GameObject("UIToolKit");
		toolkit.transform.parent = pause.transform;
		pause.SetActiveRecursively(false);
		toolkit.AddComponent<PauseMenu>();

		NewPaddle(1, cam1);
		if (splitScreen) NewPaddle(2, cam2);
		else
		{
			GameObject cpu = new GameObject("Paddle2");
			cpu.tag = "User2Paddle";
			cpu.AddComponent<MeshRenderer>();
			cpu.AddComponent<BasePaddleControl>();
		}

		GameObject gm = new GameObject("GameManager");
		gm.AddComponent<AudioSource>();
		GameManager manager = gm.AddComponent<GameManager>();
		manager.pauseMenu = pause.transform;
		manager.p2Camera = cam2;
		manager.player1ScoreText = new GameObject("Score1").AddComponent<TextMesh>();
		manager.player2ScoreText = new GameObject("Score2").AddComponent<TextMesh>();
		Frames(1);
		return pause;
	}

	[Fact]
	public void SplitScreenPaddlesUseTheirOwnKeysMirroredForPlayerTwoAndAPhonePlacesThem()
	{
		BuildMatch(true);
		PaddleControl p1 = GameObject.Find("Paddle1").GetComponent<PaddleControl>();
		Transform p2 = GameObject.Find("Paddle2").transform;
		Assert.Equal(1, PrefManager.ControlsAreMouse);

		// The mouse option is for one player: in split screen the mouse does nothing.
		Input.mousePosition = new Vector3(Screen.width, Screen.height, 0);
		Input.SetAxis("HorizontalP1", 1);
		Input.SetAxis("HorizontalP2", 1);
		Frames(15);
		Assert.Equal(2f, p1.transform.position.x, 2);
		Assert.Equal(0f, p1.transform.position.y, 2);
		// Player 2 faces the other way, so its right is -x.
		Assert.Equal(-2f, p2.position.x, 2);
		// The ball would take the last frame's move.
		Assert.Equal(8f / 60, p1.GetVelocityDiff().x, 3);

		// The speed button doubles the speed, and the limits hold.
		Input.Hold(Constants.SPEED_INCREASE_P2);
		Frames(8);
		Assert.Equal(3.07f, p1.transform.position.x, 2);
		Assert.Equal(-4f, p2.position.x, 2);

		// A touch at the top left of the phone puts paddle 1 in the top left corner; the jump gives
		// the ball no more than MAX_DIRECTION_X.
		Input.SetAxis("HorizontalP1", 0);
		ObtaNo.Devices.TouchState touch = new ObtaNo.Devices.TouchState();
		touch.ScreenWidth = 320;
		touch.ScreenHeight = 480;
		touch.position = ObtaNo.Util.Point.ZERO;
		p1.SetTouch(touch);
		Frames(1);
		Assert.Equal(new Vector3(-4, 3, 0), p1.transform.position);
		Assert.Equal(new Vector3(-2, 2, 0), p1.GetVelocityDiff());
		Engine.Reset();
	}

	[Fact]
	public void PauseMenuShowsOnEveryPauseAndResumeHidesItEvenDuringTheReveal()
	{
		GameObject pause = BuildMatch(false);
		PauseMenu menu = pause.GetComponentsInChildren<PauseMenu>()[0];

		// Resume while the buttons are still appearing cuts the reveal short; a second resume
		// while it hides is ignored.
		GameManager.Instance.Pause();
		Frames(30);
		Assert.True(menu.transitioning);
		GameManager.Instance.Resume();
		GameManager.Instance.Resume();
		Frames(60);
		Assert.False(GameManager.Instance.Paused);
		Assert.False(pause.active);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(UIToolkit.VisibleSprites);

		// The next pause shows the whole menu again and freezes time; Pause key resumes.
		Input.Press(Constants.PAUSE_KEY);
		Frames(62);
		Assert.Equal(new[] { "gui_pausedHeader.png", "gui_resume.png", "gui_mainMenu.png", "gui_exit.png", "gui_indicator.png" },
			UIToolkit.VisibleSprites.Select(s => s.file));
		Assert.Equal(0f, Time.timeScale);
		Assert.False(menu.transitioning);
		Input.Press(Constants.PAUSE_KEY);
		Frames(60);
		Assert.False(GameManager.Instance.Paused);
		Assert.Empty(UIToolkit.VisibleSprites);
		Engine.Reset();
	}

	[Fact]
	public void GuiButtonActsOnlyWhenReleasedOverTheButtonItWasPressedOn()
	{
		Engine.Reset();
		PrefManager.Init();
		Engine.RegisterLevel("Loader", () => { });
		new GameObject("EventManager").AddComponent<EventManager>();
		GameObject manager = new GameObject("ButtonManager");
		manager.AddComponent<AudioSource>();
		manager.AddComponent<ButtonManager>();
		GameObject go = new GameObject("CreditsButton");
		GUITexture texture = go.AddComponent<GUITexture>();
		texture.pixelInset = new Rect(100, 100, 200, 50);
		GUIButton button = go.AddComponent<GUIButton>();
		button.level = "Credits";
		Frames(1);
		Color normal = texture.color;

		// Pressed: tinted. Released off the button: tint undone, nothing loads.
		Input.mousePosition = new Vector3(150, 120, 0);
		Input.Hold("mouse0");
		Frames(1);
		Assert.Equal(button.pressColor, texture.color);
		Input.mousePosition = new Vector3(600, 600, 0);
		Input.Release("mouse0");
		Frames(90);
		Assert.Equal(normal, texture.color);
		Assert.Equal(0f, iTween.CameraFadeAmount);
		Assert.Equal("", Application.loadedLevelName);

		// Pressed somewhere else and released over it: not a press of the button either.
		Input.Hold("mouse0");
		Frames(1);
		Input.mousePosition = new Vector3(150, 120, 0);
		Input.Release("mouse0");
		Frames(90);
		Assert.Equal("", Application.loadedLevelName);

		// Pressed and released over it: the level fades out through the Loader.
		Input.Press("mouse0");
		Frames(90);
		Assert.Equal("Loader", Application.loadedLevelName);
		Assert.Equal("Credits", GameManager.PendingLevel);
		Engine.Reset();
	}
}
