/*
 * Plain data for a scene: text, notification, enemy combat numbers, loot, buttons and rewards
 * keyed by name, and an onLoad callback.
 */
using System;
using System.Collections.Generic;

public class scenesParam
{
	public string[] text;

	public string notification;

	public string enemy;

	public int health;

	public float attackDelay;

	public float hit;

	public float damage;

	public bool ranged;

	public bool combat;

	public Dictionary<string, lootParam> loot;

	public Dictionary<string, Buttons> buttons;

	public Dictionary<string, float> reward;

	public Action onLoad;
}
