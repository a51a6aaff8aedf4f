// Stand-in for the Unity engine (UnityEngine): physics. There is no physics simulation: rays hit the
// mesh colliders (the voxel world's faces, as Unity's ray casts do, front faces only) and nothing
// else, other queries find nothing, colliders hold their values, CharacterController.Move moves the
// transform and stops a fall on a mesh collider below, which makes it grounded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
		}

		// The nearest hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			foreach (RaycastHit hit in hits)
			{
				if ((object)hitInfo.collider == null || hit.distance < hitInfo.distance)
					hitInfo = hit;
			}
			return hits.Length > 0;
		}

		// One hit, the nearest, on each enabled mesh collider of an active object in the layers.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.magnitude == 0f)
				return hits.ToArray();
			Vector3 dir = direction.normalized;
			MeshCollider.s_All.RemoveAll(c => c.m_Destroyed);
			foreach (MeshCollider c in MeshCollider.s_All)
			{
				GameObject go = c.gameObject;
				if (!c.enabled || c.sharedMesh == null || !go.IsActive || go.layer < 0 || (layermask & (1 << go.layer)) == 0)
					continue;
				// In the collider's space (the ray's parameter is the same in both).
				Vector3 o = c.transform.InverseTransformPoint(origin);
				float t = Nearest(c.sharedMesh, o, c.transform.InverseTransformPoint(origin + dir) - o, maxDistance);
				if (t >= 0f)
					hits.Add(new RaycastHit(c, t, origin + dir * t));
			}
			return hits.ToArray();
		}

		// The nearest front face the ray o + d*t (0 <= t <= max) crosses, or -1 (Moller-Trumbore; a
		// face is front when its corners turn clockwise as seen from the ray, as Unity winds them).
		static float Nearest(Mesh mesh, Vector3 o, Vector3 d, float max)
		{
			if (!Crosses(mesh.m_Bounds, o, d, max))
				return -1f;
			Vector3[] v = mesh.vertices;
			int[] tri = mesh.triangles;
			float best = -1f;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]];
				Vector3 e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
				Vector3 p = Cross(d, e2);
				float det = Dot(e1, p);
				if (det < 1e-8f)
					continue;
				Vector3 s = o - a;
				float u = Dot(s, p) / det;
				if (u < 0f || u > 1f)
					continue;
				Vector3 q = Cross(s, e1);
				float w = Dot(d, q) / det;
				if (w < 0f || u + w > 1f)
					continue;
				float t = Dot(e2, q) / det;
				if (t >= 0f && t <= max && (best < 0f || t < best))
					best = t;
			}
			return best;
		}

		// Whether the segment o + d*t (0 <= t <= max) meets the box (slab test).
		static bool Crosses(Bounds box, Vector3 o, Vector3 d, float max)
		{
			float near = 0f, far = max;
			float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z };
			float[] lo = { box.m_Center.x - box.size.x * 0.5f, box.m_Center.y - box.size.y * 0.5f, box.m_Center.z - box.size.z * 0.5f };
			float[] hi = { box.m_Center.x + box.size.x * 0.5f, box.m_Center.y + box.size.y * 0.5f, box.m_Center.z + box.size.z * 0.5f };
			for (int i = 0; i < 3; i++)
			{
				if (dir[i] == 0f)
				{
					if (origin[i] < lo[i] || origin[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
				near = System.Math.Max(near, System.Math.Min(t1, t2));
				far = System.Math.Min(far, System.Math.Max(t1, t2));
				if (near > far)
					return false;
			}
			return true;
		}

		static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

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
		internal static readonly List<MeshCollider> s_All = new List<MeshCollider>();
		Mesh m_SharedMesh;

		MeshCollider() { s_All.Add(this); }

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

		bool m_Grounded;

		// Touching ground during the last Move.
		public bool isGrounded { get { return m_Grounded; } }

		// A move down stops on the first mesh collider face under the foot (the bottom of the
		// capsule), as the controller's collision does; other moves pass through.
		public void Move(Vector3 motion)
		{
			Vector3 pos = transform.position + new Vector3(motion.x, 0f, motion.z);
			RaycastHit ground = new RaycastHit();
			float foot = m_Center.y - m_Height * 0.5f;
			m_Grounded = motion.y < 0f && Physics.Raycast(pos + new Vector3(0f, foot + 0.01f, 0f), new Vector3(0f, -1f, 0f), out ground, 0.01f - motion.y, ~0);
			transform.position = m_Grounded ? new Vector3(pos.x, ground.point.y - foot, pos.z) : pos + new Vector3(0f, motion.y, 0f);
		}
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
