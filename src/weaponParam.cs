using System.Collections.Generic;

public class weaponParam
{
	// "unarmed", "melee" or "ranged".
	public string type;

	// Name of the sound under Sounds/ played by the attack button.
	public string verb;

	// 0 means the hit stuns instead of hurting.
	public float damage;

	public float cooldown;

	public Dictionary<string, long> cost;
}
