// Stand-in for the Unity player of this project: loads a scene and plays it, taking clicks and keys from stdin.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		string scene = "Title", data = null, seedText = Environment.GetEnvironmentVariable("GAME_SEED");
		bool debug = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				data = args[++i];
			}
			else if (args[i] == "--seed" && i + 1 < args.Length)
			{
				seedText = args[++i];
			}
			else if (args[i] == "--debug")
			{
				debug = true;
			}
			else
			{
				scene = args[i];
			}
		}
		int? seed = string.IsNullOrEmpty(seedText) ? null : int.Parse(seedText, CultureInfo.InvariantCulture);
		Scenes.Register();
		// A fresh process is already a fresh start; Host.Reset is not called because it would delete the save.
		if (data != null)
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		}
		if (seed.HasValue)
		{
			UnityEngine.Random.InitState(seed.Value);
		}
		if (debug)
		{
			// As the inspector's tick does: the field is set before the GameManager's Awake.
			GameObject gm = new GameObject("GameManager");
			gm.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(gm);
			gm.AddComponent<GameManager>().debugMode = true;
			gm.SetActive(true);
		}
		Host.LoadScene(scene);
		Host.Run(1f);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
			{
				continue;
			}
			Console.WriteLine("> " + line);
			try
			{
				if (!Command(line))
				{
					break;
				}
				Host.Run(0.5f);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		return 0;
	}

	static bool Command(string line)
	{
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (cmd)
		{
		case "click":
			Host.Click(arg);
			break;
		case "key":
			Host.Press(Enum.Parse<KeyCode>(arg, true));
			break;
		case "type":
			int t = arg.IndexOf(' ');
			Host.Type(t < 0 ? arg : arg.Substring(0, t), t < 0 ? "" : arg.Substring(t + 1));
			break;
		case "wait":
			Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
			break;
		case "show":
			Console.Write(Show());
			break;
		case "native":
			// The Android side's UnitySendMessage; purchases are answered by the billing stand-in alone.
			if (arg.StartsWith("BILLING|", StringComparison.Ordinal) && arg != "BILLING|error")
			{
				Console.WriteLine("refused: purchases are answered by the billing stand-in, always unpaid");
				break;
			}
			GameObject.Find("GameManager")?.SendMessage("FromNative", arg);
			break;
		case "quit":
			Application.Quit();
			return false;
		default:
			Console.WriteLine("unknown command: " + cmd + " (click PATH, key KEYCODE, type PATH TEXT, wait SECONDS, native MESSAGE, show, quit)");
			break;
		}
		return true;
	}

	// The screen as text: each active label with text and each active button, in hierarchy order.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in Host.Roots())
		{
			Show(root.transform, sb);
		}
		return sb.ToString();
	}

	static void Show(Transform t, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
		{
			sb.Append("label ").Append(Host.PathOf(t.gameObject)).Append(": ").Append(label.text.Replace("\r", "").Replace("\n", "\\n")).Append('\n');
		}
		SpongeBtn btn = t.GetComponent<SpongeBtn>();
		if (btn != null && btn.enabled)
		{
			sb.Append("button ").Append(Host.PathOf(t.gameObject)).Append(btn.disable ? " [disabled]" : " [enabled]").Append('\n');
		}
		foreach (Transform c in t)
		{
			Show(c, sb);
		}
	}
}
