using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

public static class StringExtensions
{
    public static bool contains(this string source, string string_to_compare, System.StringComparison comparison)
    {
        // A null on either side gives false rather than throwing.
        if (source == null) { return false; }
        if (string_to_compare == null) { return false; }

        return source.IndexOf(string_to_compare, comparison) >= 0;
    }

    /// <summary>
    /// Like replace, but offset and length based!
    /// </summary>
    public static string replace(this string source, int index, int length, string replacement)
    {
        if (source == null) { return source; }

        // Only sizes the builder. A null replacement inserts nothing, so "abcdef" with index 1,
        // length 2 and null gives "adef".
        int new_length = source.Length - length + (replacement == null ? 0 : replacement.Length);
        var result = new StringBuilder(new_length);
        // index and index + length must lie within source, or Substring throws
        // ArgumentOutOfRangeException.
        result.Append(source.Substring(0, index));
        result.Append(replacement);
        result.Append(source.Substring(index + length));

        return result.ToString();
    }

    /// <summary>
    /// Truncates the value to the maximum length if it is over the length.
    /// </summary>
    public static string truncate(this string value, int max_length)
    {
        if (string.IsNullOrEmpty(value)) {
            return value;
        }

        // max_length must not be negative, or Substring throws.
        return value.Length <= max_length ? value : value.Substring(0, max_length);
    }

    /// <summary>
    /// Determines if the string contains whitespace or is empty.
    /// </summary>
    public static bool is_null_or_white_space(this string value)
    {
        if (value == null) { return true; }

        for (int index = 0; index < value.Length; ++index)
        {
            if (!char.IsWhiteSpace(value[index])) { return false; }
        }
        // An empty string also returns true, since the loop never runs.
        return true;
    }

    /// <summary>
    /// Enumerate through all lines of the string.
    /// </summary>
    public static IEnumerable<string> split_lines(this string value, bool remove_empty_lines = false)
    {
        // Lazy iterator: null or empty input yields no lines. Nothing else runs until enumeration.
        if (string.IsNullOrEmpty(value)) { yield break; }
        using (var sr = new StringReader(value))
        {
            while (true)
            {
                // ReadLine splits on \n, \r and \r\n. A trailing newline does not add a final
                // empty line.
                string line = sr.ReadLine();
                if (line == null) { break; }

                // Whitespace-only lines are dropped too, not just empty ones.
                if (remove_empty_lines && is_null_or_white_space(line)) { continue; }

                yield return line;
            }
        }
    }
}

/// <summary>
/// Helper to expand a string by replacing keys
/// </summary>
public class TagExpander
{
    /// <summary>
    /// Replace a key
    /// </summary>
    public void set_replacement(string key, string value)
    {
        if (string.IsNullOrEmpty(key)) { return; }

        // An existing key is overwritten.
        m_name_translate[key] = value;
    }

    /// <summary>
    /// Get the value for a key
    /// </summary>
    public string get_replacement(string key)
    {
        if (string.IsNullOrEmpty(key)) { return string.Empty; }
        var replacement = string.Empty;
        if (!m_name_translate.TryGetValue(key, out replacement)) { return string.Empty; }

        return replacement;
    }

    /// <summary>
    /// Expand a string and replace keys.
    /// </summary>
    public string expand(string to_expand)
    {
        if (string.IsNullOrEmpty(to_expand)) { return to_expand; }
        // Skips the regex when no tag can be present.
        if (to_expand.IndexOf('$') == -1) { return to_expand; }

        string copy = to_expand;
        MatchCollection matches = m_rex_replace_key.Matches(copy);
        string replacement = string.Empty;
        for (int i=0, match_count = matches.Count; i < match_count; i++)
        {
            // Group 1 is the non-empty text between "${" and the first "}". For example, "Hi
            // ${name}" with name set to "Bo" gives "Hi Bo".
            var key = matches[i].Groups[1].Value;
            if (m_name_translate.TryGetValue(key, out replacement))
            {
                // Replaces every occurrence of the tag at once, so later matches of the same key
                // find nothing left. Keys with no value stay in the text as written.
                copy = copy.Replace("${" + key + "}", replacement);
            }
        }
        return copy;
    }

    // this dictionary holds the string key and value which are replaced when tags get expanded
    private Dictionary<string, string> m_name_translate = new Dictionary<string, string>();
    // this regular expression holds the pattern used to identify tags that will be looked up when tags get expanded
    private Regex m_rex_replace_key = new Regex("\\$\\{([^\\}]+)}");
}
