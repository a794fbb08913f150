// Stand-in for Unity's JsonUtility (UnityEngine): ToJson writes the fields Unity serializes (public or [SerializeField], not static or [NonSerialized]) of an object as JSON.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null)
			{
				return "";
			}
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					write_object(writer, obj, 0);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static bool is_serialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		private static void write_object(Utf8JsonWriter writer, object obj, int depth)
		{
			writer.WriteStartObject();
			// Unity stops nesting plain classes after a few levels; so does this.
			if (depth < 10)
			{
				Type type = obj.GetType();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				Type[] chain = hierarchy(type);
				foreach (Type level in chain)
				{
					foreach (FieldInfo field in level.GetFields(flags))
					{
						if (!is_serialized(field) || !can_write(field.FieldType))
						{
							continue;
						}
						writer.WritePropertyName(field.Name);
						write_value(writer, field.GetValue(obj), field.FieldType, depth);
					}
				}
			}
			writer.WriteEndObject();
		}

		// Base classes first, as Unity orders the fields.
		private static Type[] hierarchy(Type type)
		{
			int count = 0;
			for (Type current = type; current != null && current != typeof(object) && current != typeof(Object); current = current.BaseType)
			{
				count++;
			}
			Type[] chain = new Type[count];
			Type level = type;
			for (int index = count - 1; index >= 0; index--)
			{
				chain[index] = level;
				level = level.BaseType;
			}
			return chain;
		}

		private static bool can_write(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray)
			{
				// Each level is checked on its own, so jagged arrays, lists of arrays and lists of
				// lists pass and get written here, while Unity leaves such nested containers out.
				return type.GetArrayRank() == 1 && can_write(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
			{
				return can_write(type.GetGenericArguments()[0]);
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(type);
		}

		private static void write_value(Utf8JsonWriter writer, object value, Type type, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				// A reference to an engine object is written as its instance id, 0 for none.
				writer.WriteStartObject();
				writer.WriteNumber("instanceID", (object)value == null ? 0 : value.GetHashCode());
				writer.WriteEndObject();
				return;
			}
			if (type.IsEnum)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
				return;
			}
			if (type == typeof(string))
			{
				writer.WriteStringValue((string)value ?? "");
				return;
			}
			if (type == typeof(bool))
			{
				writer.WriteBooleanValue((bool)value);
				return;
			}
			if (type == typeof(float))
			{
				// Utf8JsonWriter writes a whole float without a fraction, so 1f comes out as 1,
				// where Unity writes 1.0.
				writer.WriteNumberValue((float)value);
				return;
			}
			if (type == typeof(double))
			{
				writer.WriteNumberValue((double)value);
				return;
			}
			if (type == typeof(char))
			{
				writer.WriteNumberValue((char)value);
				return;
			}
			if (type.IsPrimitive)
			{
				if (type == typeof(ulong))
				{
					writer.WriteNumberValue((ulong)value);
				}
				else
				{
					writer.WriteNumberValue(Convert.ToInt64(value));
				}
				return;
			}
			if (type.IsArray || type.IsGenericType)
			{
				Type element_type = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				writer.WriteStartArray();
				if (value != null)
				{
					foreach (object element in (IEnumerable)value)
					{
						write_value(writer, element, element_type, depth + 1);
					}
				}
				writer.WriteEndArray();
				return;
			}
			if (value == null)
			{
				// Unity writes a plain class that is null as one with default fields.
				ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (constructor == null)
				{
					writer.WriteStartObject();
					writer.WriteEndObject();
					return;
				}
				value = constructor.Invoke(null);
			}
			write_object(writer, value, depth + 1);
		}
	}
}
