/*
 * Turns dictionaries and hash tables into JSON text and parses JSON objects back into tables. For
 * writing, a Utf8JsonWriter fills a memory stream, and write_value chooses a JSON form for each
 * value by its runtime type, descending into nested tables and lists. For reading, parse_object
 * accepts only text whose root is an object. read_value then rebuilds the tree, passing down a
 * flag that chooses between Hashtable and Dictionary for every nested object. No state is shared
 * between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// Dictionaries and hash tables to JSON text and back.
/// Read back, objects become the asked table type, arrays become lists, whole numbers long and other numbers double.
/// </summary>
public static class JsonExtensions
{
    /// <summary>
    /// The table as a JSON object. Keys are written as text; nested tables and lists are written out,
    /// numbers, booleans and null as themselves, anything else as its text.
    /// </summary>
    public static string to_json(this IDictionary table)
    {
        // A null table gives the JSON literal null as text, not a null string.
        if (table == null) { return "null"; }

        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                write_value(writer, table);
            }
            // The writer's using block has ended by this point, so its buffered bytes are already
            // flushed into the stream.
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    /// <summary>
    /// The JSON object as a Hashtable (nested objects too), or null if the text is no JSON object.
    /// </summary>
    public static Hashtable hash_table_from_json(this string json)
    {
        JsonElement? root = parse_object(json);
        // The cast holds because parse_object only yields object roots, and read_value turns those
        // into a Hashtable when the flag is true.
        return root.HasValue ? (Hashtable)read_value(root.Value, true) : null;
    }

    /// <summary>
    /// The JSON object as a Dictionary (nested objects too), or null if the text is no JSON object.
    /// </summary>
    public static Dictionary<string, object> dictionary_from_json(this string json)
    {
        JsonElement? root = parse_object(json);
        return root.HasValue ? (Dictionary<string, object>)read_value(root.Value, false) : null;
    }

    private static void write_value(Utf8JsonWriter writer, object value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
        }
        else if (value is string || value is char)
        {
            // This check must come before the IEnumerable branch, because a string enumerates its
            // chars and would otherwise be written as an array.
            writer.WriteStringValue(value.ToString());
        }
        else if (value is bool)
        {
            writer.WriteBooleanValue((bool)value);
        }
        else if (value is IDictionary)
        {
            writer.WriteStartObject();
            // Enumerating through IDictionary yields DictionaryEntry for Hashtable and generic
            // Dictionary alike.
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                // Keys become invariant-culture text, so a double key 1.5 is written as "1.5"
                // under any locale.
                writer.WritePropertyName(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
                write_value(writer, entry.Value);
            }
            writer.WriteEndObject();
        }
        else if (value is IEnumerable)
        {
            // Arrays, lists, sets and any other enumerable that is not a table are written as JSON
            // arrays.
            writer.WriteStartArray();
            foreach (object entry in (IEnumerable)value)
            {
                write_value(writer, entry);
            }
            writer.WriteEndArray();
        }
        else if (value is float || value is double)
        {
            double number = Convert.ToDouble(value);
            // NaN and infinities have no JSON number form, so null is written in their place.
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                writer.WriteNullValue();
            }
            else if (value is float)
            {
                // Writing a float as a float keeps its short text: 0.1f comes out as 0.1, not the
                // 0.10000000149011612 of its double.
                writer.WriteNumberValue((float)value);
            }
            else
            {
                writer.WriteNumberValue(number);
            }
        }
        else if (value is decimal)
        {
            writer.WriteNumberValue((decimal)value);
        }
        else if (value is ulong)
        {
            // ulong needs its own branch, because Convert.ToInt64 throws on values above
            // long.MaxValue.
            writer.WriteNumberValue((ulong)value);
        }
        else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
        {
            // Every remaining integer type fits in a long without loss.
            writer.WriteNumberValue(Convert.ToInt64(value));
        }
        else
        {
            // Anything else, such as an enum (written as its name), is written as its
            // invariant-culture text.
            writer.WriteStringValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    private static JsonElement? parse_object(string json)
    {
        // Null or empty text counts as not being an object and never reaches the parser.
        if (string.IsNullOrEmpty(json)) { return null; }

        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                // Valid JSON whose root is an array, string or number still gives null.
                if (document.RootElement.ValueKind != JsonValueKind.Object) { return null; }

                // Clone is needed because the document is disposed when the using block ends, and
                // elements of a disposed document can no longer be read.
                return document.RootElement.Clone();
            }
        }
        catch (JsonException)
        {
            // Malformed text gives null instead of throwing to the caller.
            return null;
        }
    }

    private static object read_value(JsonElement element, bool as_hash_table)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                // The flag chosen at the root is passed down to every nested object, including
                // objects inside arrays.
                if (as_hash_table)
                {
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // If a property name appears twice, the later value overwrites the earlier
                        // one.
                        table[property.Name] = read_value(property.Value, true);
                    }
                    return table;
                }
                else
                {
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = read_value(property.Value, false);
                    }
                    return dictionary;
                }
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement entry in element.EnumerateArray())
                {
                    list.Add(read_value(entry, as_hash_table));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                long whole_number;
                // For example, 42 becomes long 42, while 3.5, or a whole number beyond long range
                // such as 9223372036854775808, becomes a double.
                if (element.TryGetInt64(out whole_number)) { return whole_number; }
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                // The JSON null kind ends up here and gives null.
                return null;
        }
    }
}
