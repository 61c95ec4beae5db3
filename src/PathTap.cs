/*
 * Static rules for outfitting an expedition: perk texts, item weights and carrying capacity.
 * getFreeSpace sums weight times count over GameManager's outfit and subtracts the total from
 * getCapacity. getCapacity reads the village stores and the buybag game value.
 */
using System.Collections.Generic;

public static class PathTap
{
	/// <summary>
	/// Each perk is a dictionary with a "desc" and a "notify" text, built by perk.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> Perks = new Dictionary<string, Dictionary<string, string>>
	{
		{ "boxer", perk("punches do more damage", "learned to throw punches with purpose") },
		{ "martial artist", perk("punches do even more damage.", "learned to fight quite effectively without weapons") },
		{ "unarmed master", perk("punch twice as fast, and with even more force", "learned to strike faster without weapons") },
		{ "barbarian", perk("melee weapons deal more damage", "learned to swing weapons with force") },
		{ "slow metabolism", perk("go twice as far without eating", "learned how to ignore the hunger") },
		{ "desert rat", perk("go twice as far without drinking", "learned to love the dry air") },
		{ "evasive", perk("dodge attacks more effectively", "learned to be where they're not") },
		{ "mind reading", perk("see attacks coming, so enemies hit less often", "learned to read the enemy's intent") },
		{ "stealthy", perk("better avoid conflict in the wild", "learned how not to be seen") },
		{ "insight", perk("keep a minimap of the explored world", "learned to remember the lay of the land") },
		{ "scout", perk("see farther", "learned to look ahead") }
	};

	/// <summary>
	/// Items not listed here weigh 1 each through getWeight.
	/// </summary>
	private static Dictionary<string, float> Weights = new Dictionary<string, float>
	{
		{ "cured meat", 0.5f }, { "medicine", 0.2f }, { "bullets", 0.1f }, { "energy cell", 0.2f },
		{ "torch", 0.5f }, { "grenade", 0.5f }, { "bola", 0.5f }, { "teeth", 0.2f }, { "scales", 0.5f },
		{ "bone spear", 2f }, { "iron sword", 3f }, { "rifle", 4f }, { "laser rifle", 5f }
	};

	private static Dictionary<string, string> perk(string desc, string notify)
	{
		return new Dictionary<string, string> { { "desc", desc }, { "notify", notify } };
	}

	public static float getWeight(string item)
	{
		float w;
		return Weights.TryGetValue(item, out w) ? w : 1f;
	}

	// The best carrier in the village stores sets the capacity; the disposable bag adds 30.
	public static float getCapacity()
	{
		GameManager gm = GameManager.Instance;
		// Base capacity with no carrier. Only the largest carrier owned counts, since the else-if
		// chain stops at the first match.
		float cap = 10f;
		if (gm.getStore("convoy") > 0f)
		{
			cap = 90f;
		}
		else if (gm.getStore("wagon") > 0f)
		{
			cap = 60f;
		}
		else if (gm.getStore("rucksack") > 0f)
		{
			cap = 30f;
		}
		// Example: a wagon plus the bag gives 60 + 30 = 90.
		if (gm.getGame("buybag") > 0)
		{
			cap += 30f;
		}
		return cap;
	}

	public static float getFreeSpace()
	{
		float num = 0f;
		foreach (KeyValuePair<string, long> item in GameManager.Instance.outfit)
		{
			num += getWeight(item.Key) * (float)item.Value;
		}
		// The result can be negative: a capacity of 10 holding 3 iron swords (9) and 3 cured meat
		// (1.5) gives -0.5.
		return getCapacity() - num;
	}
}
