// Plays the example's scenes for the tests, one test at a time (the engine's state is static).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static readonly Vector2 left = new Vector2(100, 360);
	public static readonly Vector2 right = new Vector2(1100, 360);

	// A fresh game: nothing is kept from another test.
	public static void Load(string scene)
	{
		Engine.objects.Clear();
		GameController.instance = null;
		Scenes.Register();
		Engine.LoadScene(scene);
	}

	public static void Frames(int count)
	{
		for(int i = 0; i < count; i++)
		{
			Engine.Step();
		}
	}

	public static List<GameObject> Find(string name)
	{
		return Engine.objects.Where(o => o.name == name).ToList();
	}

	// A touch on one side, begun and held for the frames.
	public static void Hold(Vector2 side, int frames)
	{
		for(int i = 0; i < frames; i++)
		{
			Engine.PressTouch(i == 0 ? TouchPhase.Began : TouchPhase.Stationary, side);
			Engine.Step();
		}
	}

	// The level's opening fade waited out, a tap, and the take-off waited out.
	public static PlayerController TakeOff()
	{
		Frames(45);
		Hold(right, 1);
		Frames(20);
		return Scenes.player;
	}
}
