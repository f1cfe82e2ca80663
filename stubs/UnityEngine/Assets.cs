// Stand-in for Unity's engine: Resources and the asset types (text, blank placeholder art, fonts, sound), and WWW.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static void RegisterPrefab(string path, GameObject prefab) { prefabs[path] = prefab; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A registered prefab, Resources/<path>.txt of the build output as a TextAsset, or blank placeholder art.
		public static Object Load(string path, Type type)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab) && type.IsInstanceOfType(prefab)) return prefab;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
				return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			Object blank = type == typeof(Texture) || type == typeof(Texture2D) ? new Texture2D(1, 1)
				: type == typeof(AudioClip) ? new AudioClip() : type == typeof(Material) ? new Material()
				: type == typeof(Font) ? new Font(path, "") : null;
			if (blank != null) blank.name = Path.GetFileName(path);
			return blank;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Texture : Object { }

	// Blank: no pixels are kept.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	public class Material : Object
	{
		public int renderQueue;
	}

	public class AudioClip : Object { }

	public struct CharacterInfo
	{
		public Rect vert;
	}

	// Reports glyphs only for the characters it was made with.
	public class Font : Object
	{
		readonly string glyphs;

		public Font(string name, string glyphs)
		{
			this.name = name;
			this.glyphs = glyphs;
		}

		public void RequestCharactersInTexture(string characters) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			if (glyphs.IndexOf(ch) < 0) return false;
			info.vert = new Rect(0, 0, 10, -12);
			return true;
		}
	}

	// Done at once: a file: URL finds the file; any other URL ends with an error. The texture is blank either way.
	public class WWW : IDisposable
	{
		public WWW(string url)
		{
			texture = new Texture2D(1, 1) { name = url };
			if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
				error = "Could not resolve host: " + url;
				return;
			}
			string file = new Uri(url).LocalPath;
			if (!File.Exists(file)) error = "File not found: " + file;
		}

		public string error { get; private set; }
		public Texture2D texture { get; private set; }

		// No native download is held here to release.
		public void Dispose() { }
	}
}
