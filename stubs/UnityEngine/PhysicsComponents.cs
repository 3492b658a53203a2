// Stand-in for the Unity engine (UnityEngine): rigidbodies and colliders as inert holders (no physics
// simulation runs; Physics.Raycast answers from what the host feeds it).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		/// <summary>No simulation steps, so forces move nothing.</summary>
		public void AddForce(Vector3 force) { }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { }
		/// <summary>A sleeping body is at rest.</summary>
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>World box of the collider; empty when disabled, as in Unity.</summary>
		public Bounds bounds { get { return enabled ? LocalBounds().Transformed(transform.LocalToWorld) : new Bounds(); } }

		internal virtual Bounds LocalBounds() { return new Bounds(); }
	}

	public class BoxCollider : Collider
	{
		internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); }
	}
}
