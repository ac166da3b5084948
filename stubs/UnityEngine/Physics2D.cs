// Stand-in for Unity's 2D physics (Unity engine: Physics2D, Rigidbody2D, Collider2D, CircleCollider2D, BoxCollider2D,
// Collision2D, ContactPoint2D, RaycastHit2D, PhysicsMaterial2D, ForceMode2D, RigidbodyInterpolation2D, joints).
// The least that lets the game run: bodies move by velocity and gravity each fixed step; trigger and collision messages
// (Enter/Stay/Exit) fire while circle or box colliders overlap, and end when a collider is switched off with its
// GameObject; raycasts and overlap queries test those shapes.
// The least collision response: a dynamic body's circle overlapping a non-trigger collider is moved out along the contact
// normal and its velocity reflected, the normal part scaled by the materials' bounciness. Joints keep their settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

	public partial class PhysicsMaterial2D : Object
	{
		public float bounciness;
	}

	public partial class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public float inertia = 1f;
		public bool isKinematic;
		public RigidbodyInterpolation2D interpolation;

		public Vector2 position { get { return transform.position; } set { Transform t = transform; t.position = new Vector3(value.x, value.y, t.position.z); } }
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); }
		}

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (isKinematic || mass <= 0f) return;
			velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
		}
		public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
		public void AddTorque(float torque, ForceMode2D mode)
		{
			if (isKinematic || inertia <= 0f) return;
			angularVelocity += torque / inertia * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
		}

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += Physics2D.gravity * gravityScale * dt;
				angularVelocity *= 1f / (1f + angularDrag * dt);
			}
			if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
			if (angularVelocity != 0f) rotation += angularVelocity * dt;
		}
	}

	public partial class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
				{
					Rigidbody2D rb = t.m_gameObject.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal Vector2 Center { get { return transform.TransformPoint(offset); } }
		// Radius of a circle around Center that holds the shape.
		internal virtual float Reach { get { return 0f; } }

		internal bool OverlapPoint(Vector2 p) { return Distance(p) <= 0f; }
		// Signed distance from p to the shape (negative inside).
		internal virtual float Distance(Vector2 p) { return float.MaxValue; }
		// Closest point of the shape's outline to p.
		internal virtual Vector2 Closest(Vector2 p) { return Center; }
		// Distance along the ray to the shape, or -1.
		internal virtual float RayHit(Vector2 o, Vector2 d, out Vector2 normal) { normal = Vector2.zero; return -1f; }
	}

	public partial class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override float Reach { get { return WorldRadius; } }
		internal override float Distance(Vector2 p) { return (p - Center).magnitude - WorldRadius; }
		internal override Vector2 Closest(Vector2 p)
		{
			Vector2 d = p - Center;
			return Center + (d.sqrMagnitude > 0f ? d.normalized : Vector2.up) * WorldRadius;
		}
		internal override float RayHit(Vector2 o, Vector2 d, out Vector2 normal)
		{
			Vector2 c = Center, m = o - c;
			float r = WorldRadius, b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
			normal = Vector2.zero;
			if (cc <= 0f) return 0f;
			float disc = b * b - cc;
			if (b > 0f || disc < 0f) return -1f;
			float t = -b - (float)Math.Sqrt(disc);
			normal = (o + d * t - c).normalized;
			return t;
		}
	}

	public partial class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		// The box in its own frame: centre, unit axes and half extents in world units.
		void Frame(out Vector2 c, out Vector2 ax, out Vector2 ay, out Vector2 half)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			c = Center;
			ax = t.rotation * Vector3.right; ay = t.rotation * Vector3.up;
			half = new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) * 0.5f;
		}
		Vector2 Local(Vector2 p, out Vector2 half)
		{
			Frame(out Vector2 c, out Vector2 ax, out Vector2 ay, out half);
			Vector2 d = p - c;
			return new Vector2(Vector2.Dot(d, ax), Vector2.Dot(d, ay));
		}
		internal override float Reach { get { Vector3 s = transform.lossyScale; return new Vector2(size.x * s.x, size.y * s.y).magnitude * 0.5f; } }
		internal override float Distance(Vector2 p)
		{
			Vector2 l = Local(p, out Vector2 half);
			float dx = Math.Abs(l.x) - half.x, dy = Math.Abs(l.y) - half.y;
			Vector2 outside = new Vector2(Math.Max(dx, 0f), Math.Max(dy, 0f));
			return outside.magnitude + Math.Min(Math.Max(dx, dy), 0f);
		}
		internal override Vector2 Closest(Vector2 p)
		{
			Frame(out Vector2 c, out Vector2 ax, out Vector2 ay, out Vector2 half);
			Vector2 d = p - c;
			float lx = Mathf.Clamp(Vector2.Dot(d, ax), -half.x, half.x), ly = Mathf.Clamp(Vector2.Dot(d, ay), -half.y, half.y);
			if (Math.Abs(Vector2.Dot(d, ax)) < half.x && Math.Abs(Vector2.Dot(d, ay)) < half.y)
			{
				if (half.x - Math.Abs(lx) < half.y - Math.Abs(ly)) lx = Math.Sign(lx) * half.x; else ly = Math.Sign(ly) * half.y;
			}
			return c + ax * lx + ay * ly;
		}
		internal override float RayHit(Vector2 o, Vector2 d, out Vector2 normal)
		{
			Frame(out Vector2 c, out Vector2 ax, out Vector2 ay, out Vector2 half);
			Vector2 m = o - c;
			float[] lo = { Vector2.Dot(m, ax), Vector2.Dot(m, ay) }, ld = { Vector2.Dot(d, ax), Vector2.Dot(d, ay) }, h = { half.x, half.y };
			float tmin = 0f, tmax = float.MaxValue;
			int axis = -1;
			normal = Vector2.zero;
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(ld[i]) < 1e-8f) { if (Math.Abs(lo[i]) > h[i]) return -1f; continue; }
				float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return -1f;
			}
			if (axis >= 0) normal = (axis == 0 ? ax : ay) * -Math.Sign(ld[axis]);
			return tmin;
		}
	}

	public partial struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
	}

	public partial class Collision2D
	{
		public Collider2D collider;        // the other collider
		public Vector2 relativeVelocity;
		public ContactPoint2D[] contacts;
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public partial struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
	}

	public partial class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}

	public partial class AnchoredJoint2D : Joint2D
	{
		public Vector2 connectedAnchor;
	}

	public partial class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance = 1f;
	}

	public static partial class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		static readonly HashSet<(int, int)> s_ignoredLayers = new HashSet<(int, int)>();
		static Dictionary<(Collider2D, Collider2D), bool> s_touching = new Dictionary<(Collider2D, Collider2D), bool>();
		// Colliders switched off with their GameObject since the last step: they leave the physics world, so their contacts
		// end (their Exit is sent, as Unity's callbacksOnDisable does); switched on again (a pooled entity despawned and
		// spawned again), they enter anew.
		static readonly HashSet<Collider2D> s_switchedOff = new HashSet<Collider2D>();

		static Physics2D() { Engine.Resetting += () => { s_ignoredLayers.Clear(); s_touching.Clear(); s_switchedOff.Clear(); gravity = new Vector2(0f, -9.81f); }; }

		internal static void SwitchedOff(GameObject go)
		{
			foreach (Collider2D c in go.GetComponentsInChildren<Collider2D>(true)) s_switchedOff.Add(c);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			(int, int) key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) s_ignoredLayers.Add(key); else s_ignoredLayers.Remove(key);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }

		static List<Collider2D> Colliders(int layerMask)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Object o in Engine.LiveObjects(typeof(Collider2D), false))
			{
				Collider2D c = (Collider2D)o;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
			}
			return list;
		}

		#region Queries
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			Vector2 d = direction.normalized;
			float bestT = float.MaxValue;
			foreach (Collider2D c in Colliders(layerMask))
			{
				float t = c.RayHit(origin, d, out Vector2 n);
				if (t < 0f || t > distance || t >= bestT) continue;
				bestT = t;
				best = new RaycastHit2D { collider = c, point = origin + d * t, normal = n, distance = t };
			}
			return best;
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
		{
			int n = 0;
			foreach (Collider2D c in Colliders(layerMask))
			{
				if (n >= results.Length) break;
				if (c.Distance(point) <= radius) results[n++] = c;
			}
			return n;
		}

		// The collider under the pointer for OnMouse messages: the one nearest the camera (smallest z).
		internal static Collider2D PointerHit(Vector2 point)
		{
			Collider2D best = null;
			foreach (Collider2D c in Colliders(~0))
				if (c.OverlapPoint(point) && (best == null || c.transform.position.z < best.transform.position.z)) best = c;
			return best;
		}
		#endregion

		#region Step
		// One fixed step: the contacts of colliders switched off end, bodies move, then contacts are found, Enter/Stay/Exit
		// messages sent and collisions answered.
		internal static void Step(float dt)
		{
			foreach (KeyValuePair<(Collider2D, Collider2D), bool> kv in new List<KeyValuePair<(Collider2D, Collider2D), bool>>(s_touching))
			{
				if (!s_switchedOff.Contains(kv.Key.Item1) && !s_switchedOff.Contains(kv.Key.Item2)) continue;
				s_touching.Remove(kv.Key);
				Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit2D");
			}
			s_switchedOff.Clear();
			foreach (Object o in Engine.LiveObjects(typeof(Rigidbody2D), false))
			{
				Rigidbody2D rb = (Rigidbody2D)o;
				rb.Integrate(dt);
			}
			List<Collider2D> all = Colliders(~0);
			int count = all.Count;
			Rigidbody2D[] bodies = new Rigidbody2D[count];
			Vector2[] centres = new Vector2[count];
			float[] reach = new float[count];
			for (int i = 0; i < count; i++) { bodies[i] = all[i].attachedRigidbody; centres[i] = all[i].Center; reach[i] = all[i].Reach; }
			Dictionary<(Collider2D, Collider2D), bool> now = new Dictionary<(Collider2D, Collider2D), bool>();
			for (int i = 0; i < count; i++)
				for (int j = i + 1; j < count; j++)
				{
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = bodies[i], rbb = bodies[j];
					if ((ra == null && rbb == null) || ra == rbb || (centres[i] - centres[j]).magnitude > reach[i] + reach[j]) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rbb == null || rbb.isKinematic)) continue;
					if (!Overlap(a, b)) continue;
					(Collider2D, Collider2D) key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now[key] = trigger;
				}
			foreach (KeyValuePair<(Collider2D, Collider2D), bool> kv in now)
				Send(kv.Key.Item1, kv.Key.Item2, kv.Value, s_touching.ContainsKey(kv.Key) ? "Stay2D" : "Enter2D");
			foreach (KeyValuePair<(Collider2D, Collider2D), bool> kv in s_touching)
				if (!now.ContainsKey(kv.Key) && !kv.Key.Item1.m_destroyed && !kv.Key.Item2.m_destroyed) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit2D");
			s_touching = now;
			foreach (KeyValuePair<(Collider2D, Collider2D), bool> kv in now)
			{
				if (kv.Value) continue;
				Respond(kv.Key.Item1, kv.Key.Item2);
				Respond(kv.Key.Item2, kv.Key.Item1);
			}
		}

		// A dynamic body's circle in other is moved out along the normal; its velocity into other is reflected, scaled by the
		// bounciness of the two colliders' materials where one is set (the larger, as Unity's 2D physics combines them).
		static void Respond(Collider2D self, Collider2D other)
		{
			Rigidbody2D rb = self.attachedRigidbody;
			if (!(self is CircleCollider2D circle) || rb == null || rb.isKinematic || self.m_destroyed || other.m_destroyed || !self.enabled || !other.enabled) return;
			Vector2 c = circle.Center, p = other.Closest(c);
			float d = other.Distance(c);
			Vector2 n = d >= 0f ? c - p : p - c;
			if (n.sqrMagnitude == 0f) n = c - other.Center;
			n = n.sqrMagnitude > 0f ? n.normalized : Vector2.up;
			rb.position += n * (circle.WorldRadius - d);
			float into = Vector2.Dot(rb.velocity, n);
			PhysicsMaterial2D a = self.sharedMaterial, b = other.sharedMaterial;
			float bounce = a == null && b == null ? 1f : Math.Max(a != null ? a.bounciness : 0f, b != null ? b.bounciness : 0f);
			if (into < 0f) rb.velocity -= n * into * (1f + bounce);
		}

		static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D ca) return b.Distance(ca.Center) <= ca.WorldRadius;
			if (b is CircleCollider2D cb) return a.Distance(cb.Center) <= cb.WorldRadius;
			// Two boxes: a corner or the centre of one inside the other, or their outlines closer than zero.
			return a.Distance(b.Closest(a.Center)) <= 0f || b.Distance(a.Closest(b.Center)) <= 0f;
		}

		static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
		{
			if (trigger)
			{
				SendTo(a, "OnTrigger" + phase, b);
				SendTo(b, "OnTrigger" + phase, a);
				return;
			}
			SendTo(a, "OnCollision" + phase, MakeCollision(a, b));
			SendTo(b, "OnCollision" + phase, MakeCollision(b, a));
		}

		// To the collider's object and, if elsewhere, its rigidbody's object, like Unity.
		static void SendTo(Collider2D self, string message, object arg)
		{
			if (self.m_destroyed) return;
			Lifecycle.SendToObject(self.gameObject, message, arg);
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Lifecycle.SendToObject(rb.gameObject, message, arg);
		}

		static Collision2D MakeCollision(Collider2D self, Collider2D other)
		{
			Rigidbody2D rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			Vector2 point = other.Closest(self.Center);
			Vector2 n = self.Center - point;
			if (self.Distance(point) < 0f && other.Distance(self.Center) < 0f) n = self.Center - other.Center;
			n = n.sqrMagnitude > 0f ? n.normalized : Vector2.up;
			return new Collision2D
			{
				collider = other,
				relativeVelocity = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero),
				contacts = new[] { new ContactPoint2D { point = point, normal = n } },
			};
		}
		#endregion
	}
}
