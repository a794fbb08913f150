// Stand-in for Unity's Texture, Texture2D, RenderTexture and TextureFormat (UnityEngine): sizes and pixels kept in memory; nothing is drawn, so a read from the screen gives black.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	public class Texture : Object
	{
		private int m_width;
		private int m_height;

		public Texture()
		{
		}

		internal Texture(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public int width
		{
			get { return m_width; }
		}

		public int height
		{
			get { return m_height; }
		}
	}

	public class Texture2D : Texture
	{
		private readonly Color[] m_pixels;
		private readonly TextureFormat m_format;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
			: base(width, height)
		{
			m_format = format;
			m_pixels = new Color[Math.Max(width, 0) * Math.Max(height, 0)];
		}

		// Row by row from the bottom left, as Unity orders them.
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_pixels.Length)
			{
				Debug.LogError("Texture2D.SetPixels: size of data to be filled was larger than the size of the texture");
				return;
			}
			Array.Copy(colors, m_pixels, m_pixels.Length);
		}

		// Pixels live in memory only: there is no GPU copy to upload.
		public void Apply()
		{
		}

		// Copies the given rectangle of the active render target to (dest_x, dest_y); nothing is ever drawn, so the copy is black.
		public void ReadPixels(Rect source, int dest_x, int dest_y)
		{
			int from_x = Mathf.FloorToInt(source.x);
			int from_y = Mathf.FloorToInt(source.y);
			int copy_width = Mathf.FloorToInt(source.width);
			int copy_height = Mathf.FloorToInt(source.height);
			for (int y = 0; y < copy_height; y++)
			{
				for (int x = 0; x < copy_width; x++)
				{
					int tx = dest_x + x;
					int ty = dest_y + y;
					if (from_x + x < 0 || from_y + y < 0 || tx < 0 || ty < 0 || tx >= width || ty >= height)
					{
						continue;
					}
					m_pixels[ty * width + tx] = Color.black;
				}
			}
		}

		// A PNG file of the pixels (8-bit RGB or RGBA by the texture's format).
		public byte[] EncodeToPNG()
		{
			bool has_alpha = m_format != TextureFormat.RGB24;
			int channels = has_alpha ? 4 : 3;
			byte[] raw = new byte[height * (1 + width * channels)];
			int offset = 0;
			for (int row = height - 1; row >= 0; row--)
			{
				raw[offset++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color32 pixel = m_pixels[row * width + x];
					raw[offset++] = pixel.r;
					raw[offset++] = pixel.g;
					raw[offset++] = pixel.b;
					if (has_alpha)
					{
						raw[offset++] = pixel.a;
					}
				}
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				byte[] header = new byte[13];
				write_big_endian(header, 0, (uint)width);
				write_big_endian(header, 4, (uint)height);
				header[8] = 8;
				header[9] = (byte)(has_alpha ? 6 : 2);
				write_chunk(png, "IHDR", header);
				using (MemoryStream compressed = new MemoryStream())
				{
					using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
					{
						zlib.Write(raw, 0, raw.Length);
					}
					write_chunk(png, "IDAT", compressed.ToArray());
				}
				write_chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void write_big_endian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void write_chunk(Stream stream, string type, byte[] data)
		{
			byte[] length = new byte[4];
			write_big_endian(length, 0, (uint)data.Length);
			stream.Write(length, 0, 4);
			byte[] type_and_data = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				type_and_data[i] = (byte)type[i];
			}
			Array.Copy(data, 0, type_and_data, 4, data.Length);
			stream.Write(type_and_data, 0, type_and_data.Length);
			byte[] crc = new byte[4];
			write_big_endian(crc, 0, crc32(type_and_data));
			stream.Write(crc, 0, 4);
		}

		private static uint crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte value in data)
			{
				crc ^= value;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
			: base(width, height)
		{
		}

		// The render target that ReadPixels reads; null is the screen.
		public static RenderTexture active { get; set; }
	}
}
