/*
 * Drives whole scenes for the flow and match tests. GameRun resets the engine, registers the
 * scenes and loads a level, then advances time in fixed 0.02 s steps and feeds input by button
 * name or screen position. Hit and Goal set the ball's position and direction for one frame, so a
 * test can force a paddle contact or a score without playing a rally. GameFlowTests use these
 * helpers to walk from the splash screen through the menus, options, credits and the web variants,
 * checking visible sprites, the loaded level and the analytics hits left behind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Runs the game as the start joins it: the start's scenes, frames of 1/50 s, input by name.</summary>
static class GameRun
{
	/// <summary>
	/// Load must come before any Run: it resets the engine, clears the static pending-level and
	/// options-first flags and swaps in a fresh analytics recorder, so hits and menu choices from a
	/// previous fact do not carry over.
	/// </summary>
	public static void Load(string level, Scenes.Options options = null)
	{
		Engine.Reset();
		GameManager.PendingLevel = null;
		GameManager.ShowOptionsFirst = false;
		Google.analytics = new GoogleAnalytics();
		Scenes.Register(options ?? new Scenes.Options());
		Engine.LoadLevelNow(level);
	}

	public static void Run(float seconds)
	{
		// The frame count is seconds times 50, rounded: Run(0.04f) steps 2 frames, Run(1) 50 and
		// Run(3.4f) 170.
		for(int i = 0; i < Mathf.Round(seconds * 50); i++) Engine.Step(0.02f);
	}

	public static void Press(string button)
	{
		// Two frames follow each press so the game can act on it before the next input.
		Input.Press(button);
		Run(0.04f);
	}

	public static void Click(float x, float y)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		Press("mouse0");
	}

	public static List<string> Sprites()
	{
		return UIToolkit.VisibleSprites.Select(s => s.file).ToList();
	}

	public static void ClickSprite(string file)
	{
		UISprite s = UIToolkit.VisibleSprites.First(x => x.file == file);
		// Clicks one pixel in from the sprite's position rather than exactly on it.
		Click(s.position.x + 1, s.position.y + 1);
	}

	public static T Find<T>(string name) where T : class
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	/// <summary>Puts the ball against the paddle, heading for it, for one frame.</summary>
	public static void Hit(string paddle)
	{
		Vector3 p = GameObject.Find(paddle).transform.position;
		BallControl ball = Find<BallControl>("Ball");
		// dir is the sign of the paddle's z, and the ball starts 0.3 units before the paddle
		// moving toward it: a paddle at z -8 puts the ball at -7.7 heading toward -z.
		float dir = p.z < 0 ? -1 : 1;
		ball.direction = new Vector3(0, 0, dir);
		ball.transform.position = new Vector3(p.x, p.y, p.z - dir * 0.3f);
		Run(0.02f);
	}

	/// <summary>Puts the ball behind a paddle, into the back wall at z (8.8 scores for player 1, -8.8 for player 2).</summary>
	public static void Goal(float z, float x = 0)
	{
		BallControl ball = Find<BallControl>("Ball");
		// Direction follows the sign of z, so the ball keeps heading into the wall it was placed
		// against.
		ball.direction = new Vector3(0, 0, z > 0 ? 1 : -1);
		ball.transform.position = new Vector3(x, 0, z);
		Run(0.02f);
	}
}

public class GameFlowTests
{
	[Fact]
	public void SplashFadesToTheLoaderWhichLoadsTheMainMenu()
	{
		GameRun.Load("Splash");
		GameRun.Run(1);
		// Partway through the fade the amount lies strictly between 0 and 1.
		Assert.True(iTween.CameraFadeAmount > 0 && iTween.CameraFadeAmount < 1);
		GameRun.Run(4.5f);
		// After 5.5 s the splash is still loaded with the fade nearly complete; within the next
		// half second MainMenu is loaded.
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.True(iTween.CameraFadeAmount > 0.9f);
		GameRun.Run(0.5f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		GameRun.Run(2);
		Assert.Equal(new[] { "gui_logo.png", "gui_singlePlayer.png", "gui_splitScreen.png", "gui_practiceMode.png", "gui_stats.png", "gui_options.png", "gui_credits.png", "gui_exit.png", "gui_indicator.png" }, GameRun.Sprites());
		// Only Splash and MainMenu log pageviews; the Loader between them logs none.
		Assert.Equal(new[] { "pageview Splash", "pageview MainMenu" }, Google.analytics.Hits);
	}

	[Fact]
	public void MainMenuTakesKeysAndClicksAndShowsTheTotalRecord()
	{
		GameRun.Load("MainMenu");
		PrefManager.SetCPUWins(Constants.DIFF_EASY, 3);
		PrefManager.SetCPUWins(Constants.DIFF_INSANE, 1);
		PrefManager.SetCPULosses(Constants.DIFF_HARD, 12);
		GameRun.Run(2);

		GameRun.Press("MenuDown");
		GameRun.Press("MenuDown");
		GameRun.Press("MenuDown");
		GameRun.Press("MenuUp");
		GameRun.Press("MenuDown");
		// Three downs, one up and one down leave the indicator three rows below single player, at
		// y 170, which is stats.
		Assert.Equal(170, UIToolkit.VisibleSprites.First(x => x.file == "gui_indicator.png").position.y);
		GameRun.Press("MenuSelect");
		List<string> shown = GameRun.Sprites();
		// Numbers are drawn digit by digit after a space sprite: 3 plus 1 wins shows as 4, and 12
		// losses as 1 then 2.
		Assert.Equal(new[] { "gui_wins.png", "gui_number_space.png", "gui_number_4.png", "gui_losses.png", "gui_number_space.png", "gui_number_1.png", "gui_number_2.png" }, shown.Skip(shown.IndexOf("gui_wins.png")));

		// A click on options swaps the main menu for the options menu, back returns.
		GameRun.Click(60, 140);
		GameRun.Run(2);
		Assert.Contains("gui_optionsHeader.png", GameRun.Sprites());
		Assert.DoesNotContain("gui_wins.png", GameRun.Sprites());
		GameRun.Press("MenuBack");
		GameRun.Run(2);
		Assert.Contains("gui_logo.png", GameRun.Sprites());
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void OptionsCycleAndStayInThePrefs()
	{
		GameRun.Load("MainMenu");
		GameManager.ShowOptionsFirst = true;
		GameRun.Run(2);
		Camera cam = Camera.main;
		Assert.True(cam.GetComponent<BlurEffect>().enabled && cam.GetComponent<Vignetting>().enabled);

		// From the first row, one down reaches the effects toggle; selecting it turns off both
		// camera effects at once.
		GameRun.Press("MenuDown");
		GameRun.Press("MenuSelect");
		Assert.Equal(0, PrefManager.EffectsOn);
		Assert.False(cam.GetComponent<BlurEffect>().enabled || cam.GetComponent<Vignetting>().enabled);
		GameRun.Press("MenuDown");
		GameRun.Press("MenuSelect");
		GameRun.Press("MenuSelect");
		GameRun.Press("MenuSelect");
		// Three selects take difficulty from the default medium to easy, so the setting cycles and
		// wraps.
		Assert.Equal(Constants.DIFF_EASY, PrefManager.Difficulty);
		foreach(string row in new[] { "length", "modifiers", "controls", "sound" })
		{
			GameRun.Press("MenuDown");
			GameRun.Press("MenuSelect");
		}
		// One select each moves length from 5 to 10 and turns modifiers, mouse controls and sound
		// off.
		Assert.Equal(10, PrefManager.MatchLength);
		Assert.Equal(0, PrefManager.ModifiersOn);
		Assert.Equal(0, PrefManager.ControlsAreMouse);
		Assert.Equal(0, PrefManager.SoundOn);
		Assert.Equal(0f, AudioListener.volume);

		// The next visit shows the kept values, and the effects stay off.
		GameManager.ShowOptionsFirst = true;
		Engine.LoadLevelNow("MainMenu");
		GameRun.Run(2);
		// The indicator is filtered out so that only the rows and their saved values are compared.
		Assert.Equal(new[] { "gui_optionsHeader.png", "gui_controls.png", "gui_effectsOff.png", "gui_cpuDifficultyEasy.png", "gui_matchLength10.png", "gui_modifiersOff.png", "gui_singlePlayerControlsKeyboard.png", "gui_soundOff.png", "gui_back.png" }, GameRun.Sprites().Where(s => s != "gui_indicator.png"));
		Assert.False(Camera.main.GetComponent<BlurEffect>().enabled || Camera.main.GetComponent<Vignetting>().enabled);
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void ControlsAndCreditsScreensGoBackToTheMenu()
	{
		GameRun.Load("MainMenu");
		GameManager.ShowOptionsFirst = true;
		GameRun.Run(2);
		// The first options row opens the Controls level through the fade.
		GameRun.Press("MenuSelect");
		GameRun.Run(3);
		Assert.Equal("Controls", Application.loadedLevelName);
		GameRun.Run(1.5f);
		Assert.Equal(new[] { "gui_back_credits.png" }, GameRun.Sprites());
		GameRun.Press("MenuBack");
		GameRun.Run(3);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		GameRun.Run(2);
		Assert.Contains("gui_optionsHeader.png", GameRun.Sprites());

		GameRun.Press("MenuBack");
		GameRun.Run(2);
		GameRun.Click(60, 100);
		GameRun.Run(3);
		Assert.Equal("Credits", Application.loadedLevelName);
		GameRun.Run(1.5f);
		Assert.Equal(new[] { "gui_garrilor.png", "gui_@garrilor.png", "gui_@zenmetia.png", "gui_back_credits.png" }, GameRun.Sprites());
		// The studio's link is a GUITexture button that ButtonManager presses.
		GameRun.Click(830, 140);
		GameRun.ClickSprite("gui_garrilor.png");
		// Each link click logs one external-link event: the GUITexture link first, then the
		// sprite.
		Assert.Equal(new[] { "event Credits External Link studio.example", "event Credits External Link garrilor.com" }, Google.analytics.Hits.Where(h => h.StartsWith("event")));
		GameRun.Press("MenuBack");
		GameRun.Run(3);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		// Every level change logs one pageview, five for this round trip.
		Assert.Equal(new[] { "pageview MainMenu", "pageview Controls", "pageview MainMenu", "pageview Credits", "pageview MainMenu" }, Google.analytics.Hits.Where(h => h.StartsWith("pageview")));
	}

	[Fact]
	public void WebBuildsUseTheirMenus()
	{
		GameRun.Load("MainMenu", new Scenes.Options { web = true });
		GameRun.Run(2);
		Assert.True(Application.isWebPlayer);
		// The web option drops exit from the main menu, and its options list has no single-player
		// controls row.
		Assert.Equal(new[] { "gui_logo.png", "gui_singlePlayer.png", "gui_splitScreen.png", "gui_practiceMode.png", "gui_stats.png", "gui_options.png", "gui_credits.png", "gui_indicator.png" }, GameRun.Sprites());
		GameRun.Click(60, 100);
		GameRun.Run(2);
		Assert.Equal(new[] { "gui_effectsOn.png", "gui_cpuDifficultyMedium.png", "gui_matchLength5.png", "gui_modifiersOn.png", "gui_soundOn.png", "gui_back.png" }, GameRun.Sprites().Skip(2));

		PrefManager.MatchLength = 1;
		Engine.LoadLevelNow("OnePlayer");
		GameRun.Run(1);
		GameRun.Press("Pause");
		GameRun.Run(1);
		// The web pause menu has no exit button, nor does the end screen below.
		Assert.Equal(new[] { "gui_pausedHeader.png", "gui_resume.png", "gui_mainMenu.png", "gui_indicator.png" }, GameRun.Sprites());
		GameRun.Press("Pause");
		GameRun.Run(3);
		// With a match length of 1, one goal for player 1 ends the match on the win screen.
		GameRun.Goal(8.8f);
		GameRun.Run(3);
		Assert.Equal(new[] { "gui_youWin.png", "gui_playAgain.png", "gui_mainMenu.png", "gui_indicator.png" }, GameRun.Sprites());
		GameRun.ClickSprite("gui_mainMenu.png");
		GameRun.Run(3);
		Assert.Equal("MainMenu", Application.loadedLevelName);

		GameRun.Load("MainMenu", new Scenes.Options { website = true });
		GameRun.Run(2);
		// The website option cuts the main menu to single player and credits, so one down reaches
		// credits.
		Assert.Equal(new[] { "gui_logo.png", "gui_singlePlayer.png", "gui_credits.png", "gui_indicator.png" }, GameRun.Sprites());
		GameRun.Press("MenuDown");
		GameRun.Press("MenuSelect");
		GameRun.Run(3);
		Assert.Equal("Credits", Application.loadedLevelName);
		GameRun.Run(1.5f);
		// In the web player a link opens through the page.
		GameRun.ClickSprite("gui_@zenmetia.png");
		Assert.Contains("event Credits External Link twitter zenmetia", Google.analytics.Hits);
	}
}
