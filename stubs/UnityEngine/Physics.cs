// Stand-in for the Unity engine (UnityEngine), which can't be had here: physics' plain stand-in with no
// collision world. Rigidbodies integrate their forces, velocity and gravity each fixed step; trigger and
// collision messages come from the host (Engine.fixedStep); sweeps hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public float mass = 1;
		Vector3 force;

		public void AddForce(Vector3 f) { force += f; }
		public bool IsSleeping() { return false; }
		public void WakeUp() { }
		public bool SweepTest(Vector3 direction, out RaycastHit hit, float distance) {
			hit = new RaycastHit();
			return false;
		}

		internal void Integrate(float dt) {
			velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			force = Vector3.zero;
			transform.position += velocity * dt;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static void IgnoreCollision(Collider a, Collider b) { }

		// the colliders of active objects whose positions lie in the sphere
		public static Collider[] OverlapSphere(Vector3 center, float radius) {
			List<Collider> found = new List<Collider>();
			foreach (GameObject go in Engine.objects) {
				if (!go.activeInHierarchy || Vector3.Distance(go.transform.position, center) > radius) continue;
				foreach (Component c in go.components)
					if (c is Collider && !c.destroyed) found.Add((Collider)c);
			}
			return found.ToArray();
		}
	}
}
