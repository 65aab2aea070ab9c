// Stand-in for Unity's UnityEngine.Texture and Texture2D: placeholder images that keep their size; no pixels are drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; } = 2;
		public int height { get; set; } = 2;
	}

	public class Texture2D : Texture
	{
		public Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>A real PNG file of the texture's size; the pixels are blank (no art exists here).</summary>
		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, width), h = Math.Max(1, height);
			byte[] raw = new byte[(w * 4 + 1) * h]; // each row: filter byte 0, then RGBA
			byte[] idat;
			using (var ms = new MemoryStream())
			{
				using (var z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
				idat = ms.ToArray();
			}
			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, (uint)w);
			WriteBigEndian(ihdr, 4, (uint)h);
			ihdr[8] = 8; // bit depth
			ihdr[9] = 6; // colour type RGBA
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				WriteChunk(png, "IHDR", ihdr);
				WriteChunk(png, "IDAT", idat);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte b in data) crc = Crc(crc, b);
			var tail = new byte[4];
			WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFF);
			s.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			return crc;
		}

		static void WriteBigEndian(byte[] buf, int at, uint v)
		{
			buf[at] = (byte)(v >> 24); buf[at + 1] = (byte)(v >> 16); buf[at + 2] = (byte)(v >> 8); buf[at + 3] = (byte)v;
		}

		/// <summary>
		/// Width and height from a PNG or JPEG header; false for anything else. Downloads use it to
		/// size the texture they make, as Unity does when it decodes the file.
		/// </summary>
		internal static bool ReadImageSize(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return w > 0 && h > 0;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// Walk the JPEG segments to the first start-of-frame marker (C0..CF except C4, C8, CC).
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}
}
