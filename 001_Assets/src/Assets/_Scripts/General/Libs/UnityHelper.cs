using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Text layout and saving of flag sets.
/// </summary>
public static class UnityHelper
{
    private const int BITS_PER_CHUNK = 32;

    /// <summary>
    /// Breaks the text into lines of at most max_line_length characters, at spaces.
    /// Line breaks already in the text are kept, written either as a real new line or as the two characters \n;
    /// a word longer than a line gets a line of its own.
    /// </summary>
    public static string format_string(string text, int max_line_length)
    {
        if (string.IsNullOrEmpty(text)) { return text; }

        string[] paragraphs = text.Replace("\r\n", "\n").Replace("\\n", "\n").Split('\n');
        if (max_line_length <= 0) { return string.Join("\n", paragraphs); }

        List<string> lines = new List<string>();
        StringBuilder line = new StringBuilder();
        for (int paragraph_index = 0; paragraph_index < paragraphs.Length; paragraph_index++)
        {
            line.Length = 0;
            string[] words = paragraphs[paragraph_index].Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int word_index = 0; word_index < words.Length; word_index++)
            {
                string word = words[word_index];
                if (line.Length > 0 && line.Length + 1 + word.Length > max_line_length)
                {
                    lines.Add(line.ToString());
                    line.Length = 0;
                }

                if (line.Length > 0) { line.Append(' '); }
                line.Append(word);
            }
            lines.Add(line.ToString());
        }

        return string.Join("\n", lines);
    }

    /// <summary>
    /// Saves the flags through the SaveSystem as ints of 32 flags each, under the keys prefix0, prefix1, ...
    /// Chunks left over from a longer set saved earlier under the same prefix are deleted.
    /// </summary>
    public static void save_bitarray_with_prefix(string prefix, BitArray bits)
    {
        int length = bits == null ? 0 : bits.Length;
        int chunk_count = get_chunk_count(length);

        for (int chunk = 0; chunk < chunk_count; chunk++)
        {
            int value = 0;
            int first_bit = chunk * BITS_PER_CHUNK;
            for (int bit = 0; bit < BITS_PER_CHUNK && first_bit + bit < length; bit++)
            {
                if (bits[first_bit + bit])
                {
                    value |= 1 << bit;
                }
            }
            SaveSystem.set_int(prefix + chunk, value);
        }

        delete_chunks_from(prefix, chunk_count);
    }

    /// <summary>
    /// Loads length flags saved by save_bitarray_with_prefix. Flags of chunks that were never saved get default_value.
    /// </summary>
    public static BitArray load_bitarray_with_prefix(string prefix, int length, bool default_value = false)
    {
        if (length < 0) { length = 0; }

        BitArray bits = new BitArray(length, default_value);
        int chunk_count = get_chunk_count(length);

        for (int chunk = 0; chunk < chunk_count; chunk++)
        {
            string key = prefix + chunk;
            if (!SaveSystem.has_key(key)) { continue; }

            int value = SaveSystem.get_int(key, 0);
            int first_bit = chunk * BITS_PER_CHUNK;
            for (int bit = 0; bit < BITS_PER_CHUNK && first_bit + bit < length; bit++)
            {
                bits[first_bit + bit] = (value & (1 << bit)) != 0;
            }
        }

        return bits;
    }

    /// <summary>
    /// Deletes the flags saved under the prefix: the chunks that hold length flags, and any saved chunk after them.
    /// Without a length, every saved chunk is deleted.
    /// </summary>
    public static void delete_bitarray_with_prefix(string prefix, int length = 0)
    {
        int chunk_count = get_chunk_count(length);
        for (int chunk = 0; chunk < chunk_count; chunk++)
        {
            SaveSystem.delete_key(prefix + chunk);
        }

        delete_chunks_from(prefix, chunk_count);
    }

    private static int get_chunk_count(int length)
    {
        return length <= 0 ? 0 : (length + BITS_PER_CHUNK - 1) / BITS_PER_CHUNK;
    }

    private static void delete_chunks_from(string prefix, int first_chunk)
    {
        for (int chunk = first_chunk; SaveSystem.has_key(prefix + chunk); chunk++)
        {
            SaveSystem.delete_key(prefix + chunk);
        }
    }
}
