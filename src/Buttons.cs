using System;
using System.Collections.Generic;

public class Buttons
{
	// Scene name to threshold: the scene with the smallest threshold above a random roll is loaded.
	public Dictionary<string, float> nextScene;

	public Dictionary<string, long> cost;

	public Func<bool> available;

	public Action onChoose;

	public Dictionary<string, float> reward;

	public string notification;
}
