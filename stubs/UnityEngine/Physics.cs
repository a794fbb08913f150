// Stand-in for Unity's Physics and RaycastHit (UnityEngine): gravity, raycasts against collider bounds, and trigger messages from overlapping bounds; the only collision response is that a falling body stops on a static collider below it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_collider;

		public Collider collider { get { return m_collider; } }
	}

	public static partial class Physics
	{
		// A pair of colliders, one of them a trigger, whose bounds overlapped in the last step.
		private struct TriggerPair : IEquatable<TriggerPair>
		{
			public Collider first;
			public Collider second;

			public bool Equals(TriggerPair other)
			{
				return ReferenceEquals(first, other.first) && ReferenceEquals(second, other.second);
			}

			public override bool Equals(object other)
			{
				return other is TriggerPair && Equals((TriggerPair)other);
			}

			public override int GetHashCode()
			{
				return HashCode.Combine(first.GetHashCode(), second.GetHashCode());
			}
		}

		private static HashSet<TriggerPair> s_touching = new HashSet<TriggerPair>();
		private static readonly Dictionary<(Type, string), MethodInfo> s_message_methods = new Dictionary<(Type, string), MethodInfo>();

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		// The nearest collider the ray enters within max_distance, among enabled colliders on active objects whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hit_info, float max_distance, int layer_mask)
		{
			hit_info = new RaycastHit();
			bool found = false;
			float nearest = max_distance;
			foreach (Collider collider in live_colliders())
			{
				if ((layer_mask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				float distance;
				if (!collider.bounds.IntersectRay(ray, out distance) || distance > nearest)
				{
					continue;
				}
				nearest = distance;
				found = true;
				hit_info.m_collider = collider;
			}
			return found;
		}

		// One fixed step: move the rigidbodies, then send OnTriggerEnter/Stay/Exit for overlapping pairs where one side is a trigger and one side has a Rigidbody.
		internal static void simulate(float dt)
		{
			// moving bodies turns no collider on or off, so one list serves the whole step
			List<Collider> colliders = live_colliders();
			foreach (Object found in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = (Rigidbody)found;
				if (body)
				{
					Vector3 before = body.transform.position;
					body.integrate(dt);
					if (body.transform.position.y < before.y)
					{
						rest_on_static_collider(body, before, colliders);
					}
				}
			}

			HashSet<TriggerPair> touching = new HashSet<TriggerPair>();
			List<TriggerPair> entered = new List<TriggerPair>();
			List<TriggerPair> stayed = new List<TriggerPair>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider a = colliders[i];
				Bounds a_bounds = a.bounds;
				Rigidbody a_body = a.attachedRigidbody;
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider b = colliders[j];
					if (!a.isTrigger && !b.isTrigger)
					{
						continue;
					}
					Rigidbody b_body = b.attachedRigidbody;
					if ((object)a_body == null && (object)b_body == null)
					{
						continue;
					}
					// Two colliders moving with the same body do not trigger each other.
					if ((object)a_body != null && ReferenceEquals(a_body, b_body))
					{
						continue;
					}
					if (!a_bounds.Intersects(b.bounds))
					{
						continue;
					}
					TriggerPair pair = ordered(a, b);
					touching.Add(pair);
					if (s_touching.Contains(pair))
					{
						stayed.Add(pair);
					}
					else
					{
						entered.Add(pair);
					}
				}
			}

			List<TriggerPair> exited = new List<TriggerPair>();
			foreach (TriggerPair pair in s_touching)
			{
				// A pair whose collider was destroyed, disabled or deactivated is dropped without a message, as Unity does.
				if (!touching.Contains(pair) && is_live(pair.first) && is_live(pair.second))
				{
					exited.Add(pair);
				}
			}
			s_touching = touching;

			foreach (TriggerPair pair in entered)
			{
				send_both(pair, "OnTriggerEnter");
			}
			foreach (TriggerPair pair in stayed)
			{
				send_both(pair, "OnTriggerStay");
			}
			foreach (TriggerPair pair in exited)
			{
				send_both(pair, "OnTriggerExit");
			}
		}

		// A body that fell into a static collider (one with no Rigidbody, not a trigger) that was below it stops on its top.
		private static void rest_on_static_collider(Rigidbody body, Vector3 before, List<Collider> colliders)
		{
			Collider own = body.GetComponent<Collider>();
			if (!is_live(own) || own.isTrigger)
			{
				return;
			}
			Bounds bounds = own.bounds;
			float fallen = before.y - body.transform.position.y;
			foreach (Collider other in colliders)
			{
				if (other.isTrigger || (object)other.attachedRigidbody != null || !bounds.Intersects(other.bounds))
				{
					continue;
				}
				float top = other.bounds.max.y;
				if (bounds.min.y + fallen >= top - 1e-4f)
				{
					body.transform.position = body.transform.position + new Vector3(0f, top - bounds.min.y, 0f);
					body.velocity = Vector3.zero;
					return;
				}
			}
		}

		private static TriggerPair ordered(Collider a, Collider b)
		{
			TriggerPair pair = new TriggerPair();
			bool a_first = a.GetHashCode() <= b.GetHashCode();
			pair.first = a_first ? a : b;
			pair.second = a_first ? b : a;
			return pair;
		}

		private static bool is_live(Collider collider)
		{
			return collider && collider.enabled && collider.gameObject.activeInHierarchy;
		}

		private static List<Collider> live_colliders()
		{
			List<Collider> result = new List<Collider>();
			foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider collider = (Collider)found;
				if (is_live(collider))
				{
					result.Add(collider);
				}
			}
			return result;
		}

		private static void send_both(TriggerPair pair, string message)
		{
			send_trigger(pair.first, pair.second, message);
			send_trigger(pair.second, pair.first, message);
		}

		// The message goes to the collider's object and, when another, to the object of its Rigidbody; disabled behaviours receive it too, as in Unity.
		private static void send_trigger(Collider receiver, Collider other, string message)
		{
			if (!is_live(receiver) || !other)
			{
				return;
			}
			send_to_object(receiver.gameObject, message, other);
			Rigidbody body = receiver.attachedRigidbody;
			if ((object)body != null && !ReferenceEquals(body.gameObject, receiver.gameObject))
			{
				send_to_object(body.gameObject, message, other);
			}
		}

		private static void send_to_object(GameObject target, string message, Collider other)
		{
			foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
			{
				if (!behaviour)
				{
					continue;
				}
				MethodInfo method = find_message(behaviour.GetType(), message);
				if (method == null)
				{
					continue;
				}
				try
				{
					method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { other });
				}
				catch (TargetInvocationException exception)
				{
					Debug.LogException(exception.InnerException ?? exception);
				}
			}
		}

		private static MethodInfo find_message(Type type, string message)
		{
			MethodInfo method;
			if (s_message_methods.TryGetValue((type, message), out method))
			{
				return method;
			}
			method = null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type current = type; current != null && method == null; current = current.BaseType)
			{
				foreach (MethodInfo candidate in current.GetMethods(flags))
				{
					if (candidate.Name != message)
					{
						continue;
					}
					ParameterInfo[] parameters = candidate.GetParameters();
					if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(Collider))))
					{
						method = candidate;
						break;
					}
				}
			}
			s_message_methods[(type, message)] = method;
			return method;
		}
	}
}
