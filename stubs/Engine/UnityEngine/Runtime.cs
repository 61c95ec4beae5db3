// Stand-in for Unity's engine for this project: Time, Input, Application, Screen, SystemInfo, Debug, Resources, PlayerPrefs and enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double t, ut;
		public static float time => (float)t;
		public static float unscaledTime => (float)ut;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime => (float)Engine.Step * timeScale;
		public static float unscaledDeltaTime => (float)Engine.Step;
		public static int frameCount => Engine.frame;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		static string dataPath;
		public static string persistentDataPath
		{
			// Unity picks a per-platform folder; here it is env GAME_DATA_DIR, else a save folder
			// under the working directory.
			get => dataPath ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
			internal set => dataPath = value;
		}
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// These two are fixed values, where Unity reports the device's language and network state.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		/// <summary>
		/// Only logs the address, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Host.Log("url: " + url);

		public static void Quit()
		{
			Host.Log("quit");
			Host.QuitRequested = true;
			foreach (var b in Engine.behaviours.ToArray())
				if (!b.destroyed && b.awoken) Engine.Call(b, "OnApplicationQuit");
		}

		public static void CaptureScreenshot(string filename)
		{
			var f = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(f));
			// Writes the same fixed image bytes on every call, not the screen's pixels as Unity
			// does.
			File.WriteAllBytes(f, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
			Host.Log("screenshot: " + filename);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// Fixed, where Unity gives the real screen size.
		/// </summary>
		public static int width => 720;
		public static int height => 1280;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				// Unity derives this from the device; here it is a random id kept in a file under
				// the data folder.
				var f = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(f)) return File.ReadAllText(f).Trim();
				Directory.CreateDirectory(Application.persistentDataPath);
				var id = Guid.NewGuid().ToString("N");
				File.WriteAllText(f, id);
				return id;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
		public override string ToString() => text;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.Name + "|" + path;
			if (cache.TryGetValue(key, out var o) && !o.destroyed) return o;
			o = Make(path, systemTypeInstance);
			if (!(o is null)) cache[key] = o;
			return o;
		}
		public static void UnloadUnusedAssets() { }

		static Object Make(string path, Type type)
		{
			bool any = type == typeof(Object);
			if (type.IsAssignableFrom(typeof(GameObject)) && Host.Prefabs.TryGetValue(path, out var build))
			{
				Engine.assetDepth++;
				try { return build(); }
				finally { Engine.assetDepth--; }
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (var ext in new[] { ".xml", ".txt", ".json" })
				{
					var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
				}
			if (type == typeof(AudioClip) || any && path.StartsWith("Sounds/")) return new AudioClip { name = path };
			if (type == typeof(Texture2D)) return new Texture2D(1, 1) { name = path };
			// Unity returns null for a missing asset; here most paths give an empty sprite or
			// clip.
			if (type == typeof(Sprite) || any && !path.StartsWith("Prefabs/") && !path.StartsWith("Text/")) return new Sprite { name = path };
			return null;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;
		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");
		static Dictionary<string, string> D
		{
			get
			{
				if (data == null)
				{
					try { if (File.Exists(FilePath)) data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)); }
					catch (Exception e) { Debug.LogError("PlayerPrefs: " + e.Message); }
					data ??= new Dictionary<string, string>();
				}
				return data;
			}
		}

		internal static void Clear()
		{
			data = new Dictionary<string, string>();
			if (File.Exists(FilePath)) File.Delete(FilePath);
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(D));
		}
		public static bool HasKey(string key) => D.ContainsKey(key);
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Writes the file on every set, where Unity defers the write to Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { D[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void DeleteKey(string key) { if (D.Remove(key)) Save(); }
		public static void DeleteAll() { D.Clear(); Save(); }
	}
}
