// Stand-in for UnityEngine.Physics: the plain physics step the frame loop calls once per fixed step.
// Bodies integrate forces, gravity and velocity; colliders are axis-aligned boxes; a body is pushed out of
// solid colliders that don't move (no body, or a body frozen in place); overlaps send the trigger and
// collision messages to the scripts of both objects, filtered by the layer collision matrix.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		// The project's own setting (its ProjectSettings are not in the checkout): strong enough that a 19 u/s jump
		// rises about 3.6 u, in line with the 3.5 u fall that makes a character roll.
		public static Vector3 gravity = new Vector3(0f, -50f, 0f);
		static readonly HashSet<int> ignored = new HashSet<int>();
		static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		static Physics()
		{
			Reset();
		}

		// The project's collision matrix: sensors on "Level Only" meet only "Level", sensors on "Player Only" only "Player".
		internal static void Reset()
		{
			ignored.Clear();
			triggers.Clear();
			contacts.Clear();
			for (int layer = 0; layer < 32; layer++)
			{
				IgnoreLayerCollision(LayerMask.NameToLayer("Level Only"), layer, layer != LayerMask.NameToLayer("Level"));
				IgnoreLayerCollision(LayerMask.NameToLayer("Player Only"), layer, layer != LayerMask.NameToLayer("Player"));
			}
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			// There is no range check here, unlike Unity, which reports an error for layers
			// outside 0 to 31; for example, layers -1 and 5 give the key -1 * 32 + 5 = -27 and are
			// stored.
			int key = Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2);
			if (ignore)
			{
				ignored.Add(key);
			}
			else
			{
				ignored.Remove(key);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return ignored.Contains(Mathf.Min(layer1, layer2) * 32 + Mathf.Max(layer1, layer2));
		}

		internal static Rigidbody AttachedBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}

		static bool Moves(Rigidbody body)
		{
			return body != null && (body.constraints & RigidbodyConstraints.FreezePosition) != RigidbodyConstraints.FreezePosition;
		}

		static bool Overlap(Bounds a, Bounds b, float margin)
		{
			return a.min.x < b.max.x + margin && b.min.x < a.max.x + margin && a.min.y < b.max.y + margin && b.min.y < a.max.y + margin && a.min.z < b.max.z + margin && b.min.z < a.max.z + margin;
		}

		internal static void Step(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject g in GameObject.scene.ToArray())
			{
				if (g.activeInHierarchy && !g.destroyed)
				{
					foreach (Component c in g.components)
					{
						if (c is Collider && ((Collider)c).enabled)
						{
							colliders.Add((Collider)c);
						}
						else if (c is Rigidbody)
						{
							bodies.Add((Rigidbody)c);
						}
					}
				}
			}
			Dictionary<Collider, Rigidbody> attached = new Dictionary<Collider, Rigidbody>();
			Dictionary<Collider, Bounds> fixedBounds = new Dictionary<Collider, Bounds>();
			foreach (Collider c in colliders)
			{
				attached[c] = AttachedBody(c);
				if (!c.isTrigger && !Moves(attached[c]))
				{
					fixedBounds[c] = c.bounds;
				}
			}
			foreach (Rigidbody body in bodies)
			{
				Move(body, dt, colliders, attached, fixedBounds);
			}
			Bounds[] boxes = colliders.ConvertAll(c => c.bounds).ToArray();
			HashSet<(Collider, Collider)> nowTriggers = new HashSet<(Collider, Collider)>();
			HashSet<(Collider, Collider)> nowContacts = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = attached[a], rb = attached[b];
					if ((ra == null && rb == null) || ra == rb || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					if (Overlap(boxes[i], boxes[j], trigger ? 0f : 0.01f))
					{
						(trigger ? nowTriggers : nowContacts).Add((a, b));
					}
				}
			}
			Dispatch(triggers, nowTriggers, "OnTrigger", false);
			Dispatch(contacts, nowContacts, "OnCollision", true);
			triggers = nowTriggers;
			contacts = nowContacts;
		}

		static void Move(Rigidbody body, float dt, List<Collider> colliders, Dictionary<Collider, Rigidbody> attached, Dictionary<Collider, Bounds> fixedBounds)
		{
			RigidbodyConstraints frozen = body.constraints;
			if (body.sleeping || (frozen & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition)
			{
				body.force = Vector3.zero;
				return;
			}
			Vector3 v = body.velocity + body.force * (dt / body.mass) + (body.useGravity ? gravity * dt : Vector3.zero);
			body.force = Vector3.zero;
			v *= Mathf.Clamp01(1f - body.drag * dt);
			v = new Vector3((frozen & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : v.x, (frozen & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : v.y, (frozen & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : v.z);
			Transform t = body.transform;
			t.position += v * dt;
			// Rotation stops here only when all three rotation axes are frozen, unlike Unity,
			// which also honours FreezeRotationX, Y or Z alone.
			if ((frozen & RigidbodyConstraints.FreezeRotation) != RigidbodyConstraints.FreezeRotation && body.angularVelocity != Vector3.zero)
			{
				t.rotation = Quaternion.Euler(body.angularVelocity * (dt * 57.29578f)) * t.rotation;
			}
			// Push the body's solid colliders out of unmoving solid colliders along the axis of least overlap.
			foreach (Collider own in colliders)
			{
				if (own.isTrigger || attached[own] != body)
				{
					continue;
				}
				// Only colliders that don't move are checked here, so two moving bodies pass
				// through each other, unlike Unity, which separates them.
				foreach (KeyValuePair<Collider, Bounds> other in fixedBounds)
				{
					if (attached[other.Key] == body || GetIgnoreLayerCollision(own.gameObject.layer, other.Key.gameObject.layer))
					{
						continue;
					}
					Bounds a = own.bounds, b = other.Value;
					if (!Overlap(a, b, 0f))
					{
						continue;
					}
					float best = float.MaxValue;
					int axis = -1;
					float push = 0f;
					for (int k = 0; k < 3; k++)
					{
						if ((frozen & (RigidbodyConstraints)(2 << k)) != 0)
						{
							continue;
						}
						float up = Axis(b.max, k) - Axis(a.min, k), down = Axis(a.max, k) - Axis(b.min, k);
						float d = up < down ? up : -down;
						if (Mathf.Abs(d) < best)
						{
							best = Mathf.Abs(d);
							axis = k;
							push = d;
						}
					}
					if (axis < 0)
					{
						continue;
					}
					t.position += WithAxis(Vector3.zero, axis, push);
					if (Axis(v, axis) * push < 0f)
					{
						// The larger bounciness always wins and friction is never applied here,
						// unlike Unity, which follows bounceCombine (Average by default) and
						// frictionCombine.
						v = WithAxis(v, axis, -Axis(v, axis) * Mathf.Max(own.material.bounciness, other.Key.material.bounciness));
					}
				}
			}
			body.velocity = v;
		}

		static float Axis(Vector3 v, int k)
		{
			return k == 0 ? v.x : k == 1 ? v.y : v.z;
		}

		static Vector3 WithAxis(Vector3 v, int k, float value)
		{
			return new Vector3(k == 0 ? value : v.x, k == 1 ? value : v.y, k == 2 ? value : v.z);
		}

		// Enter for new pairs, Stay for lasting ones, Exit for pairs that ended while both colliders still exist.
		static void Dispatch(HashSet<(Collider, Collider)> before, HashSet<(Collider, Collider)> now, string prefix, bool collision)
		{
			foreach ((Collider, Collider) pair in now)
			{
				Send(pair, prefix + (before.Contains(pair) ? "Stay" : "Enter"), collision);
			}
			foreach ((Collider, Collider) pair in before)
			{
				if (!now.Contains(pair) && pair.Item1 && pair.Item2)
				{
					Send(pair, prefix + "Exit", collision);
				}
			}
		}

		static void Send((Collider a, Collider b) pair, string message, bool collision)
		{
			if (pair.a && pair.b)
			{
				// Collision carries only gameObject here, unlike Unity, which also fills in
				// contact points, relative velocity, the collider and the rigidbody.
				pair.a.gameObject.SendMessage(message, collision ? (object)new Collision { gameObject = pair.b.gameObject } : pair.b, SendMessageOptions.DontRequireReceiver);
			}
			if (pair.a && pair.b)
			{
				pair.b.gameObject.SendMessage(message, collision ? (object)new Collision { gameObject = pair.a.gameObject } : pair.a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
