// Stand-in for UnityEngine's textures, render textures and sprites: sizes kept, no pixels (what is read from the screen is blank).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		public TextureFormat format { get; private set; }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		public void Apply() { }
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public int antiAliasing { get; set; } = 1;
		public static RenderTexture active { get; set; }
		/// <summary>
		/// Releasing does nothing in this stub, whereas Unity returns the texture to its pool of
		/// temporary render textures.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public sealed class Cubemap : Texture { }

	public sealed class Sprite : Object
	{
		Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot argument is dropped here, while a sprite made by Unity keeps it as its pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public static class ImageConversion
	{
		// A valid PNG of the texture's size; its pixels are blank (black, and transparent where the format has alpha).
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			int channels = tex.format == TextureFormat.RGB24 ? 3 : 4;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, tex.width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), tex.height);
			header[8] = 8;
			header[9] = (byte)(channels == 3 ? 2 : 6);
			Chunk(png, "IHDR", header);
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + tex.width * channels];
				for (int y = 0; y < tex.height; y++) z.Write(row);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			var number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			s.Write(number);
			s.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			s.Write(number);
		}
	}
}
