// Stand-in for Unity's engine for this project: AudioSource/AudioClip (play state only), Sprite, Texture2D, ParticleSystem, Camera.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts one second, unlike Unity's real clip length.
		/// </summary>
		public float length => 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public float volume = 1f;
		bool playing;
		double startedAt;

		public bool isPlaying => playing && !(clip is null) && (loop || Time.ut - startedAt < clip.length - 1e-6);
		public void Play() { playing = !(clip is null); startedAt = Time.ut; }
		public void Stop() { playing = false; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Object
	{
		Color[] px;
		public int width { get; }
		public int height { get; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			px = new Color[Math.Max(0, width * height)];
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = color; }
		public Color GetPixel(int x, int y) => px.Length == 0 ? Color.clear : px[Index(x, y)];
		public Color[] GetPixels() => (Color[])px.Clone();
		public void SetPixels(Color[] colors) => Array.Copy(colors, px, Math.Min(colors.Length, px.Length));
		/// <summary>
		/// Empty; Unity uploads the pixel changes to the GPU here.
		/// </summary>
		public void Apply(bool updateMipmaps = true) { }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		double enabledAt;

		internal override void OnEngineActivate() { enabledAt = Time.t; }
		public bool IsAlive(bool withChildren = true)
		{
			if (Time.t - enabledAt < duration - 1e-6) return true;
			if (withChildren)
				foreach (var p in GetComponentsInChildren<ParticleSystem>())
					if (!ReferenceEquals(p, this) && p.IsAlive(false)) return true;
			return false;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Takes the first enabled camera in the active hierarchy, ignoring the MainCamera tag that
		/// Unity requires.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (var g in Engine.Walk(true))
					foreach (var c in g.components)
						if (c is Camera cam && cam.enabledField && !c.destroyed) return cam;
				return null;
			}
		}
	}
}
