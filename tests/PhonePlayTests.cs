/*
 * Plays the game's scenes with phones as controllers. GameRun loads the splash with phones
 * enabled. Connect starts a Phone in this process, waits for the host to find it and connects it
 * through BMConnection.getInstance. The tests then send touches and named calls and step the
 * engine until paddles, the menu marker, the pause state or the phone's printed calls change.
 * Player(1) and Player(2) are the two static message handlers, and TwoPlayers waits until phones A
 * and B are their clients. Many singletons and statics outlive a test, so Dispose quits the
 * phones, stops any registry server and clears each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObtaNo.Devices;
using ObtaNo.Utility;
using Registry;
using UnityEngine;
using Xunit;
using static Steps;

/// <summary>
/// Play with phone controllers: the start's scenes with phones on, stepped by Engine.Step, and
/// in-process phone stand-ins on 127.0.0.1.
/// </summary>
public class PhonePlayTests : IDisposable
{
	private readonly List<Phone> phones = new List<Phone>();
	private RegistryServer registry;

	public PhonePlayTests()
	{
		// A free loopback port, picked by the OS, for the host to listen on.
		using (UdpClient free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			SettingsManager.UNRELIABLE_PORT = ((IPEndPoint)free.Client.LocalEndPoint).Port;
		SettingsManager.PING_TIMER_FREQ = 50;
		DeviceLabel.selectedID = "";
	}

	public void Dispose()
	{
		// The engine is reset before the phones quit, and each static handler, module and manager
		// is cleared because the next test's scene makes its own.
		Engine.Reset();
		foreach (Phone phone in phones) phone.Quit();
		if (registry != null) registry.Stop();
		((DeviceStore)DeviceStore.GetInstance()).Dispose();
		ObtaNoMessageHandler.BMHandler1 = null;
		ObtaNoMessageHandler.BMHandler2 = null;
		ObtaNoAuthenticationModule.instance = null;
		Menu.Instance = null;
		GameManager.Instance = null;
		Constants.USING_OBTANO = false;
		SettingsManager.UNRELIABLE_PORT = 9050;
		SettingsManager.PING_TIMER_FREQ = 1000;
		SettingsManager.SetRequiredVersion(new Version(1, 0, 0));
	}

	/// <summary>The height of the menu's marker.</summary>
	private static float Indicator()
	{
		// The first visible sprite with that file. The menu test compares its y with fixed
		// heights.
		return UIToolkit.VisibleSprites.First(s => s.file == "gui_indicator.png").position.y;
	}

	/// <summary>A phone the host found, connected as the panel's connect button does.</summary>
	private TouchDevice Connect(string id)
	{
		Phone phone = new Phone("127.0.0.1", SettingsManager.UNRELIABLE_PORT, id, id, DeviceType.iPhone, SettingsManager.UID, 480, 320);
		phones.Add(phone);
		phone.Start();
		StepUntil(() => DeviceStore.GetInstance().GetDevice(id) != null && DeviceStore.GetInstance().GetDevice(id).GetConnection() != null);
		TouchDevice device = (TouchDevice)DeviceStore.GetInstance().GetDevice(id);
		// No BMConnection is built here: the host is the one getInstance returns from the loaded
		// scene.
		BMConnection.getInstance().ConnectDevice(device);
		StepUntil(() => BMConnection.ControllerDevices.Contains(device));
		return device;
	}

	/// <summary>The splash with phones on, and two phones connected that have parsed their layouts:
	/// players 1 and 2.</summary>
	private void TwoPlayers()
	{
		GameRun.Load("Splash", new Scenes.Options { phones = true });
		TouchDevice a = Connect("A");
		TouchDevice b = Connect("B");
		// A must be the client of handler 1 and B of handler 2 before the tests send input.
		StepUntil(() => ReferenceEquals(a.MessageHandler.Client, Player(1)) && ReferenceEquals(b.MessageHandler.Client, Player(2)));
	}

	private static ObtaNoMessageHandler Player(int n)
	{
		// Any n other than 1 gives the second handler.
		return n == 1 ? ObtaNoMessageHandler.BMHandler1 : ObtaNoMessageHandler.BMHandler2;
	}

	[Fact]
	public void PhonesTakePlayersInTurnAndGetTouchControlWhileTheRefusedGameRuns()
	{
		// A registry server is started so the app verification later in this test gets an answer.
		registry = new RegistryServer(8080, 0);
		registry.Start();
		GameRun.Load("Splash", new Scenes.Options { phones = true });
		Assert.True(Constants.USING_OBTANO);
		// Player 2's handler starts late: player 1 takes the first phone on its own.
		GameObject late = GameObject.Find("ObtaNoMessageHandler2");
		late.SetActive(false);
		TouchDevice a = Connect("A");
		// With the second handler inactive, the first phone goes to player 1.
		Assert.Same(a, Player(1).myDevice);
		late.SetActive(true);
		TouchDevice b = Connect("B");
		// Reactivating handler 2 leaves player 1's phone where it is, and B goes to player 2.
		Assert.Same(a, Player(1).myDevice);
		Assert.Same(b, Player(2).myDevice);
		// Both phones are switched to touch control, printed as mode 0.
		StepUntil(() => Printed(phones[0], "call setControlMode(0, )") && Printed(phones[1], "call setControlMode(0, )"));

		// The touch interval follows two seconds after touch control.
		GameRun.Run(1.5f);
		// At 1.5 s the interval call has not yet reached phone 2.
		Assert.False(Printed(phones[1], "call setTouchInterval(0.016)"));
		GameRun.Run(0.5f);
		StepUntil(() => Printed(phones[0], "call setTouchInterval(0.016)") && Printed(phones[1], "call setTouchInterval(0.016)"));

		// A third one, connected past the panel's limit, takes no player.
		Connect("C");
		Assert.Same(a, Player(1).myDevice);
		Assert.Same(b, Player(2).myDevice);
		// C becomes a controller but gets no mode call.
		Assert.False(Printed(phones[2], "call setControlMode(0, )"));

		// The registry refuses the app. The wait ends once the module reports the app unverified,
		// yet the game runs on: six more seconds reach MainMenu.
		StepUntil(() => !ObtaNoAuthenticationModule.Instance.IsAppVerified);
		GameRun.Run(6);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// A destroyed Unity object converts to false, so this checks that handler 1 and the host
		// survived the scene change.
		Assert.True(ObtaNoMessageHandler.BMHandler1 && BMConnection.getInstance());
	}

	[Fact]
	public void TouchSteersItsPaddlePowerShotFiresAndPauseToggles()
	{
		TwoPlayers();
		int shots1 = 0, shots2 = 0;
		// Counters on static EventManager events. The finally block unsubscribes them so later
		// tests don't call into this one.
		EventManager.UsePowerBar p1 = () => shots1++;
		EventManager.UsePowerBarP2 p2 = () => shots2++;
		EventManager.OnUsePowerBar += p1;
		EventManager.OnUsePowerBarP2 += p2;
		try
		{
			// The scene is swapped at once, and one simulated second passes before the touch.
			Engine.LoadLevelNow("OnePlayer");
			GameRun.Run(1);
			phones[0].Touch(400, 80, 1);
			Transform paddle1 = GameObject.Find("Paddle1").transform;
			// Waits until the paddle is within 0.01 of the position this touch steers it to.
			StepUntil(() => Vector3.Distance(paddle1.position, new Vector3(8f / 3, 1.5f, -8)) < 0.01f);
			phones[0].Call("OnPowerShot", "up");
			StepUntil(() => shots1 == 1);

			// The same call turns pause on and then off, with a second of play in between.
			phones[0].Call("OnTogglePause", "up");
			StepUntil(() => GameManager.Instance.Paused);
			GameRun.Run(1);
			phones[0].Call("OnTogglePause", "up");
			StepUntil(() => !GameManager.Instance.Paused);

			// Split screen: player 2 looks from the other end.
			Engine.LoadLevelNow("TwoPlayerSplitScreen");
			GameRun.Run(1);
			phones[1].Touch(400, 80, 1);
			Transform paddle2 = GameObject.Find("Paddle2").transform;
			StepUntil(() => Vector3.Distance(paddle2.position, new Vector3(-8f / 3, 1.5f, 8)) < 0.01f);
			phones[1].Call("OnPowerShot", "up");
			StepUntil(() => shots2 == 1);
			// Player 2's power shot raises only the P2 event, so player 1's count stays at 1.
			Assert.Equal(1, shots1);
			phones[1].Call("OnTogglePause", "up");
			StepUntil(() => GameManager.Instance.Paused);
		}
		finally
		{
			EventManager.OnUsePowerBar -= p1;
			EventManager.OnUsePowerBarP2 -= p2;
		}
	}

	[Fact]
	public void PhonesNavigateMenusAndActivateWithoutAMenuGivesThePad()
	{
		TwoPlayers();
		// Eight seconds take the splash on to MainMenu, where both phones are switched to mode 2.
		GameRun.Run(8);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		StepUntil(() => Printed(phones[0], "call setControlMode(2, )") && Printed(phones[1], "call setControlMode(2, )"));

		// Both phones move the same menu marker, so each step starts from wherever the other phone
		// left it.
		phones[0].Call("onNavigationString", "down");
		StepUntil(() => Indicator() == 250);
		phones[1].Call("onNavigationString", "down");
		StepUntil(() => Indicator() == 210);
		phones[0].Call("onNavigationString", "up");
		StepUntil(() => Indicator() == 250);
		phones[1].Call("onNavigationString", "down");
		phones[1].Call("onNavigationString", "down");
		phones[1].Call("onNavigationString", "down");
		// Three downs from phone 2 are awaited as one end position.
		StepUntil(() => Indicator() == 130);
		phones[0].Call("onNavigationString", "activate");
		// The options header shows the options screen opened, and "back" from the other phone
		// returns to the logo.
		StepUntil(() => GameRun.Sprites().Contains("gui_optionsHeader.png"));
		GameRun.Run(2);
		phones[1].Call("onNavigationString", "back");
		StepUntil(() => GameRun.Sprites().Contains("gui_logo.png"));

		// Back at the top, "activate" starts the one-player match: leaving the menu puts both
		// phones off screen.
		GameRun.Run(2);
		phones[0].Call("onNavigationString", "activate");
		StepUntil(() => Application.loadedLevelName == "OnePlayer");
		// Leaving the menu switches both phones to mode 3.
		StepUntil(() => Printed(phones[0], "call setControlMode(3, )") && Printed(phones[1], "call setControlMode(3, )"));
		phones[1].Call("onNavigationString", "activate");
		StepUntil(() => Printed(phones[1], "call setControlMode(1, )"));
		// An "activate" outside a menu gives the pad only to the phone that sent it.
		Assert.False(Printed(phones[0], "call setControlMode(1, )"));
	}

	[Fact]
	public void FocusLossSuspensionAndDisconnectPauseAndADisconnectFreesThePlayer()
	{
		TwoPlayers();
		Engine.LoadLevelNow("TwoPlayerSplitScreen");
		GameRun.Run(1);
		// Runs a second, resumes, then waits until unpaused, so each later pause check starts from
		// play.
		Action resume = () =>
		{
			GameRun.Run(1);
			GameManager.Instance.Resume();
			StepUntil(() => !GameManager.Instance.Paused);
		};

		phones[0].Call("bmPause");
		StepUntil(() => GameManager.Instance.Paused);
		resume();
		phones[0].Call("RequestData");
		GameRun.Run(0.5f);
		// RequestData alone does not pause: half a second later the game is still running.
		Assert.False(GameManager.Instance.Paused);

		phones[1].Call("onKillEvent");
		// The kill from phone 2 pauses the game and frees player 2, while player 1 keeps its
		// phone.
		StepUntil(() => GameManager.Instance.Paused && Player(2).myDevice == null);
		Assert.NotNull(Player(1).myDevice);
		resume();

		phones[0].Quit();
		// Quitting phone A also pauses the game and frees player 1.
		StepUntil(() => GameManager.Instance.Paused && Player(1).myDevice == null);
		// The freed player takes the next phone.
		TouchDevice c = Connect("C");
		// The new phone C takes the freed player 1.
		StepUntil(() => Player(1).myDevice == c);
	}
}
