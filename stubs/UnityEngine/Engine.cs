// Stand-in for Unity's host: runs the scenes headless, a frame at a time, for a host program that
// builds each scene's objects and feeds the input. No rendering, no sound, no contact detection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal const float step = 1.0f / 60;

		// The running scene's objects.
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static string scene { get; private set; }

		internal static double clock;
		internal static List<(GameObject obj, double due)> destroys = new List<(GameObject, double)>();
		private static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		private static List<MonoBehaviour> waking = new List<MonoBehaviour>();
		private static int holding;

		public static void RegisterScene(string name, Action build)
		{
			builders[name] = build;
		}

		// Every object not kept by DontDestroyOnLoad goes; the scene's builder makes the new ones.
		public static void LoadScene(string name)
		{
			Application.loading = null;
			foreach(GameObject o in objects.Where(o => !o.kept).ToList())
			{
				remove(o);
			}
			Time.timeSinceLevelLoad = 0;
			scene = name;
			holding++;
			builders[name]();
			holding--;
			wake();
		}

		public static GameObject Prefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void PressTouch(TouchPhase phase, Vector2 position)
		{
			Input.touchList.Add(new Touch { phase = phase, position = position });
		}

		public static void PressKey(KeyCode key, bool down)
		{
			Input.held.Add(key);
			if(down)
			{
				Input.pressed.Add(key);
			}
		}

		public static void PressMouse()
		{
			Input.click = true;
		}

		// The object hit something at point.
		public static void Collide(GameObject target, Vector2 point)
		{
			sendAll(target, "OnCollisionEnter2D", new Collision2D { contacts = new[] { new ContactPoint2D { point = point } } });
		}

		// The object entered the other's trigger.
		public static void Trigger(GameObject target, Collider2D other)
		{
			sendAll(target, "OnTriggerEnter2D", other);
		}

		private static void sendAll(GameObject target, string message, object arg)
		{
			foreach(MonoBehaviour b in target.GetComponents<MonoBehaviour>())
			{
				send(b, message, arg);
			}
		}

		// One frame: Start, FixedUpdate, the physics step, Update, destroys, a pending scene load.
		public static void Step()
		{
			List<MonoBehaviour> waiting;
			while((waiting = running().Where(b => !b.started).ToList()).Count > 0)
			{
				foreach(MonoBehaviour b in waiting)
				{
					b.started = true;
					send(b, "Start");
				}
			}
			foreach(MonoBehaviour b in running())
			{
				send(b, "FixedUpdate");
			}
			foreach(Rigidbody2D body in objects.ToList().Select(o => o.rigidbody2D).Where(r => r != null))
			{
				body.velocity += new Vector2(0, -9.81f) * body.gravityScale * step;
				body.transform.position += (Vector3)(body.velocity * step);
				body.rotation += body.angularVelocity * step;
			}
			foreach(MonoBehaviour b in running().Where(b => b.started))
			{
				send(b, "Update");
			}
			clock += step;
			Time.timeSinceLevelLoad += step;
			foreach(var d in destroys.Where(d => d.due <= clock).ToList())
			{
				destroys.Remove(d);
				remove(d.obj);
			}
			if(Application.loading != null)
			{
				LoadScene(Application.loading);
			}
			Input.touchList.Clear();
			Input.held.Clear();
			Input.pressed.Clear();
			Input.click = false;
		}

		internal static Component Add(GameObject o, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = o;
			o.components.Add(c);
			if(!o.prefab && c is MonoBehaviour b)
			{
				waking.Add(b);
				wake();
			}
			return c;
		}

		// New instances of the same components, public fields copied, private ones fresh; Awake at once.
		internal static GameObject Copy(GameObject original)
		{
			holding++;
			GameObject copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
			foreach(Component c in original.components)
			{
				Component target = c is Transform ? copy.transform : Add(copy, c.GetType());
				foreach(FieldInfo field in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					field.SetValue(target, field.GetValue(c));
				}
			}
			copy.transform.position = original.transform.position;
			holding--;
			wake();
			return copy;
		}

		// Awake for new scripts, once no scene build or copy is under way.
		private static void wake()
		{
			while(holding == 0 && waking.Count > 0)
			{
				MonoBehaviour b = waking[0];
				waking.RemoveAt(0);
				send(b, "Awake");
			}
		}

		private static void remove(GameObject o)
		{
			o.destroyed = true;
			objects.Remove(o);
		}

		private static List<MonoBehaviour> running()
		{
			return objects.ToList().SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(b => b.enabled).ToList();
		}

		private static void send(MonoBehaviour b, string message, params object[] args)
		{
			if(!messages.TryGetValue((b.GetType(), message), out MethodInfo method))
			{
				method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				messages[(b.GetType(), message)] = method;
			}
			method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public static class Time
	{
		// 0 at each scene load, one step more each frame.
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		internal static string loading;

		// The named scene replaces the current one at the end of the frame.
		public static void LoadLevel(string name)
		{
			loading = name;
		}
	}

	public enum ScreenOrientation
	{
		Unknown,
		LandscapeLeft,
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static ScreenOrientation orientation;
	}

	public enum TouchPhase
	{
		Began,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum KeyCode
	{
		LeftArrow,
		RightArrow,
	}

	// What the host pressed for this frame.
	public static class Input
	{
		internal static List<Touch> touchList = new List<Touch>();
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static bool click;

		public static Touch[] touches => touchList.ToArray();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && click;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
