using UnityEngine;

/// <summary>
/// The game's levels, built in code as the editor's scenes would hold them: the objects, their
/// names, tags and field values, with the game's own components. Placeholder art and sounds are
/// named textures and clips.
/// </summary>
public static class Scenes
{
	public const string FIRST_LEVEL = "Splash";

	public class Options
	{
		/// <summary>The web build's menus (MainMenuWeb, GameOverMenuWeb, PauseMenuWeb).</summary>
		public bool web;
		/// <summary>The website build: the web build with MainMenuWebsite as the main menu.</summary>
		public bool website;
		/// <summary>Phone controllers: the SDK's objects and the two phone handlers.</summary>
		public bool phones;
		/// <summary>A Screenshoter in every level.</summary>
		public bool screenshots;
	}

	// The court: the paddles move within MAX_X/MAX_Y (BasePaddleControl), the walls stand just
	// outside the paddles' reach, the back walls behind the paddles.
	private const float COURT_X = 5f;
	private const float COURT_Y = 3.75f;
	private const float PADDLE_Z = 8f;
	private const float BACK_Z = 9f;
	private const float WALL = 0.1f;

	/// <summary>The id the game's verification asks the registry about.</summary>
	private const string APP_ID = "paddle";

	private static Options _options;

	public static void Register(Options options)
	{
		_options = options;
		Application.isWebPlayer = options.web || options.website;
		Constants.USING_OBTANO = options.phones;

		Engine.RegisterLevel(FIRST_LEVEL, Splash);
		Engine.RegisterLevel("Loader", Loader);
		Engine.RegisterLevel("MainMenu", MainMenu);
		Engine.RegisterLevel("OnePlayer", () => Match(false, false));
		Engine.RegisterLevel("TwoPlayerSplitScreen", () => Match(true, false));
		Engine.RegisterLevel("Practice", () => Match(false, true));
		Engine.RegisterLevel("Credits", Credits);
		Engine.RegisterLevel("Controls", Controls);
	}

	// LEVELS -----------------------------

	private static void Splash()
	{
		GameObject splash = new GameObject("Splash");
		splash.AddComponent<PrefManager>();
		splash.AddComponent<SceneTracker>();
		splash.AddComponent<SplashScreenTransitions>();
		MainCamera(new Vector3(0, 0, -14), false, false);
		Common(false);

		if(_options.phones) Phones();

		// The splash table lies along x: the paddles at either end move in z and y.
		GameObject ball = Box("Ball", "Untagged", Vector3.zero, Vector3.one * 0.5f, null);
		ball.AddComponent<BallControlSplash>();
		Box("WallTop", "WallTop", new Vector3(0, 1.75f + WALL / 2, 0), new Vector3(19, WALL, 12), null);
		Box("WallBottom", "WallBottom", new Vector3(0, -1.75f - WALL / 2, 0), new Vector3(19, WALL, 12), null);
		Box("WallLeft", "WallLeft", new Vector3(0, 0, -6 - WALL / 2), new Vector3(19, 3.5f, WALL), null);
		Box("WallRight", "WallRight", new Vector3(0, 0, 6 + WALL / 2), new Vector3(19, 3.5f, WALL), null);
		Box("WallBack1", "WallBack1", new Vector3(-BACK_Z, 0, 0), new Vector3(1, 3.5f, 12), null);
		Box("WallBack2", "WallBack2", new Vector3(BACK_Z, 0, 0), new Vector3(1, 3.5f, 12), null);
		SplashPaddle("Paddle1", "User1Paddle", -PADDLE_Z, -1, ball);
		SplashPaddle("Paddle2", "User2Paddle", PADDLE_Z, 1, ball);
	}

	private static void Loader()
	{
		MainCamera(new Vector3(0, 0, -14), false, false);
		GameObject text = new GameObject("Loading");
		text.AddComponent<GUIText>().text = "Loading...";
		text.AddComponent<LoadingManager>().loadingText = text.transform;
	}

	private static void MainMenu()
	{
		Camera cam = MainCamera(new Vector3(0, 0, -14), true, true);
		Managers();
		new GameObject("Image Effects").AddComponent<ImageEffectsManager>().cam1 = cam;
		Common(true);

		GameObject menu = MenuObject("UIToolKit", null);
		if(_options.website) SetMenu(menu.AddComponent<MainMenuWebsite>());
		else if(_options.web) SetMenu(menu.AddComponent<MainMenuWeb>());
		else SetMenu(menu.AddComponent<MainMenu>());
		menu.SetActive(true);

		// The demo rally behind the menu: two computer paddles and the menu ball.
		GameObject ball = Box("Ball", "Untagged", Vector3.zero, Vector3.one * 0.5f, null);
		ball.AddComponent<BallControlMenu>();
		Court(null);
		MenuPaddle("Paddle1", "User1Paddle", -PADDLE_Z, -1, ball, cam, true);
		MenuPaddle("Paddle2", "User2Paddle", PADDLE_Z, 1, ball, cam, false);

		if(Constants.DEBUG)
		{
			GameObject move = new GameObject("Sample Move");
			move.AddComponent<MeshRenderer>();
			move.AddComponent<MoveSample>();
			GameObject rotate = new GameObject("Sample Rotate");
			rotate.AddComponent<MeshRenderer>();
			rotate.AddComponent<RotateSample>();
			new GameObject("Sample Info").AddComponent<SampleInfo>();
		}
	}

	private static void Credits()
	{
		MenuLevel<CreditsMenu>();

		// The studio's links are GUITexture buttons that ButtonManager presses.
		GameObject links = new GameObject("Links");
		links.AddComponent<AudioSource>();
		links.AddComponent<ButtonManager>().buttonClick = Clip("buttonClick");
		GuiButton("Ixrotro", new Rect(824, 130, 150, 32), links.transform);
		GuiButton("TwitterIxrotro", new Rect(824, 90, 150, 32), links.transform);
		GuiButton("TwitterMSS", new Rect(824, 50, 150, 32), links.transform);
	}

	private static void Controls()
	{
		MenuLevel<ControlsMenu>();
	}

	/// <summary>A level that is only its menu.</summary>
	private static void MenuLevel<T>() where T : Menu
	{
		MainCamera(new Vector3(0, 0, -14), false, false);
		Managers();
		Common(true);

		GameObject menu = MenuObject("UIToolKit", null);
		SetMenu(menu.AddComponent<T>());
		menu.SetActive(true);
	}

	/// <summary>
	/// OnePlayer (the player against the computer), TwoPlayerSplitScreen (two players, a camera
	/// each) and Practice (against the computer, bare scores, no end).
	/// </summary>
	private static void Match(bool twoPlayers, bool practice)
	{
		Camera cam = MainCamera(new Vector3(0, 0, -14), true, false);
		Camera p2Cam = null;
		if(twoPlayers)
		{
			cam.rect = new Rect(0, 0, .5f, 1);
			p2Cam = Cam("P2 Camera", new Vector3(0, 0, 14), true, false);
			p2Cam.rect = new Rect(.5f, 0, .5f, 1);
			p2Cam.fieldOfView = 110;
		}
		GameObject bgCam = new GameObject("BG Camera");
		bgCam.AddComponent<Camera>();
		bgCam.SetActive(false);

		Managers();
		ImageEffectsManager effects = new GameObject("Image Effects").AddComponent<ImageEffectsManager>();
		effects.cam1 = cam;
		effects.cam2 = p2Cam;
		Common(true);

		// court
		GameObject lights1 = Spotlights("Spotlights1", -BACK_Z);
		GameObject lights2 = Spotlights("Spotlights2", BACK_Z);
		GameObject walls = Court(new GameObject("Walls").AddComponent<WallControl>());
		new GameObject("BallHole").transform.position = new Vector3(0, -4, 0);
		GameObject shadow = new GameObject("Ball Shadow");
		GameObject powerBar = PowerBar("PowerBar", new Vector3(-6, -3, -8));
		GameObject powerShotMessage = new GameObject("PowerShotMessage");
		powerShotMessage.AddComponent<TextMesh>().text = "Power shot ready: " + Constants.POWERUP_KEY;

		// paddles
		GameObject paddle1 = Paddle("Paddle1", "User1Paddle", -PADDLE_Z);
		PaddleControl player1 = paddle1.AddComponent<PaddleControl>();
		player1.playerNum = 1;
		player1.myCam = cam;
		GameObject paddle2 = Paddle("Paddle2", "User2Paddle", PADDLE_Z);

		// ball
		GameObject ball = Box("Ball", "Untagged", new Vector3(0, -10, 0), Vector3.one * 0.5f, null);
		ball.renderer.material.mainTexture = Tex("ball.png");
		ball.AddComponent<AudioSource>();
		GameObject pointLight = new GameObject("PointLight");
		pointLight.transform.parent = ball.transform;
		pointLight.transform.localPosition = Vector3.zero;
		pointLight.AddComponent<Light>().range = 1.1f;
		BallControl bc;
		if(twoPlayers)
		{
			// In split screen player 2 has a power bar too, on their side.
			BallControlSplitScreen splitBall = ball.AddComponent<BallControlSplitScreen>();
			splitBall.powerBarP2 = PowerBar("PowerBarP2", new Vector3(6, -3, 8)).transform;
			bc = splitBall;
		}
		else bc = ball.AddComponent<BallControl>();
		bc.shadowParent = shadow.transform;
		bc.collisionSounds = new AudioClip[] { Clip("wall"), Clip("wall2"), Clip("wall3"), Clip("goal1"), Clip("goal2"), Clip("paddle") };
		bc.powerUp = Clip("powerUp");
		bc.powerUpReady = Clip("powerUpReady");
		bc.powerUpRelease = Clip("powerUpRelease");
		bc.originalScale = 0.5f;
		bc.user1Paddle = paddle1;
		bc.user2Paddle = paddle2;
		bc.spotLights1 = lights1;
		bc.spotLights2 = lights2;
		bc.powerBar = powerBar.transform;
		bc.walls = walls.transform;
		bc.wallLeft = walls.transform.Find("WallLeft");
		bc.wallRight = walls.transform.Find("WallRight");
		// BallControl reads a wall's thickness from its x scale: the top and bottom walls are side
		// walls turned a quarter round. The stand-in's boxes do not turn, so those two walls lie
		// flat and keep their thickness in an "Edge" child.
		bc.wallTop = walls.transform.Find("WallTop").Find("Edge");
		bc.wallBottom = walls.transform.Find("WallBottom").Find("Edge");
		bc.panAudio = twoPlayers;
		bc.powerShotTexture = Tex("ball_powerShot.png");
		bc.powerShotColor = Constants.POWERUP_COLOR;
		bc.powerShotMessage = powerShotMessage;

		if(twoPlayers)
		{
			PaddleControl player2 = paddle2.AddComponent<PaddleControl>();
			player2.playerNum = 2;
			player2.myCam = p2Cam;
		}
		else
		{
			AIPaddleControl cpu = paddle2.AddComponent<AIPaddleControl>();
			cpu.ballPosition = ball.transform;
			cpu.myDirection = 1;
			cpu.myCam = cam;
		}

		// scores, on the side walls; TextControl moves them with the walls
		GameObject leftText = new GameObject("Left Text");
		GameObject rightText = new GameObject("Right Text");
		TextMesh score1 = Text("Player1Score", new Vector3(-COURT_X + 0.1f, 2, 0), leftText.transform);
		TextMesh score2 = Text("Player2Score", new Vector3(COURT_X - 0.1f, 2, 0), rightText.transform);
		TextControl textControl = new GameObject("Text Control").AddComponent<TextControl>();
		textControl.gameObject.AddComponent<AudioSource>();
		textControl.leftText = leftText;
		textControl.rightText = rightText;

		// menus: shown by GameManager; each has its menu on a "UIToolKit" child
		GameObject pause = Inactive("Pause Menu");
		GameObject pauseMenu = MenuObject("UIToolKit", pause.transform);
		if(_options.web || _options.website) SetMenu(pauseMenu.AddComponent<PauseMenuWeb>());
		else SetMenu(pauseMenu.AddComponent<PauseMenu>());
		pauseMenu.SetActive(true);
		// While paused, the options that take effect at once are GUITexture toggles that
		// ButtonManager presses.
		pause.AddComponent<AudioSource>();
		pause.AddComponent<ButtonManager>().buttonClick = Clip("buttonClick");
		Toggle("Effects", "Effects", new[] { "EffectsOn", "EffectsOff" }, new Rect(824, 130, 150, 32), pause.transform);
		Toggle("Sound", "Sound", new[] { "SoundOn", "SoundOff" }, new Rect(824, 90, 150, 32), pause.transform);
		Toggle("Modifiers", "Modifiers", new[] { "ModifiersOn", "ModifiersOff" }, new Rect(824, 50, 150, 32), pause.transform);

		GameObject win = GameOverMenu("Game Over Win", twoPlayers ? "p1Wins" : "youWin");
		GameObject lose = GameOverMenu("Game Over Lose", twoPlayers ? "p2Wins" : "youLose");

		GameObject manager = new GameObject("GameManager");
		manager.AddComponent<AudioSource>();
		GameManager gm = manager.AddComponent<GameManager>();
		gm.pauseMenu = pause.transform;
		gm.gameOverMenuWin = win.transform;
		gm.gameOverMenuLose = lose.transform;
		gm.player1ScoreText = score1;
		gm.player2ScoreText = score2;
		if(twoPlayers)
		{
			gm.player1ScoreText2 = Text("Player1Score2", new Vector3(-COURT_X + 0.1f, -2, 0), leftText.transform);
			gm.player2ScoreText2 = Text("Player2Score2", new Vector3(COURT_X - 0.1f, -2, 0), rightText.transform);
		}
		gm.powerDown = Clip("powerDown");
		gm.paddleScale = Clip("paddleScale");
		gm.p2Camera = p2Cam;
		gm.practiceMode = practice;
		gm.bgCamera = bgCam.GetComponent<Camera>();

		// Watches for a goal that no paddle can stop and slows the game down for it.
		if(!practice)
		{
			WinDetection wd = new GameObject("WinDetection").AddComponent<WinDetection>();
			wd.ball = ball.transform;
			wd.paddle1 = paddle1;
			wd.paddle2 = paddle2;
			// GameManager switches it on when both players are at match point.
			wd.enabled = false;
		}

		if(_options.phones)
		{
			// Each match hands the phone handlers their players' paddles.
			if(ObtaNoMessageHandler.BMHandler1 != null) ObtaNoMessageHandler.BMHandler1.player = player1;
			if(ObtaNoMessageHandler.BMHandler2 != null) ObtaNoMessageHandler.BMHandler2.player = paddle2.GetComponent<PaddleControl>();
		}
	}

	// PARTS -----------------------------

	/// <summary>
	/// Phone controllers: the SDK's object (connection, control scheme, devices panel and the app's
	/// verification) and the two phone handlers, made once in the first level and kept across
	/// levels by the handlers.
	/// </summary>
	private static void Phones()
	{
		GameObject obtaNo = new GameObject("ObtaNo");
		// Inactive until the panel's textures are set, as the editor's object has them before Awake.
		obtaNo.SetActive(false);
		obtaNo.AddComponent<BMControlScheme>();
		BMDevicesAvailable panel = obtaNo.AddComponent<BMDevicesAvailable>();
		panel.FullScreenBG = Tex("bm_fullScreenBG.png");
		panel.bgTexture = Tex("bm_bg.png");
		panel.sfcHeader = Tex("bm_header.png");
		panel.noDevices = Tex("bm_noDevices.png");
		panel.downloadButton = Tex("bm_download.png");
		panel.firewallNotice = Tex("bm_firewallNotice.png");
		panel.scrollBG = Tex("bm_scrollBG.png");
		panel.devicesFound = Tex("bm_devicesFound.png");
		panel.closeButton = Tex("bm_close.png");
		panel.deviceIDBG = Tex("bm_deviceID.png");
		panel.deviceIDDropDownBG = Tex("bm_deviceIDDropDown.png");
		panel.connectedIcon = Tex("bm_connected.png");
		panel.connectingIcon = Tex("bm_connecting.png");
		panel.disconnectedIcon = Tex("bm_disconnected.png");
		panel.connectButton = Tex("bm_connect.png");
		panel.cancelButton = Tex("bm_cancel.png");
		panel.disconnectButton = Tex("bm_disconnect.png");
		panel.errorBackground = Tex("bm_error.png");
		panel.infoBackground = Tex("bm_info.png");
		obtaNo.AddComponent<ObtaNoAuthenticationModule>().appID = APP_ID;
		obtaNo.AddComponent<BMConnection>();
		obtaNo.SetActive(true);

		for(int i = 1; i <= 2; i++)
		{
			ObtaNoMessageHandler handler = new GameObject("ObtaNoMessageHandler" + i).AddComponent<ObtaNoMessageHandler>();
			handler.playerNum = i;
			handler.obtaNoPrefab = obtaNo;
			handler.cacheBMPrefab = i == 1;
		}
	}

	/// <summary>The level's managers: prefs, events, the fade in and the page view.</summary>
	private static void Managers()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<PrefManager>();
		managers.AddComponent<EventManager>();
		managers.AddComponent<LevelFadeIn>();
		managers.AddComponent<SceneTracker>();
	}

	/// <summary>What every level has: the FPS display and, with the option, the screenshots; the
	/// sprite UI where there are menus.</summary>
	private static void Common(bool ui)
	{
		GameObject fps = new GameObject("FPS");
		fps.AddComponent<GUIText>();
		fps.AddComponent<FPS>();

		if(_options.screenshots) new GameObject("Screenshoter").AddComponent<Screenshoter>();

		if(ui)
		{
			GameObject uiObject = new GameObject("UI");
			uiObject.AddComponent<AudioSource>();
			uiObject.AddComponent<UI>();
		}
	}

	private static Camera MainCamera(Vector3 position, bool effects, bool blur)
	{
		Camera cam = Cam("Main Camera", position, effects, blur);
		cam.tag = "MainCamera";
		return cam;
	}

	/// <summary>A camera; with effects, blur (on or off) and vignetting.</summary>
	private static Camera Cam(string name, Vector3 position, bool effects, bool blur)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		Camera cam = go.AddComponent<Camera>();
		cam.fieldOfView = 110;
		if(!effects) return cam;
		go.AddComponent<BlurEffect>().enabled = blur;
		go.AddComponent<Vignetting>();
		return cam;
	}

	/// <summary>A menu's object, inactive until its menu is added; it has a renderer, so it hears
	/// when it becomes visible.</summary>
	private static GameObject MenuObject(string name, Transform parent)
	{
		GameObject go = Inactive(name);
		go.transform.parent = parent;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	private static void SetMenu(Menu menu)
	{
		menu.buttonSound = Clip("buttonSound");
		menu.buttonAppearSound = Clip("buttonAppear");
		menu.useObtaNo = _options.phones;
	}

	private static GameObject GameOverMenu(string name, string headerLabel)
	{
		GameObject go = Inactive(name);
		GameObject menu = MenuObject("UIToolKit", go.transform);
		if(_options.web || _options.website)
		{
			GameOverMenuWeb m = menu.AddComponent<GameOverMenuWeb>();
			m.headerLabel = headerLabel;
			SetMenu(m);
		}
		else
		{
			GameOverMenu m = menu.AddComponent<GameOverMenu>();
			m.headerLabel = headerLabel;
			SetMenu(m);
		}
		menu.SetActive(true);
		return go;
	}

	/// <summary>The walls around the table; the match's walls, back walls too, are children of its WallControl.</summary>
	private static GameObject Court(WallControl control)
	{
		Transform parent = control == null ? null : control.transform;
		float depth = 2 * BACK_Z + 1;
		GameObject left = Box("WallLeft", "WallLeft", new Vector3(-COURT_X - WALL / 2, 0, 0), new Vector3(WALL, 2 * COURT_Y + 2 * WALL, depth), parent);
		GameObject right = Box("WallRight", "WallRight", new Vector3(COURT_X + WALL / 2, 0, 0), new Vector3(WALL, 2 * COURT_Y + 2 * WALL, depth), parent);
		GameObject top = Box("WallTop", "WallTop", new Vector3(0, COURT_Y + WALL / 2, 0), new Vector3(2 * COURT_X + 2 * WALL, WALL, depth), parent);
		GameObject bottom = Box("WallBottom", "WallBottom", new Vector3(0, -COURT_Y - WALL / 2, 0), new Vector3(2 * COURT_X + 2 * WALL, WALL, depth), parent);
		foreach(GameObject wall in new[] { top, bottom })
		{
			GameObject edge = new GameObject("Edge");
			edge.transform.parent = wall.transform;
			edge.transform.localPosition = Vector3.zero;
			edge.transform.localScale = new Vector3(WALL, 1, 1);
		}
		Box("WallBack1", "WallBack1", new Vector3(0, 0, -BACK_Z), new Vector3(2 * COURT_X, 2 * COURT_Y, 1), parent);
		Box("WallBack2", "WallBack2", new Vector3(0, 0, BACK_Z), new Vector3(2 * COURT_X, 2 * COURT_Y, 1), parent);
		if(control == null) return null;

		control.gameObject.AddComponent<AudioSource>();
		control.wallLeft = left;
		control.wallRight = right;
		control.wallTop = top;
		control.wallBottom = bottom;
		return control.gameObject;
	}

	/// <summary>A power bar, empty: its height is the charge, and its "bar" child has the colour.</summary>
	private static GameObject PowerBar(string name, Vector3 position)
	{
		GameObject powerBar = new GameObject(name);
		powerBar.transform.position = position;
		powerBar.transform.localScale = new Vector3(1, 0, 1);
		GameObject bar = new GameObject("bar");
		bar.transform.parent = powerBar.transform;
		bar.transform.localPosition = Vector3.zero;
		bar.AddComponent<MeshRenderer>().material.color = new Color(1, 0.5f, 0);
		return powerBar;
	}

	private static GameObject Spotlights(string name, float z)
	{
		GameObject lights = new GameObject(name);
		lights.transform.position = new Vector3(0, 0, z);
		foreach(string side in new[] { "Left", "Top", "Right", "Bottom" })
		{
			GameObject light = new GameObject("Spotlight " + side);
			light.transform.parent = lights.transform;
			light.transform.localPosition = Vector3.zero;
			light.AddComponent<Light>();
		}
		return lights;
	}

	/// <summary>A match paddle: hidden until GameManager shows it at the start.</summary>
	private static GameObject Paddle(string name, string tag, float z)
	{
		GameObject paddle = Box(name, tag, new Vector3(0, 0, z), new Vector3(2, 1.5f, 0.4f), null);
		paddle.renderer.enabled = false;
		return paddle;
	}

	private static void MenuPaddle(string name, string tag, float z, float direction, GameObject ball, Camera cam, bool moveCam)
	{
		AIPaddleControl cpu = Box(name, tag, new Vector3(0, 0, z), new Vector3(2, 1.5f, 0.4f), null).AddComponent<AIPaddleControl>();
		cpu.ballPosition = ball.transform;
		cpu.myDirection = direction;
		cpu.myCam = cam;
		cpu.moveCam = moveCam;
	}

	private static void SplashPaddle(string name, string tag, float x, float direction, GameObject ball)
	{
		AIPaddleControlSplash cpu = Box(name, tag, new Vector3(x, 0, 0), new Vector3(0.4f, 1.5f, 2), null).AddComponent<AIPaddleControlSplash>();
		cpu.ballPosition = ball.transform;
		cpu.myDirection = direction;
	}

	private static TextMesh Text(string name, Vector3 position, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return go.AddComponent<TextMesh>();
	}

	private static void GuiButton(string level, Rect rect, Transform parent)
	{
		GameObject go = new GameObject(level);
		go.transform.parent = parent;
		GUITexture t = go.AddComponent<GUITexture>();
		t.pixelInset = rect;
		t.texture = Tex("gui_" + level + ".png");
		go.AddComponent<GUIButton>().level = level;
	}

	private static void Toggle(string pref, string name, string[] actions, Rect rect, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<GUITexture>().pixelInset = rect;
		GUIToggleButton toggle = go.AddComponent<GUIToggleButton>();
		toggle.prefToCheck = pref;
		toggle.actions = actions;
		toggle.textures = new Texture[actions.Length];
		for(int i = 0; i < actions.Length; i++) toggle.textures[i] = Tex("gui_" + actions[i] + ".png");
	}

	/// <summary>A trigger box with a renderer.</summary>
	private static GameObject Box(string name, string tag, Vector3 position, Vector3 scale, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.parent = parent;
		go.transform.position = position;
		go.transform.localScale = scale;
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	private static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	private static Texture2D Tex(string name)
	{
		return new Texture2D(name);
	}

	private static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}
}
