// The rules the game rests on: level layers, the game's level order, the player's controls and
// drift, frame animation.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void LevelLayersSkipEmptyOnesPlaceCountsGapsUnknownNamesAndTheStartAndSimplifyEnclosedWalls()
	{
		// A 5 by 4 level is written into Resources beside the program, where the resource loader
		// finds it by name. Its active layer holds 8 + 3 = 11 walls, an unknown name, a one-cell
		// gap and the start.
		File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "test_level.xml"),
			"<level w=\"5\" h=\"4\"><bg/><bg>background_clouds_1,-:2,furniture1</bg><active>wall:8,unknown,wall:3,-,start</active><fg>-:2,furniture1</fg></level>");
		Play.Load("Level");
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// Debug.Log writes to the console, so redirecting the console catches the not-found
		// message; the old writer is restored before any assert can fail.
		Console.SetOut(log);
		Scenes.level.LoadLevel("test_level");
		Console.SetOut(console);
		Assert.Contains("Can't find unknown", log.ToString());

		var walls = Play.Find("wall").Select(w => w.transform.position).ToList();
		Assert.Equal(11, walls.Count);
		Assert.Contains(walls, p => near(p, 0.64f, 0.48f, 1));
		Assert.Contains(walls, p => near(p, 0.16f, 0.32f, 1));
		// Exactly one wall, the enclosed one, has its collider disabled.
		GameObject enclosed = Play.Find("wall").Single(w => !w.collider2D.enabled);
		Assert.True(near(enclosed.transform.position, 0.16f, 0.48f, 1));

		// The z values separate the layers: clouds at 2, walls at 1, furniture at 0.1, player at 0
		// and camera at -1.
		Assert.True(near(Play.Find("background_clouds_1").Single().transform.position, -0.08f, 0.72f, 2));
		var furniture = Play.Find("furniture1").Select(f => f.transform.position).ToList();
		Assert.Contains(furniture, p => near(p, 0.40f, 0.72f, 0.1f));
		Assert.Contains(furniture, p => near(p, 0.24f, 0.72f, 0.1f));

		Assert.True(near(Scenes.player.transform.position, 0.68f, 0.40f, 0));
		Assert.True(near(Scenes.level.camera.transform.position, 0.68f, 0.74f, -1));
	}

	[Fact]
	public void NextLevelFoldsTheDoveCountsAndFlagsTheEndAfterTheLastLevelAndResetStartsOver()
	{
		Play.Load("Intro");
		GameController game = GameController.instance;
		string[] order = new string[8];
		// Each pass records the level name, sets 1 of 2 doves and advances. After eight passes the
		// totals are 8 of 16, only the eighth call sets the end flag, and the index stays at 7.
		for(int i = 0; i < 8; i++)
		{
			order[i] = game.getCurrentLevelName();
			game.doveCollectedInLevel = 1;
			game.totalDoveInLevel = 2;
			game.NextLevel();
			Assert.Equal(i == 7, game.shouldStartEndScreen);
		}
		Assert.Equal(new[] { "mat_02", "evbetec_01", "mat_03", "mat_04", "evbetec_03", "mat_01", "evbetec_02", "mat_05" }, order);
		Assert.Equal(7, game.getCurrentLevel());
		Assert.Equal((8, 16, 0, 0), (game.totalDoveCollected, game.totalDoveInGame, game.doveCollectedInLevel, game.totalDoveInLevel));

		game.Reset();
		Assert.Equal("mat_02", game.getCurrentLevelName());
		Assert.Equal((0, 0), (game.totalDoveCollected, game.totalDoveInGame));
	}

	[Fact]
	public void WithNothingHeldThePlayerDriftsTowardStraightDownAndSnapsThere()
	{
		Play.Load("Level");
		PlayerController player = Play.TakeOff();
		// Each pair is a rotation and its value one frame later, 2 degrees toward 270: 0 gives -2
		// and 180 gives 182. -2 gives 356, the same heading as -4. 271 and 268.5, both within 2 of
		// 270, snap to it.
		foreach(var (from, to) in new[] { (0f, -2f), (-2f, 356f), (180f, 182f), (271f, 270f), (268.5f, 270f) })
		{
			player.rigidbody2D.rotation = from;
			Play.Frames(1);
			Assert.Equal(to, player.rigidbody2D.rotation, 3);
		}
		player.rigidbody2D.rotation = 180;
		Play.Frames(1);
		Assert.Equal(-1, player.rigidbody2D.velocity.x, 3);
	}

	[Fact]
	public void KeysAndTouchesTurnByTheirSideAndRightWinsWhenBothAreHeld()
	{
		Play.Load("Level");
		PlayerController player = Play.TakeOff();
		// A left key turns by +2 a frame, so 300 becomes 302. With both sides touched the right
		// one wins, and 302 returns to 300. An Ended touch counts as nothing held, so the drift
		// toward 270 gives 298.
		player.rigidbody2D.rotation = 300;
		Engine.PressKey(KeyCode.LeftArrow, false);
		Play.Frames(1);
		Assert.Equal(302, player.rigidbody2D.rotation);
		Engine.PressTouch(TouchPhase.Stationary, Play.left);
		Engine.PressTouch(TouchPhase.Stationary, Play.right);
		Play.Frames(1);
		Assert.Equal(300, player.rigidbody2D.rotation);
		Engine.PressTouch(TouchPhase.Ended, Play.left);
		Play.Frames(1);
		Assert.Equal(298, player.rigidbody2D.rotation);
	}

	[Fact]
	public void FrameAnimationPicksFramesFromTimeLoopingOrOnce()
	{
		Play.Load("Intro");
		Sprite[] sprites = { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		SpriteRenderer renderer = new GameObject("frames").AddComponent<SpriteRenderer>();
		FrameAnimation looping = new FrameAnimation();
		FrameAnimation once = new FrameAnimation();
		// Both animations run at 12 frames a second over four sprites. 27 steps of 1/60 s are 0.45
		// s, or 5.4 frames, so index 5. The looping one reports 5 wrapped to 1. The one-shot keeps
		// 5, counts as finished, and the renderer still shows sprites[1].
		looping.Init(sprites, 12, true);
		once.Init(sprites, 12, false);
		Play.Frames(27);

		looping.UpdateAnimation(renderer);
		Assert.Equal(1, looping.getIndex());
		Assert.Same(sprites[1], renderer.sprite);
		Assert.False(looping.IsFinished());
		once.UpdateAnimation(renderer);
		Assert.Equal(5, once.getIndex());
		Assert.Same(sprites[1], renderer.sprite);
		Assert.True(once.IsFinished());

		once.Reset();
		Assert.False(once.IsFinished());
		looping.setFrameOffset(0.25f);
		looping.UpdateAnimation(renderer);
		Assert.Equal(0, looping.getIndex());
		// After Reset the one-shot is unfinished again; drawing frame 6 shows sprites[2], which
		// matches 6 mod 4.
		once.Animate(renderer, 6);
		Assert.Same(sprites[2], renderer.sprite);
	}

	/// <summary>
	/// True when each axis is within 0.001 of the given value.
	/// </summary>
	private static bool near(Vector3 p, float x, float y, float z)
	{
		return Math.Abs(p.x - x) < 0.001f && Math.Abs(p.y - y) < 0.001f && Math.Abs(p.z - z) < 0.001f;
	}
}
