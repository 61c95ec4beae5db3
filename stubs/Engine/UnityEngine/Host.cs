// Stand-in only (not in Unity): the host that plays Unity's player part for this project — scenes, frames, keys, clicks, the event log.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		public static readonly List<Action> FrameHooks = new List<Action>();
		public static readonly List<Action> ResetHooks = new List<Action>();
		public static readonly List<string> Events = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;

		public static void Log(string line)
		{
			Console.WriteLine(line);
			Events.Add(line);
		}

		public static List<GameObject> Roots() => new List<GameObject>(Engine.roots);

		public static void Reset(string dataPath = null, int? seed = null)
		{
			foreach (var r in Engine.roots.ToArray()) Engine.DestroyObject(r, false);
			Engine.roots.Clear();
			Engine.behaviours.Clear();
			Engine.coroutines.Clear();
			Engine.doomed.Clear();
			Engine.later.Clear();
			Engine.pendingLoad = null;
			Engine.building = Engine.assetDepth = Engine.frame = 0;
			Resources.cache.Clear();
			Input.down.Clear();
			Time.t = Time.ut = 0;
			Time.timeScale = 1f;
			Application.loadedLevelName = "";
			QuitRequested = false;
			Events.Clear();
			Errors.Clear();
			Application.persistentDataPath = dataPath;
			PlayerPrefs.Clear();
			if (seed.HasValue) Random.InitState(seed.Value);
			foreach (var h in ResetHooks.ToArray()) h();
		}

		public static void LoadScene(string name)
		{
			Engine.pendingLoad = null;
			foreach (var r in Engine.roots.ToArray()) if (!r.dontDestroy) Engine.DestroyObject(r, true);
			Application.loadedLevelName = name;
			Engine.building++;
			try { if (Scenes.TryGetValue(name, out var build)) build(); }
			finally { Engine.building--; }
			foreach (var r in Engine.roots.ToArray()) Engine.ActivateTree(r);
			Log("scene: " + name);
		}

		public static void Frame()
		{
			Engine.frame++;
			var calls = Engine.later.ToArray();
			Engine.later.Clear();
			foreach (var a in calls) Safe(a);
			Engine.StartAndUpdate();
			Engine.RunRoutines();
			Engine.LateUpdate();
			foreach (var h in FrameHooks.ToArray()) Safe(h);
			Engine.DestroyDoomed();
			if (Engine.pendingLoad != null) LoadScene(Engine.pendingLoad);
			// Keys pushed by Press stay down for exactly one frame, because they are cleared only
			// after every phase of that frame has run.
			Input.down.Clear();
			Time.ut += Engine.Step;
			Time.t += Engine.Step * Time.timeScale;
			// Sleeps briefly while any live coroutine is still held by a custom yield instruction
			// that is not ready.
			if (Engine.WaitingOnRequest()) Thread.Sleep(2);
		}

		static void Safe(Action a)
		{
			try { a(); }
			catch (Exception e) { Engine.Report(e); }
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Ceiling(seconds / Engine.Step - 1e-4); i > 0; i--) Frame();
		}

		public static void Press(KeyCode key)
		{
			Input.down.Add(key);
			Frame();
		}

		public static string PathOf(GameObject g)
		{
			var p = g.name;
			for (var t = g.transform.parentRef; !(t is null); t = t.parentRef) p = t.go.name + "/" + p;
			return p;
		}

		public static GameObject Find(string path)
		{
			GameObject found = null;
			foreach (var g in Engine.Walk(true))
			{
				var p = PathOf(g);
				// Matches the full path or any trailing part of it. When several active objects
				// match, the last one in walk order wins.
				if (p == path || p.EndsWith("/" + path)) found = g;
			}
			return found;
		}

		static GameObject Need(string path) => Find(path) ?? throw new ArgumentException("Host: no active object at '" + path + "'");

		public static void Click(string path) => Click(Need(path));
		public static void Click(GameObject g)
		{
			g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Frame();
		}

		public static void Type(string path, string text)
		{
			var g = Need(path);
			foreach (var c in g.components)
				for (var t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == "UIInput")
					{
						var prop = t.GetProperty("value");
						if (prop != null) prop.SetValue(c, text); else t.GetField("value").SetValue(c, text);
						Frame();
						return;
					}
			throw new ArgumentException("Host.Type: no UIInput on '" + path + "'");
		}
	}
}
