// Stand-in for the Unity engine's textures (Texture, Texture2D, RenderTexture and their enums):
// written from the game's calls, not from the engine's source. Inert: nothing is drawn. A Texture2D
// holds its size and pixels; EncodeToPNG writes a real PNG of them and LoadImage reads one back.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Texture sizes here are plain numbers with no graphics memory behind them. Only Texture2D
	/// holds pixels, and it encodes and decodes PNG itself, over the zlib stream from
	/// System.IO.Compression.
	/// </summary>
	public class Texture : Object
	{
		internal int _width, _height;
		public FilterMode filterMode = FilterMode.Bilinear;
		internal Texture() { name = ""; }
		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels = new Color32[0];

		Texture2D() { }
		/// <summary>
		/// Format and mipmap are ignored, so every pixel keeps its own alpha and there are no mip
		/// levels, while Unity drops alpha for an RGB24 texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		void Resize(int width, int height)
		{
			_width = Math.Max(0, width); _height = Math.Max(0, height);
			_pixels = new Color32[_width * _height];
		}
		/// <summary>The pixels, row by row from the bottom.</summary>
		public Color[] GetPixels() { return Array.ConvertAll(_pixels, p => (Color)p); }
		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < _pixels.Length && i < colors.Length; i++) _pixels[i] = colors[i];
		}
		/// <summary>Nothing to upload: the pixels are already held.</summary>
		public void Apply() { }
		/// <summary>Reads from the screen, which is never drawn: the pixels read are black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = Math.Max(0, destY); y < Math.Min(_height, destY + (int)source.height); y++)
				for (int x = Math.Max(0, destX); x < Math.Min(_width, destX + (int)source.width); x++) _pixels[y * _width + x] = new Color32(0, 0, 0, 255);
		}

		/// <summary>The pixels as a PNG file (8-bit RGBA).</summary>
		public byte[] EncodeToPNG()
		{
			// The PNG is always 8-bit RGBA, even for an RGB24 texture, whereas Unity writes no
			// alpha channel for RGB24.
			MemoryStream raw = new MemoryStream();
			for (int y = _height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < _width; x++) { Color32 c = _pixels[y * _width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteInt(ihdr, 0, _width); WriteInt(ihdr, 4, _height);
			ihdr[8] = 8; ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Reads a PNG (8-bit gray, RGB or RGBA, not interlaced) into this texture, which takes its size.</summary>
		public bool LoadImage(byte[] data)
		{
			// JPG data and paletted, 16-bit or interlaced PNGs give false and leave the texture
			// unchanged, since every false return comes before Resize; Unity also loads JPG and
			// paletted PNG.
			if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
			int w = 0, h = 0, depth = 0, colorType = 0, interlace = 0;
			MemoryStream idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= data.Length;)
			{
				int len = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (len < 0 || pos + 12 + len > data.Length) return false;
				if (type == "IHDR") { w = ReadInt(data, pos + 8); h = ReadInt(data, pos + 12); depth = data[pos + 16]; colorType = data[pos + 17]; interlace = data[pos + 20]; }
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				else if (type == "IEND") break;
				pos += 12 + len;
			}
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (w <= 0 || h <= 0 || depth != 8 || channels == 0 || interlace != 0) return false;
			byte[] raw;
			try
			{
				idat.Position = 0;
				MemoryStream o = new MemoryStream();
				using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(o);
				raw = o.ToArray();
			}
			catch (InvalidDataException) { return false; }
			int stride = w * channels;
			if (raw.Length < h * (stride + 1)) return false;
			byte[] prev = new byte[stride], line = new byte[stride];
			Resize(w, h);
			for (int row = 0; row < h; row++)
			{
				int filter = raw[row * (stride + 1)];
				Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
					line[i] = (byte)(line[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					int k = x * channels;
					Color32 px = channels == 1 ? new Color32(line[k], line[k], line[k], 255)
						: channels == 2 ? new Color32(line[k], line[k], line[k], line[k + 1])
						: new Color32(line[k], line[k + 1], line[k + 2], channels == 4 ? line[k + 3] : (byte)255);
					_pixels[(h - 1 - row) * w + x] = px;
				}
				byte[] t = prev; prev = line; line = t;
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
		static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
		static void WriteInt(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte x in body) crc = Crc(crc, x);
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
			s.Write(tail, 0, 4);
		}
		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { _width = width; _height = height; }
	}

	public enum TextureFormat { RGB24 = 3 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
}
