// Stand-in for the Unity engine: assets (text, textures, sound clips, movies) and Resources.Load, which reads
// them from Application.dataPath/Resources. The file's extension decides the asset: .xml/.txt text, .png
// texture, .wav sound clip, .movie a placeholder movie (a text file "length SECONDS") that plays for that long.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		private byte[] rgba;	// rows from the top, four bytes a pixel

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			rgba = new byte[width * height * 4];
		}

		// Decodes a PNG (or JPEG) and takes its size; false when the bytes are no image.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			width = img.Width;
			height = img.Height;
			rgba = img.Data;
			return true;
		}

		// As in the engine, y counts from the bottom row; coordinates outside are clamped.
		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return new Color(0f, 0f, 0f, 0f);
			x = Math.Max(0, Math.Min(width - 1, x));
			y = Math.Max(0, Math.Min(height - 1, y));
			int i = ((height - 1 - y) * width + x) * 4;
			return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }

		// Length from a RIFF/WAVE header: the data chunk's size over the byte rate.
		internal static AudioClip FromWav(byte[] b, string name)
		{
			int byteRate = 0, dataSize = 0;
			for (int p = 12; p + 8 <= b.Length; )
			{
				string id = System.Text.Encoding.ASCII.GetString(b, p, 4);
				int size = BitConverter.ToInt32(b, p + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(b, p + 16);
				if (id == "data") { dataSize = size; break; }
				p += 8 + size + (size & 1);
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = byteRate > 0 ? (float)dataSize / byteRate : 0f;
			return clip;
		}
	}

	public class MovieTexture : Texture
	{
		public AudioClip audioClip;
		private float duration;
		private float startTime = -1f;

		public void Play() { startTime = Time.time; }
		public void Stop() { startTime = -1f; }
		public bool isPlaying { get { return startTime >= 0f && Time.time - startTime < duration; } }

		internal static MovieTexture FromPlaceholder(string text, string name)
		{
			MovieTexture m = new MovieTexture();
			m.name = name;
			string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int i = Array.IndexOf(words, "length");
			m.duration = i >= 0 && i + 1 < words.Length ? float.Parse(words[i + 1], CultureInfo.InvariantCulture) : 0f;
			return m;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		private float startTime = -1f;

		public void Play() { startTime = Time.time; }
		public void Stop() { startTime = -1f; }
		public bool isPlaying
		{
			get { return !destroyed && clip != null && startTime >= 0f && Time.time - startTime < clip.length; }
		}
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void ClearCache() { cache.Clear(); }

		// A missing file gives null, as in the engine.
		public static Object Load(string path)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), stem, StringComparison.OrdinalIgnoreCase)) continue;
				Object asset;
				if (cache.TryGetValue(file, out asset)) return asset;
				asset = Read(file, stem);
				if (asset == null) continue;
				cache[file] = asset;
				return asset;
			}
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		private static Object Read(string file, string name)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
			case ".xml":
			case ".txt":
				TextAsset t = new TextAsset();
				t.name = name;
				t.text = File.ReadAllText(file);
				return t;
			case ".png":
				Texture2D tex = new Texture2D(0, 0);
				tex.name = name;
				return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
			case ".wav":
				return AudioClip.FromWav(File.ReadAllBytes(file), name);
			case ".movie":
				return MovieTexture.FromPlaceholder(File.ReadAllText(file), name);
			}
			return null;
		}
	}
}
