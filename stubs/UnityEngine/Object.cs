// Stand-in for Unity: objects, game objects and components, run by Engine. Not Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// False for null and for a destroyed object.
		public static implicit operator bool(Object o)
		{
			return o != null && !o.isDestroyed();
		}

		internal virtual bool isDestroyed()
		{
			return destroyed;
		}

		// A running copy of a game object (see Engine.Copy).
		public static Object Instantiate(Object original)
		{
			return Engine.Copy((GameObject)original);
		}

		public static void Destroy(Object o)
		{
			Destroy(o, 0);
		}

		// Taken out at the end of the frame, or once the seconds have passed.
		public static void Destroy(Object o, float seconds)
		{
			Engine.destroys.Add(((GameObject)o, Engine.clock + seconds));
		}

		public static void DontDestroyOnLoad(Object o)
		{
			((GameObject)o).kept = true;
		}
	}

	public class GameObject : Object
	{
		public int layer;
		public string tag = "Untagged";
		internal List<Component> components = new List<Component>();
		// A prefab is not in the scene: it runs only as a copy.
		internal bool prefab;
		internal bool kept;

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			this.prefab = prefab;
			transform = AddComponent<Transform>();
			if(!prefab)
			{
				Engine.objects.Add(this);
			}
		}

		public Transform transform { get; private set; }
		public Renderer renderer => get<Renderer>();
		public Rigidbody2D rigidbody2D => get<Rigidbody2D>();
		public Collider2D collider2D => get<Collider2D>();
		public Camera camera => get<Camera>();

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.Add(this, typeof(T));
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		private T get<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public Renderer renderer => gameObject.renderer;
		public Rigidbody2D rigidbody2D => gameObject.rigidbody2D;
		public Collider2D collider2D => gameObject.collider2D;

		internal override bool isDestroyed()
		{
			return destroyed || gameObject.destroyed;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	// Scripts: the engine calls their private messages by name.
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;
		private Vector3 worldPosition;
		private Transform parentTransform;
		private List<Transform> children = new List<Transform>();

		// World position; children move with it.
		public Vector3 position
		{
			get { return worldPosition; }
			set
			{
				Vector3 delta = value - worldPosition;
				worldPosition = value;
				foreach(Transform child in children)
				{
					child.position += delta;
				}
			}
		}

		// Setting it keeps the world position.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
	}
}
