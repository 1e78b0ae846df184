// Starts the game headless: loads Intro, then plays the commands read from standard input, one a
// line, and prints what the game shows after each (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Scenes.Register has to run first, because LoadScene looks the name up among the registered
	/// builders. Reading stops at end of input. Lines of only spaces are skipped and print nothing.
	/// </summary>
	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("Intro");
		string line;
		while((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length > 0)
			{
				Console.WriteLine(play(words) ? status() : "unknown command: " + line);
			}
		}
	}

	private static bool play(string[] words)
	{
		// The optional third word is a frame count, and it is 1 when missing or not a number:
		// "hold left 10" runs 10 frames, "tap right" runs one.
		int count = words.Length > 2 && int.TryParse(words[2], out int n) ? n : 1;
		bool left = words.Length > 1 && words[1] == "left";
		// Tap, hold and key need left or right as the second word; without one, no case matches
		// and the line is reported as an unknown command.
		bool side = words.Length > 1 && (left || words[1] == "right");
		// On the 1280 by 720 screen a left touch lands at (320, 360) and a right one at (960,
		// 360).
		Vector2 touch = new Vector2(Screen.width * (left ? 0.25f : 0.75f), Screen.height / 2);
		switch(words[0])
		{
		// Steps the given number of frames with nothing pressed; "wait" without a number is
		// unknown.
		case "wait" when words.Length > 1 && int.TryParse(words[1], out int frames):
			frames.Times(i => { });
			return true;
		case "click":
			Engine.PressMouse();
			Engine.Step();
			return true;
		case "tap" when side:
		case "hold" when side:
			// The touch is Began on the first frame and Stationary after that, as a held finger
			// reports; tap and hold differ only in the count usually given.
			count.Times(i => Engine.PressTouch(i == 0 ? TouchPhase.Began : TouchPhase.Stationary, touch));
			return true;
		case "key" when side:
			// Only the first frame reports the key going down; every frame reports it held.
			count.Times(i => Engine.PressKey(left ? KeyCode.LeftArrow : KeyCode.RightArrow, i == 0));
			return true;
		// These conditions use Object's bool conversion, false for null or destroyed, so these
		// commands turn unknown once their scene has been replaced.
		case "intro" when Scenes.intro:
			Scenes.intro.IntroFinished();
			return true;
		case "hit" when Scenes.player:
			// No frame is stepped, so the printed status shows the state right after the collision
			// message.
			Engine.Collide(Scenes.player.gameObject, Scenes.player.transform.position);
			return true;
		case "finish" when Scenes.player:
			// First throws when no tile's object is named finish, and the exception ends the
			// program.
			Tile finish = Scenes.level.gameObject.GetComponents<Tile>().First(t => t.tileObject.name == "finish");
			Engine.Trigger(Scenes.player.gameObject, finish.tileObject.collider2D);
			return true;
		}
		return false;
	}

	// Runs a frame for each i, pressing what press says before it.
	private static void Times(this int count, Action<int> press)
	{
		for(int i = 0; i < count; i++)
		{
			press(i);
			Engine.Step();
		}
	}

	private static string status()
	{
		GameController game = GameController.instance;
		// Invariant culture keeps a point as the decimal separator in every printed number.
		string text = string.Format(CultureInfo.InvariantCulture, "{0} | {1} | transition {2}", Engine.scene, game.getCurrentLevelName(), Scenes.transition.getState());
		if(Scenes.player)
		{
			Vector3 p = Scenes.player.transform.position;
			text += string.Format(CultureInfo.InvariantCulture, " | player {0} {1} at ({2:F2}, {3:F2}) rotation {4:F0} | doves {5}/{6} in level, {7}/{8} in game",
				Scenes.player.getState(), Scenes.player.getCurrentAnimation(), p.x, p.y, Scenes.player.rigidbody2D.rotation,
				game.doveCollectedInLevel, game.totalDoveInLevel, game.totalDoveCollected, game.totalDoveInGame);
		}
		if(Scenes.endText && Scenes.endText.enabled)
		{
			text += " | shows " + Scenes.endText.text;
		}
		return text;
	}
}
