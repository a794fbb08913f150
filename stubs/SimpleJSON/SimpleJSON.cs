// Stand-in for the SimpleJSON library (namespace SimpleJSON): a tree of JSON nodes, parsed with System.Text.Json's JsonDocument and written with its Utf8JsonWriter.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public enum JSONNodeType
	{
		Array,
		Object,
		String,
		Number,
		NullValue,
		Boolean,
	}

	public static class JSON
	{
		// null for an empty text; a text that is no JSON throws System.Text.Json's JsonException
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return null;
			}
			JsonDocumentOptions options = new JsonDocumentOptions();
			options.AllowTrailingCommas = true;
			options.CommentHandling = JsonCommentHandling.Skip;
			using (JsonDocument document = JsonDocument.Parse(text, options))
			{
				return JSONNode.from_element(document.RootElement);
			}
		}
	}

	public abstract class JSONNode
	{
		public abstract JSONNodeType Tag { get; }

		public bool IsBoolean { get { return Tag == JSONNodeType.Boolean; } }

		// a child by position or by key: null where there is none; a value has no children, so setting one on it does nothing
		public virtual JSONNode this[int index]
		{
			get { return null; }
			set { }
		}

		public virtual JSONNode this[string key]
		{
			get { return null; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		// the text of a value (a number in invariant culture, "true" or "false", "null"), "" for an array or an object
		public virtual string Value
		{
			get { return ""; }
		}

		public virtual double AsDouble
		{
			get
			{
				double result;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
			}
		}

		public int AsInt
		{
			get { return (int)AsDouble; }
		}

		public float AsFloat
		{
			get { return (float)AsDouble; }
		}

		public virtual bool AsBool
		{
			get
			{
				bool result;
				if (bool.TryParse(Value, out result))
				{
					return result;
				}
				return !string.IsNullOrEmpty(Value);
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONObject AsObject
		{
			get { return this as JSONObject; }
		}

		public override string ToString()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
				{
					write(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		internal abstract void write(Utf8JsonWriter writer);

		internal static JSONNode from_element(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject json_object = new JSONObject();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						json_object[property.Name] = from_element(property.Value);
					}
					return json_object;
				case JsonValueKind.Array:
					JSONArray json_array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						json_array.Add(from_element(item));
					}
					return json_array;
				case JsonValueKind.String:
					return new JSONString(element.GetString());
				case JsonValueKind.Number:
					return new JSONNumber(element.GetDouble());
				case JsonValueKind.True:
					return new JSONBool(true);
				case JsonValueKind.False:
					return new JSONBool(false);
				default:
					return new JSONNull();
			}
		}
	}

	public class JSONObject : JSONNode
	{
		private readonly List<KeyValuePair<string, JSONNode>> m_members = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNodeType Tag { get { return JSONNodeType.Object; } }

		public override int Count { get { return m_members.Count; } }

		public override JSONNode this[string key]
		{
			get
			{
				int index = index_of(key);
				return index < 0 ? null : m_members[index].Value;
			}
			set
			{
				JSONNode node = value ?? new JSONNull();
				int index = index_of(key);
				if (index < 0)
				{
					m_members.Add(new KeyValuePair<string, JSONNode>(key, node));
				}
				else
				{
					m_members[index] = new KeyValuePair<string, JSONNode>(key, node);
				}
			}
		}

		private int index_of(string key)
		{
			for (int index = 0; index < m_members.Count; index++)
			{
				if (m_members[index].Key == key)
				{
					return index;
				}
			}
			return -1;
		}

		internal override void write(Utf8JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, JSONNode> member in m_members)
			{
				writer.WritePropertyName(member.Key);
				member.Value.write(writer);
			}
			writer.WriteEndObject();
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> m_items = new List<JSONNode>();

		public override JSONNodeType Tag { get { return JSONNodeType.Array; } }

		public override int Count { get { return m_items.Count; } }

		public override JSONNode this[int index]
		{
			get { return index < 0 || index >= m_items.Count ? null : m_items[index]; }
			set
			{
				if (index < 0 || index >= m_items.Count)
				{
					Add(value);
					return;
				}
				m_items[index] = value ?? new JSONNull();
			}
		}

		public void Add(JSONNode item)
		{
			m_items.Add(item ?? new JSONNull());
		}

		internal override void write(Utf8JsonWriter writer)
		{
			writer.WriteStartArray();
			foreach (JSONNode item in m_items)
			{
				item.write(writer);
			}
			writer.WriteEndArray();
		}
	}

	public class JSONString : JSONNode
	{
		private readonly string m_value;

		public JSONString(string value)
		{
			m_value = value ?? "";
		}

		public override JSONNodeType Tag { get { return JSONNodeType.String; } }

		public override string Value { get { return m_value; } }

		internal override void write(Utf8JsonWriter writer)
		{
			writer.WriteStringValue(m_value);
		}
	}

	public class JSONNumber : JSONNode
	{
		private readonly double m_value;

		public JSONNumber(double value)
		{
			m_value = value;
		}

		public override JSONNodeType Tag { get { return JSONNodeType.Number; } }

		public override string Value { get { return m_value.ToString("R", CultureInfo.InvariantCulture); } }

		public override double AsDouble { get { return m_value; } }

		public override bool AsBool { get { return m_value != 0.0; } }

		internal override void write(Utf8JsonWriter writer)
		{
			writer.WriteNumberValue(m_value);
		}
	}

	public class JSONBool : JSONNode
	{
		private readonly bool m_value;

		public JSONBool(bool value)
		{
			m_value = value;
		}

		public override JSONNodeType Tag { get { return JSONNodeType.Boolean; } }

		public override string Value { get { return m_value ? "true" : "false"; } }

		public override double AsDouble { get { return m_value ? 1.0 : 0.0; } }

		public override bool AsBool { get { return m_value; } }

		internal override void write(Utf8JsonWriter writer)
		{
			writer.WriteBooleanValue(m_value);
		}
	}

	public class JSONNull : JSONNode
	{
		public override JSONNodeType Tag { get { return JSONNodeType.NullValue; } }

		public override string Value { get { return "null"; } }

		public override bool AsBool { get { return false; } }

		internal override void write(Utf8JsonWriter writer)
		{
			writer.WriteNullValue();
		}
	}
}
