// Stand-in for the Unity engine: looks, sound, saved prefs and the device, with only the members
// that the scripts, the start program and the tests use. Nothing is drawn or heard: a sound played
// and an address opened are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;

		public Material(string name) => this.name = name;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public enum FilterMode { Point, Bilinear }

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;

		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		private readonly Color[] pixels;

		public Texture2D(int width, int height) => pixels = new Color[width * height];

		public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);

		public void Apply()
		{
		}
	}

	public class ParticleSystem : Component
	{
		private bool emitting;

		public EmissionModule emission => new EmissionModule(this);

		// Nothing is drawn, so there is nothing to start.
		public void Play()
		{
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) => this.system = system;

			public bool enabled
			{
				get => system.emitting;
				set => system.emitting = value;
			}
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) => this.name = name;
	}

	public class AudioSource : Component
	{
		public bool mute;

		public float pitch = 1f;

		public void PlayOneShot(AudioClip clip)
		{
			if (!mute)
			{
				Console.WriteLine($"[sound] {clip.name} (pitch {pitch:0.00})");
			}
		}
	}

	public class Camera : Component
	{
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}

	// Kept in a plain text file in the working directory, one "key<TAB>value" a line.
	public static class PlayerPrefs
	{
		private const string FileName = "playerprefs.txt";

		private static Dictionary<string, string> values;

		private static Dictionary<string, string> Values => values ??= File.Exists(FileName)
			? File.ReadAllLines(FileName).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;

		public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";

		public static void SetInt(string key, int value) => SetString(key, value.ToString());

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		private static void Save() => File.WriteAllLines(FileName, values.Select(p => p.Key + "\t" + p.Value));
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static bool isEditor => false;

		public static NetworkReachability internetReachability => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
			? NetworkReachability.ReachableViaLocalAreaNetwork
			: NetworkReachability.NotReachable;

		public static void OpenURL(string url) => Console.WriteLine("[open] " + url);
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<Action> calls = new List<Action>();

		public void AddListener(Action call) => calls.Add(call);

		public void Invoke() => calls.ForEach(c => c());
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public float fillAmount = 1f;

		public Color color = Color.white;
	}

	public class RawImage : Component
	{
		public Texture texture;

		public Color color = Color.white;
	}

	public class Text : Component
	{
		public string text = "";

		public Color color = Color.white;
	}

	public class Button : Component
	{
		public bool interactable = true;

		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		public VideoClip(string name) => this.name = name;
	}

	public class VideoPlayer : Component
	{
		public VideoClip clip;
	}
}
