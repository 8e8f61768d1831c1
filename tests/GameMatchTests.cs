/*
 * Plays whole matches through GameRun: one-player games against the computer, split screen with
 * two key sets and two power keys, practice mode, and the modifiers, dimmed lights, power shot,
 * pause, view toggle and slow-motion ending that rallies and scores bring. Most facts set a short
 * MatchLength right after Load. Most also wait 3.4 s so the ball is in play before forcing hits
 * and goals. Each fact then checks scores, sprites, stored records, analytics hits or the time
 * scale.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameMatchTests
{
	[Fact]
	public void OnePlayerMatchServesScoresAndEndsWithTheRecord()
	{
		GameRun.Load("OnePlayer");
		PrefManager.Difficulty = Constants.DIFF_HARD;
		PrefManager.MatchLength = 2;
		// The mouse stays fixed, so under mouse controls paddle 1 settles at x 2 within the first
		// second.
		Input.mousePosition = new Vector3(768, 384, 0);
		GameRun.Run(1);
		// The ball comes up out of the hole in the middle of the table.
		Assert.Equal(5, GameObject.Find("BallHole").transform.position.y, 1);
		Assert.Equal(2, GameObject.Find("Paddle1").transform.position.x, 2);
		GameRun.Run(2.4f);
		Transform ball = GameObject.Find("Ball").transform;
		// By 3.4 s the hole is back down at y -4 and the ball is in play beyond z 0.5 near table
		// height.
		Assert.Equal(-4, GameObject.Find("BallHole").transform.position.y, 1);
		Assert.True(ball.position.z > 0.5f && ball.position.y > -1 && ball.position.y < 1);
		Assert.Equal(new[] { "0/2", "0/2" }, new[] { "Player1Score", "Player2Score" }.Select(n => GameRun.Find<TextMesh>(n).text));

		// The computer eases a fifth of the way to the ball each 16 ms at hard.
		AIPaddleControl cpu = GameRun.Find<AIPaddleControl>("Paddle2");
		Assert.Equal(Constants.DIFF_VALUE_HARD, cpu.ease);
		GameRun.Find<BallControl>("Ball").direction = new Vector3(1, 0.5f, 1);
		GameRun.Run(0.3f);
		// With the ball sent sideways the computer's paddle follows toward it but stays short of
		// the ball's x.
		Assert.InRange(cpu.transform.position.x, 0.3f, ball.position.x - 0.01f);

		GameRun.Goal(8.8f);
		GameRun.Run(0.04f);
		// Right after the goal the scored-on back wall is hidden; it shows again within 3.5 s.
		Assert.False(GameObject.Find("WallBack2").renderer.enabled);
		Assert.Equal("1/2", GameRun.Find<TextMesh>("Player1Score").text);
		GameRun.Run(3.5f);
		Assert.True(GameObject.Find("WallBack2").renderer.enabled);
		GameRun.Goal(8.8f);
		GameRun.Run(3);
		Assert.Equal(new[] { "gui_youWin.png", "gui_playAgain.png", "gui_mainMenu.png", "gui_exit.png", "gui_indicator.png" }, GameRun.Sprites());
		// The end screen freezes time, the win is stored against hard, and three events are
		// logged: started, won, ended.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, PrefManager.GetCPUWins(Constants.DIFF_HARD));
		Assert.Equal(new[] { "event OnePlayer diffHard started", "event OnePlayer diffHard won", "event OnePlayer diffHard ended" }, Google.analytics.Hits.Where(h => h.StartsWith("event")));

		// Play again, this time by keys, and lose.
		PrefManager.ControlsAreMouse = 0;
		// The indicator starts on play again, so MenuSelect reloads the same level, now under
		// keyboard controls.
		GameRun.Press("MenuSelect");
		GameRun.Run(3);
		Assert.Equal("OnePlayer", Application.loadedLevelName);
		Input.SetAxis("HorizontalP1", 1);
		GameRun.Run(0.25f);
		Input.SetAxis("HorizontalP1", 0);
		// A quarter second of full right axis moves the paddle about 2 units.
		Assert.InRange(GameObject.Find("Paddle1").transform.position.x, 1.8f, 2.2f);
		GameRun.Run(3.2f);
		GameRun.Goal(-8.8f);
		GameRun.Run(3.5f);
		GameRun.Goal(-8.8f);
		GameRun.Run(3);
		Assert.Equal("gui_youLose.png", GameRun.Sprites()[0]);
		Assert.Equal(1, PrefManager.GetCPULosses(Constants.DIFF_HARD));
		// One down moves from play again to main menu.
		GameRun.Press("MenuDown");
		GameRun.Press("MenuSelect");
		GameRun.Run(3);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void SplitScreenTakesBothPlayersKeysAndNamesTheWinner()
	{
		GameRun.Load("TwoPlayerSplitScreen");
		PrefManager.MatchLength = 1;
		GameRun.Run(3.4f);
		Assert.NotNull(GameObject.Find("P2 Camera"));
		Input.SetAxis("HorizontalP1", 1);
		Input.SetAxis("HorizontalP2", 1);
		GameRun.Run(0.25f);
		Input.SetAxis("HorizontalP1", 0);
		Input.SetAxis("HorizontalP2", 0);
		Assert.InRange(GameObject.Find("Paddle1").transform.position.x, 1.8f, 2.2f);
		Assert.InRange(GameObject.Find("Paddle2").transform.position.x, -2.2f, -1.8f);

		// Each player has a power key; player 1's arms the ball's power shot.
		BallControl ball = GameRun.Find<BallControl>("Ball");
		// Forcing the bar to full scale lets a power key arm a shot without a rally.
		ball.powerBar.localScale = new Vector3(1, 1, 1);
		GameRun.Press("PowerShot");
		GameRun.Press("PowerShotP2");
		GameRun.Hit("Paddle1");
		// Neither the shared PowerShot key nor player 2's key arms player 1's hit, so speed stays
		// 10; PowerShotP1 then doubles it to 20.
		Assert.Equal(10f, ball.speed);
		GameRun.Press("PowerShotP1");
		GameRun.Hit("Paddle1");
		Assert.Equal(20f, ball.speed);

		GameRun.Goal(-8.8f);
		// Split screen uses its own score labels; player 2's goal makes it 1/1 and ends the
		// one-goal match.
		Assert.Equal(new[] { "0/1", "1/1" }, new[] { "Player1Score2", "Player2Score2" }.Select(n => GameRun.Find<TextMesh>(n).text));
		GameRun.Run(3);
		Assert.Equal("gui_player2WinsHeader.png", GameRun.Sprites()[0]);
		GameRun.Press("MenuSelect");
		GameRun.Run(3);
		Assert.Equal("TwoPlayerSplitScreen", Application.loadedLevelName);
	}

	[Fact]
	public void SplitScreenPlayer2PowerShotNeedsAFullBar()
	{
		GameRun.Load("TwoPlayerSplitScreen");
		GameRun.Run(3.4f);
		BallControl ball = GameRun.Find<BallControl>("Ball");
		Transform powerBarP2 = GameObject.Find("PowerBarP2").transform;
		// Each round is a player 1 hit then a player 2 hit; pressing player 2's key before the bar
		// is full leaves the speed at 10 every time.
		for(int hit = 1; hit <= Constants.POWERUP_TRIGGER; hit++)
		{
			// Not yet full: player 2's key does nothing.
			GameRun.Hit("Paddle1");
			GameRun.Press("PowerShotP2");
			GameRun.Hit("Paddle2");
			Assert.Equal(10f, ball.speed);
		}
		GameRun.Run(0.6f);
		// The bar's growth shows only after 0.6 s, when its y scale reaches 1.
		Assert.Equal(1f, powerBarP2.localScale.y);

		GameRun.Press("PowerShotP2");
		GameRun.Hit("Paddle2");
		// The armed shot doubles player 2's hit to 20, and player 1's plain return brings it back
		// to 10.
		Assert.Equal(20f, ball.speed);
		GameRun.Hit("Paddle1");
		Assert.Equal(10f, ball.speed);
	}

	[Fact]
	public void PracticeCountsBareScoresAndNeverEnds()
	{
		GameRun.Load("Practice");
		PrefManager.MatchLength = 1;
		GameRun.Run(3.4f);
		GameRun.Goal(8.8f);
		GameRun.Run(3.5f);
		GameRun.Goal(8.8f);
		// The back walls widen with the side walls, so a ball sent wide after ExpandWalls scores.
		GameManager.Instance.SpawnModifier(1);
		GameRun.Run(3.5f);
		// Practice shows bare counts rather than count over length, and with length 1 two goals
		// still do not end it.
		Assert.Equal("2", GameRun.Find<TextMesh>("Player1Score").text);
		Assert.Equal("0", GameRun.Find<TextMesh>("Player2Score").text);
		Assert.False(GameManager.Instance.gameOver);
		Assert.Empty(GameRun.Sprites());
		GameRun.Goal(8.8f, -8);
		Assert.Equal("3", GameRun.Find<TextMesh>("Player1Score").text);
	}

	[Fact]
	public void RallyBringsModifiersDimmedLightsAndThePowerShot()
	{
		GameRun.Load("OnePlayer");
		GameRun.Run(3.4f);
		Transform walls = GameObject.Find("Walls").transform;
		Transform ball = GameObject.Find("Ball").transform;
		Transform paddle = GameObject.Find("Paddle1").transform;
		Renderer wall = GameObject.Find("WallLeft").renderer;
		// Any of four values off its default counts as a modifier in effect: wall x scale 1, ball
		// 0.5, paddle 2, left wall texture offset 0.
		System.Func<bool> modified = () => walls.localScale.x != 1 || ball.localScale.x != 0.5f || paddle.localScale.x != 2 || wall.material.mainTextureOffset.x != 0;

		for(int hit = 1; hit <= 12; hit++)
		{
			// Odd hits go to Paddle1 and even ones to Paddle2, so twelve hits give six player
			// hits.
			GameRun.Hit(hit % 2 == 1 ? "Paddle1" : "Paddle2");
			// Waiting 1.1 s after hits 3, 4 and 12 shows the modifier's timing: none after 3, one
			// after 4, none left after 12.
			if(hit == 3 || hit == 4 || hit == 12) GameRun.Run(1.1f);
			if(hit == 3) Assert.False(modified());
			if(hit == 4) Assert.True(modified());
			if(hit == 10) GameRun.Run(0.5f);
			// Half a second after hit 10 the wall colour's red channel is below 0.95, the dimmed
			// lights.
			if(hit == 10) Assert.True(wall.material.color.r < 0.95f);
		}
		Assert.False(modified());

		// Six player hits filled the bar: the power key arms it, the next hit doubles the speed and
		// the computer's return brings it back.
		BallControl bc = ball.GetComponent<BallControl>();
		Assert.Equal(1f, bc.powerBar.localScale.y);
		Assert.NotNull(GameObject.Find("PowerShotMessage"));
		GameRun.Press("PowerShot");
		// Arming the shot removes the on-screen prompt.
		Assert.Null(GameObject.Find("PowerShotMessage"));
		GameRun.Hit("Paddle1");
		Assert.Equal(20f, bc.speed);
		GameRun.Hit("Paddle2");
		Assert.Equal(10f, bc.speed);
	}

	[Fact]
	public void PauseToggleViewAndSlowMotion()
	{
		GameRun.Load("OnePlayer");
		GameRun.Run(3.4f);
		Camera cam = Camera.main;
		GameRun.Press("Pause");
		GameRun.Run(1);
		// Pausing turns on blur and freezes time; the second press undoes both and removes the
		// pause menu object.
		Assert.True(GameManager.Instance.Paused && cam.GetComponent<BlurEffect>().enabled);
		Assert.Equal(new[] { "gui_pausedHeader.png", "gui_resume.png", "gui_mainMenu.png", "gui_exit.png", "gui_indicator.png" }, GameRun.Sprites());
		Assert.Equal(0f, Time.timeScale);
		GameRun.Press("Pause");
		GameRun.Run(1);
		Assert.False(GameManager.Instance.Paused || cam.GetComponent<BlurEffect>().enabled || GameObject.Find("Pause Menu") != null);
		Assert.Equal(1f, Time.timeScale);

		// While paused, the GUITexture toggles change options through ButtonManager.
		GameRun.Press("Pause");
		GameRun.Run(1);
		// Clicks by screen position hit GUITexture toggles: 830,100 flips sound and 830,140 flips
		// effects, each on every completed click.
		GameRun.Click(830, 100);
		Assert.Equal(0, PrefManager.SoundOn);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("gui_SoundOff.png", GameObject.Find("Sound").guiTexture.texture.name);
		// A press dragged off the toggle before release changes nothing.
		Input.mousePosition = new Vector3(830, 100, 0);
		Input.Hold("mouse0");
		GameRun.Run(0.04f);
		Input.mousePosition = new Vector3(600, 600, 0);
		Input.Release("mouse0");
		GameRun.Run(0.04f);
		Assert.Equal(0, PrefManager.SoundOn);
		GameRun.Click(830, 140);
		Assert.False(cam.GetComponent<BlurEffect>().enabled || cam.GetComponent<Vignetting>().enabled);
		GameRun.Click(830, 140);
		Assert.True(cam.GetComponent<BlurEffect>().enabled && cam.GetComponent<Vignetting>().enabled);
		GameRun.Click(830, 100);
		Assert.Equal(1, PrefManager.SoundOn);
		GameRun.ClickSprite("gui_resume.png");
		GameRun.Run(1);
		Assert.False(GameManager.Instance.Paused);

		GameRun.Press("ToggleView");
		// The view toggle shrinks the camera rect to 0.8 high, sets the field of view to 98 and
		// adds a background camera; a second press restores height 1 and removes that camera.
		Assert.Equal(0.8f, cam.rect.height);
		Assert.Equal(98f, cam.fieldOfView);
		Assert.NotNull(GameObject.Find("BG Camera"));
		GameRun.Press("ToggleView");
		Assert.Equal(1f, cam.rect.height);
		Assert.Null(GameObject.Find("BG Camera"));

		// A ball that no paddle can reach before the back wall: at 4/3 the trailing player's goal
		// doesn't end the match and the game runs on; from 4/4 it does, in slow motion.
		for(int i = 1; i < PrefManager.MatchLength; i++) EventManager.Instance.Player1Scored();
		for(int i = 2; i < PrefManager.MatchLength; i++) EventManager.Instance.Player2Scored();
		// With the mouse at zero, paddle 1 stays away from the ball's path at x 3, y 2.
		Input.mousePosition = Vector3.zero;
		BallControl ball = GameRun.Find<BallControl>("Ball");
		for(int goal = 1; goal <= 2; goal++)
		{
			GameRun.Run(goal == 1 ? 0.1f : 4);
			ball.direction = new Vector3(0, 0, -1);
			ball.transform.position = new Vector3(3, 2, -5);
			GameRun.Run(0.1f);
			// With length 5 the loops give 4 to 3; the first goal makes it 4/4 at time scale 1,
			// and the second, after 4 s, ends the match at 0.2.
			Assert.Equal(goal == 1 ? 1f : 0.2f, Time.timeScale);
		}
		// Once the match ends, player 1's paddle is disabled.
		Assert.False(GameRun.Find<PaddleControl>("Paddle1").enabled);
	}
}
