// Stand-in for Unity: resources, sound and what would be drawn. Nothing is drawn or heard. Not Unity.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		// The file under Resources/ beside the program with that path and any extension.
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(file);
			string[] found = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(file) + ".*") : new string[0];
			if(found.Length == 0)
			{
				return null;
			}
			string extension = Path.GetExtension(found[0]).ToLowerInvariant();
			if(extension == ".wav")
			{
				return new AudioClip { name = Path.GetFileName(path), length = wavLength(File.ReadAllBytes(found[0])) };
			}
			if(extension == ".xml" || extension == ".txt")
			{
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(found[0]) };
			}
			return null;
		}

		public static Object Load(string path, Type type)
		{
			Object asset = Load(path);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		// Seconds: the data chunk's size over the byte rate in the format chunk.
		private static float wavLength(byte[] data)
		{
			for(int i = 12; i + 8 <= data.Length; i += 8 + BitConverter.ToInt32(data, i + 4))
			{
				if(Encoding.ASCII.GetString(data, i, 4) == "data")
				{
					return (float)BitConverter.ToInt32(data, i + 4) / BitConverter.ToInt32(data, 28);
				}
			}
			return 0;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
		internal float length;
	}

	// Plays to no device: isPlaying is true from Play until the clip's length has passed, or for good
	// when looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pitch = 1;
		private double playedAt = double.NaN;

		public bool isPlaying => clip != null && (loop ? !double.IsNaN(playedAt) : Engine.clock - playedAt < clip.length);

		public void Play()
		{
			playedAt = Engine.clock;
		}
	}

	public class Sprite : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
	}

	public class GUIText : Behaviour
	{
		public string text;
	}
}
