/*
 * Holds the income table for village workers and the length of the payout period. Each inner
 * dictionary maps a store to the change one worker makes, and negative amounts are consumption.
 * For example, one tanner takes 5 fur and gives 1 leather per period.
 */
using System.Collections.Generic;

public static class OutsideTap
{
	// What one worker of each kind adds to (or takes from) the village stores every workdelay seconds.
	public static Dictionary<string, Dictionary<string, float>> _INCOME = new Dictionary<string, Dictionary<string, float>>
	{
		{ "gatherer", new Dictionary<string, float> { { "wood", 1f } } },
		{ "hunter", new Dictionary<string, float> { { "fur", 0.5f }, { "meat", 0.5f } } },
		{ "trapper", new Dictionary<string, float> { { "meat", -1f }, { "bait", 1f } } },
		{ "tanner", new Dictionary<string, float> { { "fur", -5f }, { "leather", 1f } } },
		{ "charcutier", new Dictionary<string, float> { { "meat", -5f }, { "wood", -5f }, { "cured meat", 1f } } },
		{ "iron miner", new Dictionary<string, float> { { "cured meat", -1f }, { "iron", 1f } } },
		{ "coal miner", new Dictionary<string, float> { { "cured meat", -1f }, { "coal", 1f } } },
		{ "sulphur miner", new Dictionary<string, float> { { "cured meat", -1f }, { "sulphur", 1f } } }
	};

	/// <summary>
	/// Period length in seconds, shared by all worker kinds; it is a mutable field, not a constant.
	/// </summary>
	public static float workdelay = 10f;
}
