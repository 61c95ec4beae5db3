/*
 * Base for every test class: the constructor registers the scenes, clears GameManager's private
 * static isShuttingDown flag and resets the host into a new temporary folder with seed 1, and
 * Dispose resets the host again before deleting that folder.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts afresh through the host (no objects, empty prefs in a new folder, seeded random numbers).
public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Scenes.Register();
		typeof(GameManager).GetField("isShuttingDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Host.Reset(dataDir, 1);
	}

	public virtual void Dispose()
	{
		Host.Reset(dataDir);
		Directory.Delete(dataDir, true);
	}

	protected static GameManager GM => GameManager.Instance;

	/// <summary>
	/// Runs a second of frames after loading so the scene's start-up code has finished before
	/// assertions.
	/// </summary>
	protected static void Load(string scene, float seconds = 1f)
	{
		Host.LoadScene(scene);
		Host.Run(seconds);
	}

	protected static string Text(string path) => Host.Find(path).GetComponent<UILabel>().text;

	protected static bool Shown(string path) => Host.Find(path) != null;

	protected static bool Logged(string line) => Host.Events.Contains(line);
}
