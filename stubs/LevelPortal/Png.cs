// Stands in for the Level Portal server (a game's server: not here).
// The news banner's image: a blank (white) PNG that the stand-in makes itself.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace LevelPortal
{
	internal static class Png
	{
		internal static byte[] Blank(int width, int height)
		{
			// rows of 8-bit RGB, each after its filter byte (0: none)
			int stride = 1 + width * 3;
			byte[] rows = new byte[stride * height];
			for (int i = 0; i < rows.Length; i++) rows[i] = (byte)(i % stride == 0 ? 0 : 255);

			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				zlib.Write(rows, 0, rows.Length);
			}

			MemoryStream header = new MemoryStream();
			WriteInt(header, (uint)width);
			WriteInt(header, (uint)height);
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5); // bit depth, colour type RGB, compression, filter, interlace

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", compressed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			WriteInt(png, (uint)data.Length);
			png.Write(typeBytes, 0, typeBytes.Length);
			png.Write(data, 0, data.Length);
			WriteInt(png, Crc32(Crc32(0xFFFFFFFF, typeBytes), data) ^ 0xFFFFFFFF);
		}

		static uint Crc32(uint crc, byte[] bytes)
		{
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

		static void WriteInt(Stream s, uint value)
		{
			s.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
		}
	}
}
