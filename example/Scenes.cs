// The host's part: builds each scene's objects in code and wires the scripts' public fields, as
// the game's scenes and prefabs would. Sprites are blank placeholders.
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	// The running scene's scripts, for the host to drive and show.
	public static TransitionController transition;
	public static IntroController intro;
	public static LevelController level;
	public static PlayerController player;
	public static GUIText endText;

	/// <summary>
	/// Each builder runs inside Engine.LoadScene while Awake is held back, so every field wired
	/// here is set before any script's Awake. The static fields are not cleared between scenes:
	/// they keep pointing at destroyed objects, which Object's bool conversion treats as false.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Intro", () => intro = script<IntroController>());
		Engine.RegisterScene("Splash", () => script<SplashController>());
		Engine.RegisterScene("TitleScreen", () => script<TitleScreenController>());
		Engine.RegisterScene("Level", buildLevel);
		Engine.RegisterScene("EndScreen", () =>
		{
			EndScreenController end = script<EndScreenController>();
			endText = end.gameObject.AddComponent<GUIText>();
		});
	}

	// Every scene: the camera with the transition, the game controller and the scene's controller.
	private static T script<T>() where T : MonoBehaviour
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>().orthographicSize = 1.2f;
		camera.transform.position = new Vector3(0, 0, -1);
		transition = camera.AddComponent<TransitionController>();
		transition.camera = camera;
		// Prefabs stay out of the scene and run only through their copies.
		transition.transitionTilePrefab = prefab("transitionTile", 0);
		transition.levelTextSprites = new GameObject[8];
		// Eight titles, one per level: i = 0 gives levelTitle1, the name SceneTests finds the
		// first level's title by.
		for(int i = 0; i < 8; i++)
		{
			transition.levelTextSprites[i] = prefab("levelTitle" + (i + 1), 0);
		}
		fill(transition);

		// A new GameController comes with every scene, even when one is kept from an earlier
		// scene; SceneTests expects a single one to remain after a frame.
		new GameObject("GameController").AddComponent<GameController>();

		T controller = new GameObject(typeof(T).Name).AddComponent<T>();
		// GetField gives null for a controller without a public transition field, and then the
		// assignment is skipped.
		typeof(T).GetField("transition")?.SetValue(controller, transition);
		return controller;
	}

	private static void buildLevel()
	{
		level = script<LevelController>();
		// The camera follower shares the Main Camera object with the transition.
		level.camera = level.transition.camera.AddComponent<CameraController>();

		GameObject bird = new GameObject("Player") { layer = 8 };
		bird.AddComponent<Rigidbody2D>();
		bird.AddComponent<SpriteRenderer>();
		bird.AddComponent<Collider2D>();
		player = fill(bird.AddComponent<PlayerController>());
		level.player = level.camera.player = player;
		player.level = level;
		player.colliders = new GameObject[] { bird };
		// Speeds are the drift per frame: 0.004 upward gives the 0.024 rise over six frames that
		// SceneTests checks.
		player.sleepParticle = particle("sleepParticle", new Vector3(0.004f, 0, 0));
		player.movingSleepParticle = particle("movingSleepParticle", new Vector3(0, 0.004f, 0));
		// With inScene the shadow and smack are running objects in the scene, not prefabs that
		// would run only as copies.
		player.shadow = fill(prefab("PlayerShadow", 0, true).AddComponent<ShadowController>());
		player.shadow.player = player;
		player.smack = fill(prefab("Smack", 0, true).AddComponent<SmackController>());

		StartController start = fill(prefab("start", 0).AddComponent<StartController>());
		start.leftKeyPrefab = prefab("leftKey", 0);
		start.rightKeyPrefab = prefab("rightKey", 0);
		// The bodies on the key prefabs are copied with them, so the keys get velocities they can
		// fly apart with.
		start.leftKeyPrefab.AddComponent<Rigidbody2D>();
		start.rightKeyPrefab.AddComponent<Rigidbody2D>();

		GameObject dove = prefab("dove", 0);
		// A gravity scale of 0 keeps the engine's step from making doves fall.
		dove.AddComponent<Rigidbody2D>().gravityScale = 0;
		dove.AddComponent<Collider2D>();
		fill(dove.AddComponent<BirdController>()).shadowPrefab = prefab("doveShadow", 0);

		GameObject wall = prefab("wall", 13);
		wall.AddComponent<Collider2D>();
		GameObject finish = prefab("finish", 0);
		finish.tag = "Finish";
		finish.AddComponent<Collider2D>();

		// Tile names in a level's xml are matched against these; a name not here, such as unknown
		// in RuleTests, is logged as not found.
		level.tilePrefabs = new GameObject[] { start.gameObject, dove, wall, finish, prefab("background_clouds_1", 11), prefab("furniture1", 12) };
	}

	// An object with a blank sprite: a prefab, or one in the scene.
	private static GameObject prefab(string name, int layer, bool inScene = false)
	{
		GameObject o = inScene ? new GameObject(name) : Engine.Prefab(name);
		o.layer = layer;
		o.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
		return o;
	}

	private static GameObject particle(string name, Vector3 speed)
	{
		SleepParticleController particle = fill(prefab(name, 10).AddComponent<SleepParticleController>());
		particle.framesPerSecond = 12;
		particle.speed = speed;
		return particle.gameObject;
	}

	// Each animation of the script gets four blank frames.
	private static T fill<T>(T script) where T : MonoBehaviour
	{
		foreach(FieldInfo field in typeof(T).GetFields())
		{
			if(field.FieldType == typeof(Sprite[]))
			{
				Sprite[] frames = new Sprite[4];
				for(int i = 0; i < frames.Length; i++)
				{
					frames[i] = new Sprite { name = field.Name + i };
				}
				field.SetValue(script, frames);
			}
		}
		return script;
	}
}
