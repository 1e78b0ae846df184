// Stand-in for Unity's 2D physics: bodies that the engine moves each frame. It detects no
// contacts: the host reports them (Engine.Collide, Engine.Trigger). Not Unity.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1;
		internal float angularVelocity;

		// Kept as set; the transform's eulerAngles.z shows it.
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, value); }
		}

		// Applied over one step, to a body of mass 1.
		public void AddForce(Vector2 force)
		{
			velocity += force * Engine.step;
		}

		public void AddTorque(float torque)
		{
			angularVelocity += torque * Engine.step;
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public class Collision2D
	{
		public ContactPoint2D[] contacts;
	}

	public static class Physics2D
	{
		// Nothing to do: the host, not the stand-in, reports contacts.
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
		}
	}
}
