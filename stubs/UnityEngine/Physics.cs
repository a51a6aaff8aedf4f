// Stand-in for the Unity engine (UnityEngine): physics. There is no physics simulation: queries find
// nothing, colliders hold their values, CharacterController.Move moves the transform.
namespace UnityEngine
{
	public class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask) { return new RaycastHit[0]; }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;

		internal Collider() { }

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
	}

	public sealed class BoxCollider : Collider
	{
		Vector3 m_Center, m_Size = Vector3.one;

		BoxCollider() { }

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
	}

	public sealed class MeshCollider : Collider
	{
		Mesh m_SharedMesh;

		MeshCollider() { }

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
	}

	public class CharacterController : Collider
	{
		Vector3 m_Center;
		float m_Height = 2f, m_Radius = 0.5f, m_StepOffset = 0.3f;

		CharacterController() { }

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float stepOffset { get { return m_StepOffset; } set { m_StepOffset = value; } }

		// Touching ground during the last Move: with no colliders there is no ground.
		public bool isGrounded { get { return false; } }

		public void Move(Vector3 motion) { transform.position = transform.position + motion; }
	}

	public class ControllerColliderHit
	{
		ControllerColliderHit() { }
	}

	public sealed class Rigidbody : Component
	{
		Rigidbody() { }
	}

	public class Collider2D : Behaviour
	{
		internal Collider2D() { }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		Vector2 m_Offset, m_Size = new Vector2(1f, 1f);

		BoxCollider2D() { }

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
	}
}
