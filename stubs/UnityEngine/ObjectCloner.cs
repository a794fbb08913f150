// Stand-in for Unity's Instantiate (UnityEngine, internal): copies an object, or a GameObject's whole hierarchy with its components, through the fields Unity serializes; references inside the copied hierarchy point to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// Unity serializes plain classes nested this deep at most
		private const int MAX_DEPTH = 10;
		private static readonly Assembly s_engine_assembly = typeof(Object).Assembly;

		internal static Object instantiate(Object original, Transform parent, bool place_at, Vector3 position, Quaternion rotation)
		{
			if (!Object.is_alive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
			{
				source = ((Component)original).m_game_object;
			}
			if ((object)source == null)
			{
				Object copy = (Object)create(original.GetType());
				map[original] = copy;
				copy_fields(original, copy, map, 0);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			GameObject clone = clone_hierarchy(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					copy_fields(pair.Key, pair.Value, map, 0);
				}
			}
			clone.m_name = source.m_name + "(Clone)";
			if (place_at)
			{
				// The position and rotation are written as local values before the copy is placed,
				// so under a parent they are taken relative to that parent. This differs from
				// Unity, whose Instantiate with a position and rotation places the copy at them in
				// world space.
				clone.m_transform.m_local_position = position;
				clone.m_transform.m_local_rotation = rotation;
			}
			PlayerLoop.place_clone(clone, parent);
			return (Object)map[original];
		}

		private static object create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		// the objects and components of the hierarchy, not yet in any scene, so that no script runs before all fields are copied
		private static GameObject clone_hierarchy(GameObject source, Transform clone_parent, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.m_name, false);
			clone.m_active_self = source.m_active_self;
			clone.m_tag = source.m_tag;
			clone.m_layer = source.m_layer;
			Transform transform = clone.m_transform;
			transform.m_local_position = source.m_transform.m_local_position;
			transform.m_local_rotation = source.m_transform.m_local_rotation;
			transform.m_local_scale = source.m_transform.m_local_scale;
			map[source] = clone;
			map[source.m_transform] = transform;
			if ((object)clone_parent != null)
			{
				transform.m_parent = clone_parent;
				clone_parent.m_children.Add(transform);
			}
			foreach (Component component in source.m_components)
			{
				if (component is Transform || component.m_destroyed)
				{
					continue;
				}
				Component copy = (Component)create(component.GetType());
				clone.attach(copy);
				if (component is Behaviour)
				{
					((Behaviour)copy).m_enabled = ((Behaviour)component).m_enabled;
				}
				map[component] = copy;
				PlayerLoop.on_component_added(copy);
			}
			foreach (Transform child in source.m_transform.m_children)
			{
				clone_hierarchy(child.m_game_object, transform, map);
			}
			return clone;
		}

		private static bool is_core_type(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
				|| type == typeof(Transform) || type == typeof(GameObject) || type == typeof(ScriptableObject);
		}

		private static void copy_fields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				if (is_core_type(type))
				{
					continue;
				}
				bool engine = type.Assembly == s_engine_assembly;
				foreach (FieldInfo field in type.GetFields(FIELDS))
				{
					// an engine part's own state is copied too, except its runtime-only helpers (events, dictionaries, sets...)
					if (engine ? !field.FieldType.IsValueType && !is_serializable_type(field.FieldType, true) : !is_serialized(field))
					{
						continue;
					}
					field.SetValue(target, copy_value(field.GetValue(source), map, depth));
				}
			}
		}

		// Unity's rule: public or [SerializeField], not static, const, readonly or [NonSerialized], of a type it serializes
		private static bool is_serialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
			{
				return false;
			}
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return is_serializable_type(field.FieldType, true);
		}

		private static bool is_serializable_type(Type type, bool allow_collection)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray)
			{
				return allow_collection && type.GetArrayRank() == 1 && is_serializable_type(type.GetElementType(), false);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allow_collection && is_serializable_type(type.GetGenericArguments()[0], false);
			}
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsPointer)
			{
				return false;
			}
			if (type.Assembly == typeof(object).Assembly)
			{
				return false;
			}
			if (type.Assembly == s_engine_assembly)
			{
				return !typeof(YieldInstruction).IsAssignableFrom(type);
			}
			return type.IsSerializable;
		}

		private static object copy_value(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object unity_object = value as Object;
			if ((object)unity_object != null)
			{
				object mapped;
				return map.TryGetValue(unity_object, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					return array.Clone();
				}
				Array array_copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int index = 0; index < array.Length; index++)
				{
					array_copy.SetValue(copy_value(array.GetValue(index), map, depth), index);
				}
				return array_copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList list_copy = (IList)Activator.CreateInstance(type, list.Count);
				foreach (object item in list)
				{
					list_copy.Add(copy_value(item, map, depth));
				}
				return list_copy;
			}
			if (type.Assembly == typeof(object).Assembly || depth >= MAX_DEPTH)
			{
				return value;
			}
			bool engine_value = type.Assembly == s_engine_assembly;
			if (engine_value ? type.IsValueType : !type.IsSerializable)
			{
				// an engine value is copied by the boxing; a game class Unity does not serialize is shared
				return value;
			}
			object copy = create(type);
			copy_fields(value, copy, map, depth + 1);
			return copy;
		}
	}
}
