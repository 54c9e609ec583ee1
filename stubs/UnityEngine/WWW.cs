// Stand-in for UnityEngine.WWW (a real HTTP GET in the background) and Texture2D (a blank
// texture whose EncodeToPNG writes a valid PNG).
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] bytes;
		string failure;

		public WWW(string url)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.GetAsync(url))
					{
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						else bytes = await response.Content.ReadAsByteArrayAsync();
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				done = true;
			});
		}

		public bool isDone => done;

		public string error => done ? failure : null;

		/// <summary>As in Unity, reading the text before the download is done throws.</summary>
		public string text => !done ? throw new InvalidOperationException("WWW is not ready downloading yet") : bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : string.Empty;

		/// <summary>Fills the texture with the downloaded image; the stand-in keeps the bytes only.</summary>
		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.encoded = bytes;
		}
	}

	public class Texture2D : Object
	{
		public int width;
		public int height;
		internal byte[] encoded;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>A PNG of the blank (transparent) texture: signature, IHDR, one IDAT, IEND.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				raw.Write(new byte[width * 4], 0, width * 4);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream ihdr = new MemoryStream();
			WriteInt(ihdr, width);
			WriteInt(ihdr, height);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", ZLibStream(raw.ToArray()));
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] ZLibStream(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			using (ZLibStream z = new ZLibStream(output, CompressionLevel.Optimal, true)) z.Write(data, 0, data.Length);
			return output.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { typeBytes, data })
			{
				foreach (byte b in part)
				{
					crc ^= b;
					for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			WriteInt(s, (int)~crc);
		}

		static void WriteInt(Stream s, int v)
		{
			s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
		}
	}
}
