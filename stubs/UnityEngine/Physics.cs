// Stand-in for the Unity engine's physics: colliders as boxes and circles, Physics.Raycast against boxes, and a
// contact step run once a frame that sends OnCollisionEnter/Exit (3D boxes, one side with a non-kinematic
// Rigidbody) and OnTriggerEnter2D/Exit2D (2D colliders, one side a trigger, one side with a Rigidbody2D; colliders of
// the same Rigidbody2D never touch).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	/// <summary>A box of size around center, in the object's local space.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity); }

		/// <summary>Finds the nearest enabled BoxCollider on an active object that the ray enters.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float best = maxDistance;
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					if (!box.enabled) continue;
					Transform t = box.transform;
					Vector3 o = t.InverseTransformPoint(origin);
					Vector3 d = t.InverseTransformPoint(origin + direction) - o;
					Vector3 min = box.center - box.size / 2f, max = box.center + box.size / 2f;
					float near = 0f, far = float.MaxValue;
					if (!Slab(o.x, d.x, min.x, max.x, ref near, ref far) || !Slab(o.y, d.y, min.y, max.y, ref near, ref far) || !Slab(o.z, d.z, min.z, max.z, ref near, ref far)) continue;
					Vector3 point = t.TransformPoint(o + d * near);
					float distance = Vector3.Distance(origin, point);
					if (distance > best) continue;
					best = distance;
					hit = new RaycastHit { collider = box, point = point, distance = distance };
				}
			}
			return hit.collider != null;
		}

		private static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (Mathf.Abs(d) < 1E-06f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
			near = Mathf.Max(near, t1);
			far = Mathf.Min(far, t2);
			return near <= far;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class Collision
	{
		internal Collision(Collider collider) { this.collider = collider; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset = Vector2.zero;
		public Vector2 size = Vector2.one;
	}

	public class CircleCollider2D : Collider2D
	{
		public Vector2 offset = Vector2.zero;
		public float radius = 0.5f;
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2 offset = Vector2.zero;
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
	}

	internal static class Contacts
	{
		private static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();

		internal static void Step()
		{
			List<BoxCollider> boxes = new List<BoxCollider>();
			List<Collider2D> shapes = new List<Collider2D>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (BoxCollider b in go.GetComponents<BoxCollider>()) if (b.enabled) boxes.Add(b);
				foreach (Collider2D c in go.GetComponents<Collider2D>()) if (c.enabled) shapes.Add(c);
			}
			HashSet<(Component, Component)> now = new HashSet<(Component, Component)>();
			for (int i = 0; i < boxes.Count; i++)
			{
				for (int j = i + 1; j < boxes.Count; j++)
				{
					if (Moving(boxes[i]) || Moving(boxes[j])) { if (Overlap(boxes[i], boxes[j])) now.Add((boxes[i], boxes[j])); }
				}
			}
			for (int i = 0; i < shapes.Count; i++)
			{
				for (int j = i + 1; j < shapes.Count; j++)
				{
					Collider2D a = shapes[i], b = shapes[j];
					// Colliders of one Rigidbody2D never touch each other.
					Rigidbody2D ra = a.GetComponentInParent<Rigidbody2D>(), rb = b.GetComponentInParent<Rigidbody2D>();
					if (!(a.isTrigger || b.isTrigger) || ra == rb) continue;
					if (Overlap2D(a, b)) now.Add((a, b));
				}
			}
			HashSet<(Component, Component)> before = touching;
			touching = now;
			foreach ((Component, Component) pair in now) if (!before.Contains(pair)) Send(pair, true);
			foreach ((Component, Component) pair in before) if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed) Send(pair, false);
		}

		internal static void Clear() { touching.Clear(); }

		private static void Send((Component, Component) pair, bool enter)
		{
			if (pair.Item1 is Collider a && pair.Item2 is Collider b)
			{
				string message = enter ? "OnCollisionEnter" : "OnCollisionExit";
				SendTo(a.gameObject, message, new Collision(b));
				SendTo(b.gameObject, message, new Collision(a));
			}
			else
			{
				string message = enter ? "OnTriggerEnter2D" : "OnTriggerExit2D";
				SendTo(pair.Item1.gameObject, message, pair.Item2);
				SendTo(pair.Item2.gameObject, message, pair.Item1);
			}
		}

		private static void SendTo(GameObject go, string message, object argument)
		{
			foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) if (m.isActiveAndEnabled) Messages.Send(m, message, argument);
		}

		private static bool Moving(BoxCollider box)
		{
			Rigidbody body = box.GetComponent<Rigidbody>();
			return body != null && !body.isKinematic;
		}

		private static void Bounds(BoxCollider box, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = box.center + Vector3.Scale(box.size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = box.transform.TransformPoint(corner);
				min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
				max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
			}
		}

		private static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Bounds(a, out Vector3 amin, out Vector3 amax);
			Bounds(b, out Vector3 bmin, out Vector3 bmax);
			return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
		}

		// Circles are compared as circles; a box (unless both are boxes) or a polygon counts as the circle around it.
		private static bool Overlap2D(Collider2D a, Collider2D b)
		{
			Radius(a, out Vector2 ca, out float ra);
			Radius(b, out Vector2 cb, out float rb);
			if (a is BoxCollider2D ba && b is BoxCollider2D bb)
			{
				Vector2 sa = Vector2.Scale(ba.size, a.transform.lossyScale) / 2f, sb = Vector2.Scale(bb.size, b.transform.lossyScale) / 2f;
				return Mathf.Abs(ca.x - cb.x) < Mathf.Abs(sa.x) + Mathf.Abs(sb.x) && Mathf.Abs(ca.y - cb.y) < Mathf.Abs(sa.y) + Mathf.Abs(sb.y);
			}
			return Vector2.Distance(ca, cb) < ra + rb;
		}

		private static void Radius(Collider2D c, out Vector2 center, out float radius)
		{
			Vector3 scale = c.transform.lossyScale;
			if (c is CircleCollider2D circle)
			{
				center = c.transform.TransformPoint(circle.offset);
				radius = circle.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
			}
			else if (c is PolygonCollider2D polygon)
			{
				center = c.transform.TransformPoint(polygon.offset);
				radius = 0f;
				foreach (Vector2 p in polygon.points) radius = Mathf.Max(radius, Vector2.Scale(p, scale).magnitude);
			}
			else
			{
				BoxCollider2D box = (BoxCollider2D)c;
				center = c.transform.TransformPoint(box.offset);
				radius = Vector2.Scale(box.size, scale).magnitude / 2f;
			}
		}
	}
}
