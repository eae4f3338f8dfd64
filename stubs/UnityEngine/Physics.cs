// Stand-in for the Unity engine's physics: plain collider bounds, raycasts, trigger messages and rigidbody integration, so the project's scripts run outside the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		public abstract Bounds bounds { get; }
		public abstract bool Raycast(Ray ray, out RaycastHit hit, float maxDistance);

		internal Bounds WorldBounds(IEnumerable<Vector3> localPoints)
		{
			bool first = true;
			var b = new Bounds(transform.position, Vector3.zero);
			foreach (Vector3 p in localPoints)
			{
				Vector3 w = transform.TransformPoint(p);
				if (first)
					b = new Bounds(w, Vector3.zero);
				else
					b.Encapsulate(w);
				first = false;
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				var corners = new List<Vector3>();
				for (int i = 0; i < 8; i++)
					corners.Add(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
				return WorldBounds(corners);
			}
		}

		// Slab test in local space; the local ray parameter equals the world distance.
		public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axis = i;
				}
				tMax = Math.Min(tMax, t2);
			}
			if (axis < 0 || tMin > tMax || tMin < 0 || tMin > maxDistance)
				return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1 : 1;
			Vector3 scale = transform.lossyScale;
			hit.normal = (transform.rotation * new Vector3(n.x / scale.x, n.y / scale.y, n.z / scale.z)).normalized;
			hit.point = ray.GetPoint(tMin);
			hit.distance = tMin;
			hit.collider = this;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh m_mesh;

		public bool convex;

		public Mesh sharedMesh
		{
			get
			{
				if (m_mesh == null)
				{
					var filter = GetComponent<MeshFilter>();
					if (filter != null)
						m_mesh = filter.sharedMesh;
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}

		public override Bounds bounds
		{
			get { return WorldBounds(sharedMesh == null ? new Vector3[0] : sharedMesh.vertices); }
		}

		// Möller–Trumbore against every triangle in world space, both sides; the nearest hit wins.
		public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			// Back faces are hit as well and the convex flag is ignored, unlike Unity, whose
			// raycasts skip the back faces of mesh colliders by default.
			hit = new RaycastHit();
			Mesh mesh = sharedMesh;
			if (mesh == null)
				return false;
			Vector3[] v = mesh.vertices.Select(p => transform.TransformPoint(p)).ToArray();
			int[] tris = mesh.triangles;
			Vector3 dir = ray.direction;
			float best = float.PositiveInfinity;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
				Vector3 p = Vector3.Cross(dir, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f)
					continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0 || u > 1)
					continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(dir, q) / det;
				if (w < 0 || u + w > 1)
					continue;
				float t = Vector3.Dot(e2, q) / det;
				if (t < 0 || t > maxDistance || t >= best)
					continue;
				best = t;
				Vector3 n = Vector3.Cross(e1, e2).normalized;
				hit.normal = Vector3.Dot(n, dir) > 0 ? -n : n;
			}
			if (float.IsPositiveInfinity(best))
				return false;
			hit.point = ray.GetPoint(best);
			hit.distance = best;
			hit.collider = this;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		internal Vector3 m_force, m_torque;

		public float mass = 1;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag = 0;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public Vector3 centerOfMass = Vector3.zero;

		public Vector3 worldCenterOfMass
		{
			get { return transform.TransformPoint(centerOfMass); }
		}

		public void AddForce(Vector3 force)
		{
			m_force += force;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			m_force += force;
			m_torque += Vector3.Cross(position - worldCenterOfMass, force);
		}

		public void AddTorque(Vector3 torque)
		{
			m_torque += torque;
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> s_pairs = new HashSet<(Collider, Collider)>();

		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>
		/// Bodies move only under forces, gravity and drag. Nothing collides or is pushed apart,
		/// unlike Unity, which resolves contacts between colliders.
		/// </summary>
		internal static void Simulate(float dt)
		{
			foreach (var body in Object.s_objects.OfType<Rigidbody>().Where(r => !r.m_destroyed && r.gameObject.activeInHierarchy).ToList())
			{
				if (!body.isKinematic)
					Integrate(body, dt);
				body.m_force = body.m_torque = Vector3.zero;
			}
			UpdateTriggers();
		}

		static void Integrate(Rigidbody body, float dt)
		{
			float m = body.mass;
			body.velocity += (body.m_force / m + (body.useGravity ? gravity : Vector3.zero)) * dt;
			body.velocity *= 1 / (1 + body.drag * dt);

			var col = body.GetComponent<Collider>();
			Vector3 s = col != null ? col.bounds.size : Vector3.one;
			// Inertia comes from a solid box the size of the collider's world bounds, or a unit
			// box without a collider, not from the collider shapes as in Unity.
			Vector3 inertia = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (m / 12);
			Vector3 w = body.angularVelocity;
			for (int i = 0; i < 3; i++)
				w[i] += body.m_torque[i] / Math.Max(inertia[i], 1e-4f) * dt;
			body.angularVelocity = w * (1 / (1 + body.angularDrag * dt));

			Transform t = body.transform;
			Vector3 com = body.worldCenterOfMass;
			Vector3 newCom = com + body.velocity * dt;
			Quaternion q = Quaternion.identity;
			float angle = body.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0)
				q = Quaternion.AngleAxis(angle, body.angularVelocity);
			Vector3 offset = t.position - com;
			t.rotation = q * t.rotation;
			t.position = newCom + q * offset;
		}

		static bool Live(Collider c)
		{
			return c != null && c.enabled && c.gameObject.activeInHierarchy;
		}

		static bool Has(HashSet<(Collider, Collider)> pairs, Collider a, Collider b)
		{
			return pairs.Contains((a, b)) || pairs.Contains((b, a));
		}

		/// <summary>
		/// Overlap is tested on world-aligned bounds rather than the collider shapes. Neither
		/// collider needs a rigidbody, and OnTriggerStay is never sent. All three differ from
		/// Unity.
		/// </summary>
		static void UpdateTriggers()
		{
			var cols = Object.s_objects.OfType<Collider>().Where(Live).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
						now.Add((a, b));
				}
			}
			var before = s_pairs;
			s_pairs = now;
			foreach (var p in before)
			{
				if (Live(p.Item1) && Live(p.Item2) && !Has(now, p.Item1, p.Item2))
					Notify(p.Item1, p.Item2, "OnTriggerExit");
			}
			foreach (var p in now)
			{
				if (!Has(before, p.Item1, p.Item2))
					Notify(p.Item1, p.Item2, "OnTriggerEnter");
			}
		}

		static void Notify(Collider a, Collider b, string message)
		{
			foreach (var behaviour in a.GetComponents<Behaviour>())
				Host.Send(behaviour, message, true, b);
			foreach (var behaviour in b.GetComponents<Behaviour>())
				Host.Send(behaviour, message, true, a);
		}
	}
}
