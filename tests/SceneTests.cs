// Each part of the game, played through the example's scenes.
using System.Linq;
using UnityEngine;
using Xunit;
using State = TransitionController.State;

public class SceneTests
{
	[Fact]
	public void GameControllerIsKeptAcrossScenesWithItsMusic()
	{
		// The frame rate is cleared first, so reading 60 afterwards shows that loading the game
		// sets it.
		Application.targetFrameRate = 0;
		Play.Load("Intro");
		GameController game = GameController.instance;
		AudioSource music = game.gameObject.GetComponents<AudioSource>()[0];
		// Object's bool conversion makes the clip check a null check; a looping source counts as
		// playing from Play on.
		Assert.True(music.clip && music.loop && music.isPlaying);
		Assert.Equal(0.25f, music.volume);
		Assert.Equal(60, Application.targetFrameRate);

		// Loading Splash builds another GameController beside the kept one. Destroys take effect
		// only at the end of a Step, so one frame runs before counting.
		Engine.LoadScene("Splash");
		Play.Frames(1);
		Assert.Same(game, GameController.instance);
		Assert.Single(Play.Find("GameController"));
	}

	[Fact]
	public void IntroFadesInOnItsEndEventThenLoadsSplash()
	{
		// The orientation is reset first, so the landscape value after 30 frames must come from a
		// scene script.
		Screen.orientation = ScreenOrientation.Unknown;
		Play.Load("Intro");
		Play.Frames(30);
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);

		// The scene changes only after the fade: it is still Intro 5 frames on and Splash by 15.
		Scenes.intro.IntroFinished();
		Play.Frames(5);
		Assert.Equal(State.FadeIn, Scenes.transition.getState());
		Assert.Equal("Intro", Engine.scene);
		Play.Frames(10);
		Assert.Equal("Splash", Engine.scene);
	}

	[Fact]
	public void SplashFadesOutWaitsNinetyFramesThenLoadsTitleScreen()
	{
		Play.Load("Splash");
		// Frame 1 starts the opening FadeOut, which is over by frame 89. Frame 90 begins the
		// FadeIn, and TitleScreen is loaded by frame 102.
		Play.Frames(1);
		Assert.Equal(State.FadeOut, Scenes.transition.getState());
		Play.Frames(88);
		Assert.Equal(State.None, Scenes.transition.getState());
		Play.Frames(1);
		Assert.Equal(State.FadeIn, Scenes.transition.getState());
		Play.Frames(12);
		Assert.Equal("TitleScreen", Engine.scene);
	}

	[Fact]
	public void TitleScreenChirpsAndAClickLoadsTheLevel()
	{
		Play.Load("TitleScreen");
		Play.Frames(1);
		// isPlaying ends once the clip's length has passed since Play, so the chirp is heard on
		// frame 1 and over by frame 13, about 0.2 s later.
		AudioSource chirp = Play.Find("TitleScreenController")[0].GetComponents<AudioSource>()[0];
		Assert.True(chirp.isPlaying);
		Play.Frames(12);
		Assert.False(chirp.isPlaying);

		// GetMouseButtonDown sees the click for one Step only; 12 frames in all bring up the Level
		// scene.
		Engine.PressMouse();
		Play.Frames(1);
		Assert.Equal(State.FadeIn, Scenes.transition.getState());
		Play.Frames(11);
		Assert.Equal("Level", Engine.scene);
	}

	[Fact]
	public void TransitionCoversTheCameraShowsTheLevelTitleAndFades()
	{
		Play.Load("Level");
		Play.Frames(1);
		var tiles = Play.Find("transitionTile");
		Vector3 camera = Scenes.transition.camera.transform.position;
		// A 19 by 33 grid makes 627 tiles, centred 0.08 left of and below the camera.
		Assert.Equal(19 * 33, tiles.Count);
		Assert.Equal(camera.x - 0.08, tiles.Average(t => t.transform.position.x), 0.001);
		Assert.Equal(camera.y - 0.08, tiles.Average(t => t.transform.position.y), 0.001);
		GameObject title = Play.Find("levelTitle1").Single();
		Assert.True(tiles.All(t => t.renderer.enabled));
		// Asked to fade in while the opening FadeOut runs, the transition stays in FadeOut. The
		// level title shows for 28 frames and is gone on the 29th. By 41 frames the fade is over
		// and every tile is hidden.
		Scenes.transition.Fade(State.FadeIn);
		Assert.Equal(State.FadeOut, Scenes.transition.getState());
		Play.Frames(28);
		Assert.True(title.renderer.enabled);
		Play.Frames(1);
		Assert.False(title.renderer.enabled);
		Play.Frames(12);
		Assert.Equal(State.None, Scenes.transition.getState());
		Assert.True(tiles.All(t => !t.renderer.enabled));

		// From None the same call starts a FadeIn, whose tiles show inSprites[0] after one frame;
		// addOffset moves every tile by the offset given.
		Scenes.transition.Fade(State.FadeIn);
		Play.Frames(1);
		Assert.Same(Scenes.transition.inSprites[0], ((SpriteRenderer)tiles[0].renderer).sprite);
		float x = tiles[0].transform.position.x;
		Scenes.transition.addOffset(new Vector3(1, 0, 0));
		Assert.Equal(x + 1, tiles[0].transform.position.x, 4);
	}

	[Fact]
	public void LevelBuildsTheTilesOfItsXmlAndPlacesThePlayer()
	{
		// Counts and places come from the first level in the game's order, mat_02: 40 walls, 2
		// doves, the finish at (1.6, 1.12) and the player at (0.52, 0.40).
		Play.Load("Level");
		Play.Frames(1);
		Assert.Equal(40, Play.Find("wall").Count);
		Assert.Equal(2, Play.Find("dove").Count);
		Assert.Single(Play.Find("start"));
		Assert.Single(Play.Find("finish"));
		Assert.Equal(2, Play.Find("background_clouds_1").Count);
		Assert.Equal(1.6, Play.Find("finish")[0].transform.position.x, 0.001);
		Assert.Equal(1.12, Play.Find("finish")[0].transform.position.y, 0.001);
		Assert.Equal(0.52, Scenes.player.transform.position.x, 2);
		Assert.Equal(0.40, Scenes.player.transform.position.y, 2);
	}

	[Fact]
	public void PlayerWakesAfterTheFadeAndTurnsWhileASideIsHeld()
	{
		Play.Load("Level");
		PlayerController player = Scenes.player;
		// The tap on the eleventh frame falls within the level's opening, so the player keeps
		// sleeping. A key press 34 frames later starts the take-off, and 20 frames after that the
		// player is flying.
		Play.Frames(10);
		Play.Hold(Play.right, 1);
		Play.Frames(34);
		Assert.Equal(PlayerController.PlayerAnimation.Sleeping, player.getCurrentAnimation());
		Engine.PressKey(KeyCode.LeftArrow, true);
		Play.Frames(1);
		Assert.Equal(PlayerController.PlayerAnimation.TakingOff, player.getCurrentAnimation());
		Play.Frames(20);
		Assert.Equal(PlayerController.PlayerState.Flying, player.getState());
		Assert.NotEmpty(Play.Find("sleepParticle"));

		// Holding a side turns by 2 a frame: 10 frames of left take 90 to 110, and 10 of right
		// bring it back to 90. Only the turn back shows Twisting and plays the twist sound.
		player.rigidbody2D.rotation = 90;
		Play.Hold(Play.left, 10);
		Assert.Equal(110, player.rigidbody2D.rotation);
		Assert.NotEqual(PlayerController.PlayerAnimation.Twisting, player.getCurrentAnimation());
		Play.Hold(Play.right, 10);
		Assert.Equal(90, player.rigidbody2D.rotation);
		Assert.Equal(PlayerController.PlayerAnimation.Twisting, player.getCurrentAnimation());
		AudioSource sound = player.gameObject.GetComponents<AudioSource>()[0];
		Assert.Equal("twist", sound.clip.name);
		Play.Frames(30);
		// 30 more flying frames leave 9 or 10 sleep particles.
		Assert.InRange(Play.Find("sleepParticle").Count, 9, 10);
	}

	[Fact]
	public void AHitWhileFlyingCrashesAndRestartsTheLevelAfter45Steps()
	{
		Play.Load("Level");
		PlayerController player = Scenes.player;
		// Before take-off a hit changes nothing, and the state stays WaitingForStart.
		Engine.Collide(player.gameObject, player.transform.position);
		Assert.Equal(PlayerController.PlayerState.WaitingForStart, player.getState());
		Play.TakeOff();
		Vector3 at = player.transform.position;
		// While flying, a hit kills the player, turns its collider off, plays hit and shows the
		// smack at the contact point.
		Engine.Collide(player.gameObject, at);
		Assert.Equal(PlayerController.PlayerAnimation.Dead, player.getCurrentAnimation());
		Assert.False(player.collider2D.enabled);
		AudioSource sound = player.gameObject.GetComponents<AudioSource>()[0];
		Assert.True(sound.isPlaying && sound.clip.name == "hit");
		Assert.True(player.smack.renderer.enabled);
		Assert.Equal(at, player.smack.transform.position);

		// The restart fade begins on the 45th frame after the hit. 13 frames later the Level scene
		// is rebuilt with a new player on the same level.
		Play.Frames(44);
		Assert.Equal(State.None, Scenes.transition.getState());
		Play.Frames(1);
		Assert.Equal(State.FadeIn, Scenes.transition.getState());
		Play.Frames(13);
		Assert.NotSame(player, Scenes.player);
		Assert.Equal("mat_02", GameController.instance.getCurrentLevelName());
	}

	[Fact]
	public void FinishingTheEighthLevelLoadsTheEndScreen()
	{
		Play.Load("Level");
		GameController game = GameController.instance;
		// Six NextLevel calls from index 0 make the seventh level current, while the scene still
		// holds the first level's tiles. A trigger with a wall is not a finish. Two finish
		// triggers add the level's 2 doves only once, so the game total is 2. 14 frames later the
		// eighth level, mat_05, is loaded.
		for(int i = 0; i < 6; i++)
		{
			game.NextLevel();
		}
		PlayerController player = Play.TakeOff();
		Engine.Trigger(player.gameObject, Play.Find("wall")[0].collider2D);
		Assert.Equal(State.None, Scenes.transition.getState());

		Engine.Trigger(player.gameObject, Play.Find("finish")[0].collider2D);
		Engine.Trigger(player.gameObject, Play.Find("finish")[0].collider2D);
		Assert.Equal(2, game.totalDoveInGame);
		Assert.True(Scenes.level.gameObject.GetComponents<AudioSource>()[0].isPlaying);
		Play.Frames(14);
		Assert.Equal("mat_05", game.getCurrentLevelName());
		Assert.Equal("Level", Engine.scene);

		player = Play.TakeOff();
		// Finishing the eighth level loads EndScreen and clears the end flag.
		Engine.Trigger(player.gameObject, Play.Find("finish")[0].collider2D);
		Play.Frames(14);
		Assert.Equal("EndScreen", Engine.scene);
		Assert.False(game.shouldStartEndScreen);
	}

	[Fact]
	public void ADoveWithinReachJoinsOnceFollowsAndFlees()
	{
		Play.Load("Level");
		GameController game = GameController.instance;
		PlayerController player = Play.TakeOff();
		// Once the player has taken off, one of the level's two doves already counts as collected.
		Assert.Equal(2, game.totalDoveInLevel);
		Assert.Equal(1, game.doveCollectedInLevel);
		GameObject dove = Play.Find("dove").OrderBy(d => Vector2.Distance(d.transform.position, player.transform.position)).First();
		// A positive pull over 40 frames means the nearest dove steers toward the player. The
		// count stays at 1, so joining does not count the dove again.
		Assert.True(pull(dove, player, 40) > 0);
		Assert.Equal(1, game.doveCollectedInLevel);
		// Its shadow sits 0.08 right of and below it and shows the matching frame: the same sprite
		// name with ShadowAnimSprites for AnimSprites.
		GameObject shadow = Play.Find("doveShadow").Single(s => Vector2.Distance(s.transform.position, dove.transform.position + new Vector3(0.08f, -0.08f, 0)) < 0.001f);
		Assert.Equal(((SpriteRenderer)dove.renderer).sprite.name.Replace("AnimSprites", "ShadowAnimSprites"), ((SpriteRenderer)shadow.renderer).sprite.name);

		// After a crash the same dove steers away, giving a negative pull.
		Engine.Collide(player.gameObject, player.transform.position);
		Assert.True(pull(dove, player, 40) < 0);
	}

	// The steering the frames add to the dove's velocity toward the player, beyond its drag, summed
	// over the frames it steers in (0.3 away or more): the random jitter averages out.
	private static float pull(GameObject dove, PlayerController player, int frames)
	{
		// Subtracting 0.9 of the old velocity treats the dove as keeping 90% of its speed each
		// frame; what remains, dotted with the unit vector to the player, is its steering toward
		// the player. Example: an old velocity of (1, 0) and a new one of (0.95, 0.1), with the
		// player straight up, leave a change of (0.05, 0.1) and add 0.1.
		float sum = 0;
		for(int i = 0; i < frames; i++)
		{
			Vector2 before = dove.rigidbody2D.velocity;
			Play.Frames(1);
			Vector2 toPlayer = player.transform.position - dove.transform.position;
			if(Vector2.Distance(toPlayer, Vector2.zero) >= 0.3f)
			{
				toPlayer.Normalize();
				Vector2 change = dove.rigidbody2D.velocity - before * 0.9f;
				sum += change.x * toPlayer.x + change.y * toPlayer.y;
			}
		}
		return sum;
	}

	[Fact]
	public void EndScreenShowsTheTallyThenAClickResetsAndLoadsTitleScreen()
	{
		Play.Load("EndScreen");
		GameController game = GameController.instance;
		// One NextLevel call gives the reset something to undo; the totals are set directly.
		game.NextLevel();
		game.totalDoveCollected = 3;
		game.totalDoveInGame = 16;
		// The tally is hidden on the first frame, shows as collected/total after 12 frames and
		// hides again on the click frame. TitleScreen follows 12 frames after the click, with the
		// level index and totals reset.
		Play.Frames(1);
		Assert.False(Scenes.endText.enabled);
		Play.Frames(11);
		Assert.True(Scenes.endText.enabled);
		Assert.Equal("3/16", Scenes.endText.text);

		Engine.PressMouse();
		Play.Frames(1);
		Assert.False(Scenes.endText.enabled);
		Play.Frames(11);
		Assert.Equal("TitleScreen", Engine.scene);
		Assert.Equal(0, game.getCurrentLevel());
		Assert.Equal(0, game.totalDoveInGame);
	}

	[Fact]
	public void CameraFollowsAheadOfThePlayerAndShakes()
	{
		Play.Load("Level");
		Play.Frames(60);
		Transform camera = Scenes.level.camera.transform;
		// After 60 frames the camera sits 0.30 right of the 0.52 where the level places the
		// player, at the player's y, at z -1.
		Assert.Equal(0.82, camera.position.x, 3);
		Assert.Equal(0.40, camera.position.y, 3);
		Assert.Equal(-1, camera.position.z);

		// The awaking sequence moves the camera 0.04 on each axis for a frame; 30 frames later it
		// is back at 0.82.
		Scenes.level.StartAwakingSequence();
		Play.Frames(1);
		Assert.Equal(0.86, camera.position.x, 3);
		Assert.Equal(0.44, camera.position.y, 3);
		Play.Frames(30);
		Assert.Equal(0.82, camera.position.x, 3);
	}

	[Fact]
	public void ShadowFollowsThePlayerAndShowsItsFrame()
	{
		Play.Load("Level");
		PlayerController player = Scenes.player;
		// The shadow sits at (0.08, -0.08, 1.5) from the player, takes its rotation and shows the
		// same frame index from its own sleeping sprites.
		player.rigidbody2D.rotation = 30;
		Play.Frames(10);
		Assert.Equal(player.transform.position + new Vector3(0.08f, -0.08f, 1.5f), player.shadow.transform.position);
		Assert.Equal(30, player.shadow.transform.eulerAngles.z);
		Assert.Same(player.shadow.sleepingAnimSprites[player.getCurrentAnimationFrameIndex()], ((SpriteRenderer)player.shadow.renderer).sprite);
	}

	[Fact]
	public void StartMarkerSendsItsKeysOffWhenThePlayerTakesOff()
	{
		Play.Load("Level");
		// After the 45-frame opening a tap starts the take-off, and the loop steps until the state
		// leaves WaitingForStart. Then both keys show and the marker plays its sound and
		// disappearing frames. The keys fly apart within 10 frames, and the marker is hidden 11
		// frames later.
		Play.Frames(45);
		GameObject marker = Play.Find("start")[0];
		GameObject left = Play.Find("leftKey")[0];
		GameObject right = Play.Find("rightKey")[0];
		Assert.False(left.renderer.enabled || right.renderer.enabled);
		Play.Hold(Play.right, 1);
		while(Scenes.player.getState() == PlayerController.PlayerState.WaitingForStart)
		{
			Play.Frames(1);
		}
		Assert.True(left.renderer.enabled && right.renderer.enabled);
		Assert.True(marker.GetComponents<AudioSource>()[0].isPlaying);
		Assert.StartsWith("disapearingAnimSprites", ((SpriteRenderer)marker.renderer).sprite.name);
		Play.Frames(10);
		Assert.True(left.rigidbody2D.velocity.x < 0 && right.rigidbody2D.velocity.x > 0);
		Play.Frames(11);
		Assert.False(marker.renderer.enabled);
	}

	[Fact]
	public void SleepParticlesAnimateAndDriftAndTheSmackShowsOnce()
	{
		Play.Load("Level");
		// The moving particle rises 0.004 a frame, 0.024 over six frames, and shows sprites1 eight
		// frames after load. It is destroyed within 45 more frames, which the bool conversion
		// reports as false.
		Play.Frames(2);
		GameObject particle = Play.Find("movingSleepParticle").Single();
		float y = particle.transform.position.y;
		Play.Frames(6);
		Assert.Equal(y + 0.024, particle.transform.position.y, 4);
		Assert.Equal("sprites1", ((SpriteRenderer)particle.renderer).sprite.name);
		Play.Frames(45);
		Assert.False(particle);

		SmackController smack = Scenes.player.smack;
		// PlayEffect moves the smack to the point; the smack is visible 5 frames later and hidden
		// 8 frames after that.
		smack.PlayEffect(new Vector3(1, 1, 0));
		Play.Frames(5);
		Assert.True(smack.renderer.enabled);
		Assert.Equal(new Vector3(1, 1, 0), smack.transform.position);
		Play.Frames(8);
		Assert.False(smack.renderer.enabled);
	}
}
