/*
 * Builds and runs the world map of one stage. readMap loads or generates the 31 by 31 tile codes
 * and the explored mask into GameManager. getStageData fills the setpiece and encounter events
 * from the static tables, scaled by stage. lightMap, drawRoad and goHome then update that state as
 * the player moves and returns. Events are dictionaries of scenes whose buttons name the next
 * scene, and a landmark chains start, fight, an optional fight2 and cleared. goHome saves the map,
 * moves carried goods into the stores and empties the outfit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Holoville.HOTween;
using UnityEngine;

public class World : MonoBehaviour
{
	/// <summary>
	/// With 31 by 31 tiles, the centre (15,15) is where generateMap puts the village.
	/// </summary>
	public const int MAP_WIDTH = 31;

	public const int MAP_HEIGHT = 31;

	/// <summary>
	/// Tile edge in world units, used to place the camera.
	/// </summary>
	public const float TILE_SIZE = 64f;

	/// <summary>
	/// Base radius for lightMap; the scout perk doubles it to 4.
	/// </summary>
	public const int LIGHT_RADIUS = 2;

	public const float _FIGHT_SPEED = 0.1f;

	public const float STUN_DURATION = 4f;

	public const float _EAT_COOLDOWN = 5f;

	public const float _MEDS_COOLDOWN = 7f;

	/// <summary>
	/// Player tile, shared statically with PlayerController and MiniFog; y counts down from the top
	/// row.
	/// </summary>
	public static IVector2 curPos;

	/// <summary>
	/// Origin for encounter rings and the end point of drawRoad.
	/// </summary>
	public static IVector2 VILLAGE_POS;

	/// <summary>
	/// Each entry holds type, attack verb, damage, cooldown in seconds and the ammo spent per use.
	/// The bola deals 0 damage with a 15 s cooldown.
	/// </summary>
	public static readonly Dictionary<string, weaponParam> Weapons = new Dictionary<string, weaponParam>
	{
		{ "fists", weapon("unarmed", "punch", 1f, 2f, null) },
		{ "bone spear", weapon("melee", "stab", 2f, 2f, null) },
		{ "iron sword", weapon("melee", "slash", 4f, 2f, null) },
		{ "rifle", weapon("ranged", "shoot", 5f, 1f, "bullets") },
		{ "laser rifle", weapon("ranged", "blast", 8f, 1f, "energy cell") },
		{ "grenade", weapon("ranged", "lob", 15f, 5f, "grenade") },
		{ "bola", weapon("ranged", "tangle", 0f, 15f, "bola") }
	};

	// Terrain codes: forest, field, barrens. "#" is a road, "A" the village, other letters are LANDMARKS.
	private static readonly string[] TERRAIN = new string[3] { ";", ",", "." };

	// Landmark scene -> { how many, nearest ring, farthest ring } (ring = tiles from the village, square distance).
	private static readonly Dictionary<string, int[]> PLACEMENT = new Dictionary<string, int[]>
	{
		{ "outpost", new int[3] { 6, 3, 14 } }, { "ironmine", new int[3] { 1, 3, 6 } },
		{ "coalmine", new int[3] { 1, 4, 7 } }, { "sulphurmine", new int[3] { 1, 6, 9 } },
		{ "house", new int[3] { 4, 2, 10 } }, { "cave", new int[3] { 3, 3, 10 } },
		{ "town", new int[3] { 2, 6, 11 } }, { "city", new int[3] { 2, 9, 13 } },
		{ "dragon", new int[3] { 1, 11, 14 } }, { "borehole", new int[3] { 2, 5, 12 } },
		{ "battlefield", new int[3] { 2, 8, 13 } }, { "swamp", new int[3] { 1, 7, 12 } },
		{ "cache", new int[3] { 1, 5, 11 } }, { "boss", new int[3] { 1, 13, 15 } },
		{ "ice swamp", new int[3] { 1, 8, 13 } }, { "ancient temple", new int[3] { 1, 9, 13 } },
		{ "cannibal village", new int[3] { 1, 7, 12 } }, { "ice dungeon", new int[3] { 1, 10, 14 } },
		{ "alchemist's house", new int[3] { 1, 5, 10 } }, { "treasure dungeon", new int[3] { 1, 10, 14 } },
		{ "yeti mountain", new int[3] { 1, 9, 13 } }, { "ice volcano", new int[3] { 1, 11, 14 } }
	};

	// scene, title, story ("/" splits lines), enemy, "health damage attackDelay hit", loot "item:chance:min:max,...",
	// cost to enter, flag set when cleared, second enemy met half the time, reward to the village "item:n,...".
	private static readonly string[][] LANDMARK_ROWS = new string[][]
	{
		new string[] { "ironmine", "The Iron Mine", "an old iron mine sits here, tools abandoned and left to rust./bleached bones are strewn about the entrance.", "beastly matriarch", "10 4 2 0.8", "iron:1:5:10,cured meat:0.5:1:3,fur:0.5:1:5", "torch", "ironmine", "", "" },
		new string[] { "coalmine", "The Coal Mine", "camp fires burn by the entrance to the mine./men mill about, weapons at the ready.", "scavenger", "10 3 2 0.8", "coal:1:5:10,cured meat:0.5:1:3,cloth:0.5:1:3", "", "coalmine", "", "" },
		new string[] { "sulphurmine", "The Sulphur Mine", "soldiers guard the entrance of the mine./rifles are slung over their shoulders.", "legendary general", "40 6 2 0.8", "sulphur:1:5:10,bullets:0.5:1:5,rifle:0.1:1:1", "", "sulphurmine", "", "" },
		new string[] { "house", "An Old House", "an old house remains here, once white siding yellowed and peeling./the door hangs open.", "zombies", "10 2 2.5 0.7", "cured meat:0.8:1:5,medicine:0.3:1:2,cloth:0.6:1:5", "", "", "", "" },
		new string[] { "cave", "A Damp Cave", "the mouth of the cave is wide and dark./can't see what's inside.", "beast", "8 2 2 0.8", "fur:1:1:5,teeth:0.8:1:3,cured meat:0.5:1:3", "torch", "", "", "" },
		new string[] { "town", "An Abandoned Town", "a small suburb lies ahead, empty houses scorched and peeling./broken streetlights stand, rusting.", "madman", "15 3 2 0.8", "cloth:0.8:1:5,medicine:0.5:1:3,bullets:0.5:1:5,iron sword:0.2:1:1", "", "", "", "" },
		new string[] { "city", "A Ruined City", "a battered highway sign stands guard at the entrance to this once-great city./the towers that haven't crumbled jut from the landscape.", "witch of darkness", "30 5 2 0.8", "steel:0.8:1:5,bullets:0.6:1:8,energy cell:0.4:1:4,laser rifle:0.1:1:1,medicine:0.5:1:3", "", "", "swordsman of devil", "" },
		new string[] { "dragon", "A Dragon Cave", "the cave mouth is scorched black./something huge breathes in the dark.", "red dragon", "80 10 3 0.8", "scales:1:5:10,teeth:1:3:8,alien alloy:0.3:1:2", "torch", "dragon", "", "" },
		new string[] { "borehole", "A Borehole", "a huge hole is cut deep into the earth./whoever dug it took what they came for, and left.", "infectious terror", "12 3 2 0.8", "alien alloy:1:1:3,steel:0.5:1:3", "", "", "", "" },
		new string[] { "battlefield", "A Battlefield", "a battle was fought here, long ago./battered weapons from both sides lie on the blasted landscape.", "skeleton of the dark", "25 5 2 0.8", "rifle:0.3:1:1,bullets:0.8:1:10,grenade:0.4:1:3,bola:0.3:1:2,energy cell:0.5:1:5", "", "", "messenger of death", "" },
		new string[] { "swamp", "A Murky Swamp", "rotting reeds rise out of the swampy earth./a lone frog sits in the muck, silently.", "green tentacles", "20 4 2 0.8", "scales:0.8:1:3,teeth:0.6:1:3,medicine:0.3:1:2", "", "", "", "" },
		new string[] { "cache", "A Destroyed Village", "a destroyed village lies in the dust./charred bodies litter the ground.", "chief", "20 4 2 0.8", "cured meat:0.8:3:8,bullets:0.5:1:5,medicine:0.5:1:3", "", "", "", "wood:100,fur:20" },
		new string[] { "boss", "A Boss Castle", "a black castle looms over the wasteland./a dark dragon circles above its highest tower.", "God of darkness", "150 12 2 0.8", "alien alloy:1:2:5,energy cell:0.8:2:6", "", "", "", "" },
		new string[] { "ice swamp", "An Ice Swamp", "the swamp has frozen solid./something stirs under the ice.", "ice mermaid", "30 5 2 0.8", "scales:0.8:2:5,fur:0.6:2:6,medicine:0.3:1:2", "", "", "", "" },
		new string[] { "ancient temple", "The Ancient Temple", "stone steps lead up to a temple older than memory./strange symbols glow faintly on its walls.", "guardian of gods", "40 6 2 0.8", "alien alloy:0.6:1:3,energy cell:0.5:1:4,medicine:0.5:1:3", "", "", "medusa", "" },
		new string[] { "cannibal village", "The Cannibal Village", "huts of bone and hide circle a great fire pit./the smell of roasting meat hangs in the air.", "man-eater", "30 6 2 0.8", "cured meat:1:3:8,teeth:0.6:2:5,bola:0.4:1:2", "", "", "cruel chief", "" },
		new string[] { "ice dungeon", "An Ice Dungeon", "a tunnel of blue ice leads underground./the cold bites through every layer of fur.", "white dragon", "60 8 3 0.8", "scales:0.8:2:6,energy cell:0.4:1:3,grenade:0.3:1:2", "torch", "", "", "" },
		new string[] { "alchemist's house", "An Alchemist's House", "a crooked house stands alone, smoke curling from its chimney./glass bottles clink inside.", "white-haired witch", "25 5 2 0.8", "medicine:1:2:5,grenade:0.3:1:2", "", "", "", "sulphur:20" },
		new string[] { "treasure dungeon", "The Treasure Dungeon", "a vault door stands half open in the hillside./gold glints in the dark beyond.", "cerberus", "50 7 2 0.8", "alien alloy:0.8:1:4,laser rifle:0.3:1:1,energy cell:0.8:2:6,steel:0.8:2:6", "torch", "", "killer martin", "" },
		new string[] { "yeti mountain", "The Yeti Mountain", "a snow-capped peak rises above the plain./huge footprints lead up the slope.", "yeti", "45 7 2.5 0.8", "fur:1:5:10,cured meat:0.6:2:5,teeth:0.5:1:4", "", "", "", "" },
		new string[] { "ice volcano", "An Ice Volcano", "a volcano spews cold blue vapour instead of fire./the ground trembles underfoot.", "blue dragon", "70 9 3 0.8", "scales:1:3:8,alien alloy:0.5:1:3,sulphur:0.8:3:8", "", "icevolcano", "", "" }
	};

	// title, enemy, "health damage attackDelay hit", loot, "nearest farthest" ring from the village.
	private static readonly string[][] ENCOUNTER_ROWS = new string[][]
	{
		new string[] { "A Snarling Beast", "snarling beast", "5 1 2 0.7", "fur:1:1:3,teeth:0.5:1:2,cured meat:0.5:1:2", "0 6" },
		new string[] { "A Gaunt Man", "shivering man", "6 1 2 0.7", "cloth:0.8:1:3,teeth:0.5:1:2,medicine:0.2:1:1", "0 6" },
		new string[] { "A Goblin", "goblin", "10 3 2 0.8", "fur:0.8:1:4,cured meat:0.6:1:3,bone spear:0.1:1:1", "4 11" },
		new string[] { "A Scavenger", "scavenger", "12 3 2 0.8", "cloth:0.8:1:3,bullets:0.5:1:5,torch:0.5:1:2", "4 11" },
		new string[] { "A Werwolf", "werwolf", "20 5 2 0.8", "fur:1:3:6,teeth:0.8:2:4,cured meat:0.5:1:3", "9 15" },
		new string[] { "A Scorpion", "scorpion", "18 4 1.5 0.8", "scales:0.8:1:3,medicine:0.4:1:2,energy cell:0.2:1:2", "9 15" }
	};

	/// <summary>
	/// Enemy names marked as ranged in fight scenes; any other name, and null, is not ranged.
	/// </summary>
	private static readonly HashSet<string> RANGED = new HashSet<string> { "scavenger", "legendary general", "skeleton of the dark", "witch of darkness", "ice mermaid", "legendary shaman" };

	public float plyerhealth;

	/// <summary>
	/// Water carried; setWater also asks this object's components to refresh supplies.
	/// </summary>
	public int water;

	public bool won;

	public bool dead;

	public bool starvation;

	public bool thirst;

	public bool danger;

	/// <summary>
	/// The five flags from here to dragon are set by setFlag when a landmark's cleared scene loads.
	/// </summary>
	public bool sulphurmine;

	public bool ironmine;

	public bool coalmine;

	public bool icevolcano;

	public bool dragon;

	public int foodMove;

	public int waterMove;

	public int fightMove;

	public int FIGHT_DELAY = 3;

	public float FIGHT_CHANCE = 0.2f;

	public int MOVES_PER_FOOD = 2;

	public int MOVES_PER_WATER = 1;

	public int reviveNum;

	public int oldCuredmeatNum;

	public Tweener _enemyAttackTimer;

	public string activeScene;

	/// <summary>
	/// activeEvent returns entry 0, so the first entry is the current event and an empty list means
	/// none.
	/// </summary>
	public List<EventParam> eventStack = new List<EventParam>();

	/// <summary>
	/// Keyed by the code written into map tiles. Each value's scene selects its PLACEMENT row, and
	/// its label is used in enemy texts.
	/// </summary>
	public Dictionary<string, tileParam> LANDMARKS = new Dictionary<string, tileParam>();

	public Dictionary<string, EventParam> Setpieces = new Dictionary<string, EventParam>();

	public List<EventParam> Encounters = new List<EventParam>();

	/// <summary>
	/// Tiles lit by the latest lightMap call; unlike GameManager's mask, it is cleared on every
	/// move.
	/// </summary>
	public List<bool> lightmask = new List<bool>();

	public List<bool> usedOutposts = new List<bool>();

	/// <summary>
	/// Tile objects by x and y; drawRoad destroys the ones it paves and nulls their slots.
	/// </summary>
	public GameObject[,] tileList;

	public bool b_drawRoad;

	/// <summary>
	/// Stage multipliers set in getStageData and applied by fight to enemy health and damage.
	/// </summary>
	private float hpScale = 1f;

	private float dmgScale = 1f;

	/// <summary>
	/// An ammo name becomes a cost of one unit per use; with no ammo the cost stays null.
	/// </summary>
	private static weaponParam weapon(string type, string verb, float damage, float cooldown, string ammo)
	{
		return new weaponParam
		{
			type = type,
			verb = verb,
			damage = damage,
			cooldown = cooldown,
			cost = ammo == null ? null : new Dictionary<string, long> { { ammo, 1L } }
		};
	}

	public static float getMaxHealth()
	{
		GameManager gm = GameManager.Instance;
		// Only the best armour in the stores counts, checked in the order s, i, l. Owning i armour
		// gives 10 + 15 = 25.
		float armour = gm.getStore("s armour") > 0f ? 35f : gm.getStore("i armour") > 0f ? 15f : gm.getStore("l armour") > 0f ? 5f : 0f;
		return 10f + armour;
	}

	public static int getMaxWater()
	{
		GameManager gm = GameManager.Instance;
		// Only the largest container counts: a cask alone gives 10 + 20 = 30.
		return 10 + (gm.getStore("water tank") > 0f ? 50 : gm.getStore("cask") > 0f ? 20 : gm.getStore("waterskin") > 0f ? 10 : 0);
	}

	public static float meatHeal()
	{
		return 8f;
	}

	public static float medsHeal()
	{
		return 20f;
	}

	public static float getHitChance()
	{
		// Each attack accuracy point adds 1% to a base of 80%, capped at 100%, so 25 points give
		// 1.0.
		return Math.Min(1f, 0.8f + 0.01f * (float)GameManager.Instance.getGame("attack accuracy"));
	}

	public static void applyMap()
	{
		// Sets every mask entry, revealing the whole map as explored.
		List<object> mask = GameManager.Instance.mask;
		for (int i = 0; i < mask.Count; i++)
		{
			mask[i] = true;
		}
	}

	// Square distance in tiles, used for placing landmarks and choosing encounters.
	private static int ring(int x, int y, IVector2 centre)
	{
		// Example: (3,10) from (15,15) is max(12, 5) = 12.
		return Math.Max(Math.Abs(x - centre.x), Math.Abs(y - centre.y));
	}

	public void setWater(int w)
	{
		water = w;
		// SendMessage reaches only this GameObject's components, and a missing receiver is
		// allowed.
		SendMessage("updateSupplies", SendMessageOptions.DontRequireReceiver);
	}

	public EventParam activeEvent()
	{
		return eventStack.Count > 0 ? eventStack[0] : null;
	}

	public IEnumerator readMap(long stage)
	{
		int n = MAP_WIDTH * MAP_HEIGHT;
		List<object> map = Json.Deserialize(EncryptedPlayerPrefs.GetString("map" + stage, "[]")) as List<object>;
		// Any length other than 961 counts as missing, including the "[]" default.
		bool fresh = map == null || map.Count != n;
		if (fresh)
		{
			map = generateMap();
			EncryptedPlayerPrefs.SetString("map" + stage, Json.Serialize(map));
		}
		List<object> mask = Json.Deserialize(EncryptedPlayerPrefs.GetString("mask" + stage, "[]")) as List<object>;
		// A new map always gets a new all-hidden mask, so an old mask is never paired with a
		// different map.
		if (fresh || mask == null || mask.Count != n)
		{
			mask = new List<object>();
			for (int i = 0; i < n; i++)
			{
				mask.Add(false);
			}
			EncryptedPlayerPrefs.SetString("mask" + stage, Json.Serialize(mask));
			// Flushes the saves; a fresh map always reaches this line, since fresh forces this
			// branch.
			PlayerPrefs.Save();
		}
		GameManager.Instance.map = map;
		GameManager.Instance.mask = mask;
		yield break;
	}

	private List<object> generateMap()
	{
		// Centre (15,15), which becomes the village tile.
		IVector2 c = new IVector2(MAP_WIDTH / 2, MAP_HEIGHT / 2);
		string[] m = new string[MAP_WIDTH * MAP_HEIGHT];
		for (int y = 0; y < MAP_HEIGHT; y++)
		{
			for (int x = 0; x < MAP_WIDTH; x++)
			{
				int i = x + y * MAP_WIDTH;
				// The roll picks the tile's source. Inside the grid it copies the left tile 30% of
				// the time and the tile above 30%, and draws new terrain 40%. On row 0 it copies
				// left 30% of the time; in column 0 it copies above 60%.
				float r = UnityEngine.Random.value;
				// Tiles tend to copy a neighbour, so terrain grows in patches; forest thins into barrens far out.
				if (x > 0 && r < 0.3f)
				{
					m[i] = m[i - 1];
					continue;
				}
				if (y > 0 && r < 0.6f)
				{
					m[i] = m[i - MAP_WIDTH];
					continue;
				}
				// far runs from 0 at the centre to 1 at the edge. At the centre the split is
				// forest 60%, field 30% and barrens 10%. At the edge forest needs t < 0.15 and
				// field t < 0.4, which leaves barrens 60%.
				float far = (float)ring(x, y, c) / (float)c.x;
				float t = UnityEngine.Random.value;
				m[i] = t < 0.6f - 0.45f * far ? TERRAIN[0] : t < 0.9f - 0.5f * far ? TERRAIN[1] : TERRAIN[2];
			}
		}
		// The village overwrites whatever terrain was drawn at the centre.
		m[c.x + c.y * MAP_WIDTH] = "A";
		foreach (KeyValuePair<string, tileParam> item in LANDMARKS)
		{
			int[] p;
			if (!PLACEMENT.TryGetValue(item.Value.scene, out p))
			{
				// A landmark with no PLACEMENT row gets one tile between rings 4 and 12.
				p = new int[3] { 1, 4, 12 };
			}
			List<int> spots = new List<int>();
			for (int i = 0; i < m.Length; i++)
			{
				int d = ring(i % MAP_WIDTH, i / MAP_WIDTH, c);
				// Only plain terrain qualifies, so placement never covers the village or an
				// earlier landmark.
				if (d >= p[1] && d <= p[2] && Array.IndexOf(TERRAIN, m[i]) >= 0)
				{
					spots.Add(i);
				}
			}
			// Places up to the count, or fewer if the band runs out of terrain tiles. RemoveAt
			// stops one spot from being picked twice.
			for (int k = 0; k < p[0] && spots.Count > 0; k++)
			{
				int j = UnityEngine.Random.Range(0, spots.Count);
				m[spots[j]] = item.Key;
				spots.RemoveAt(j);
			}
		}
		return new List<object>(m);
	}

	public void lightMap(int x, int y)
	{
		// Clears the previous light first; on first use the fill loop below grows the list to 961
		// entries.
		for (int i = 0; i < lightmask.Count; i++)
		{
			lightmask[i] = false;
		}
		while (lightmask.Count < MAP_WIDTH * MAP_HEIGHT)
		{
			lightmask.Add(false);
		}
		// The square is clipped to the grid, so tiles near an edge light fewer cells.
		int r = LIGHT_RADIUS * (GameManager.Instance.perks.ContainsKey("scout") ? 2 : 1);
		for (int j = Math.Max(0, y - r); j <= Math.Min(MAP_HEIGHT - 1, y + r); j++)
		{
			for (int i = Math.Max(0, x - r); i <= Math.Min(MAP_WIDTH - 1, x + r); i++)
			{
				// A rounded diamond: radius 2 lights 21 tiles, radius 4 lights 69.
				if ((i - x) * (i - x) + (j - y) * (j - y) <= r * r + r)
				{
					lightmask[i + j * MAP_WIDTH] = true;
					// Also marks the tile explored in the saved mask, which this method never
					// unsets.
					GameManager.Instance.mask[i + j * MAP_WIDTH] = true;
				}
			}
		}
	}

	public void getStageData()
	{
		// Stages at 0 or below count as 1. Stage 3 gives hpScale 1.5 and dmgScale 1.3.
		float stage = Math.Max(1f, (float)GameManager.Instance.currentstage);
		hpScale = 1f + 0.25f * (stage - 1f);
		dmgScale = 1f + 0.15f * (stage - 1f);
		Setpieces.Clear();
		Encounters.Clear();
		Setpieces["outpost"] = new EventParam
		{
			title = "An Outpost",
			scenes = new Dictionary<string, scenesParam> { { "start", new scenesParam
			{
				text = new string[2] { "a safe place in the wilds.", "the well is deep and the water is clean." },
				onLoad = delegate
				{
					// Runs useOutpost on this object's components when the outpost scene loads.
					SendMessage("useOutpost");
				},
				buttons = new Dictionary<string, Buttons> { { "leave", go("end") } }
			} } }
		};
		foreach (string[] row in LANDMARK_ROWS)
		{
			Setpieces[row[0]] = landmark(row);
		}
		foreach (string[] row in ENCOUNTER_ROWS)
		{
			// A band of "4 11" makes the encounter available only at rings 4 to 11 from the
			// village.
			string[] band = row[4].Split(' ');
			int lo = int.Parse(band[0]);
			int hi = int.Parse(band[1]);
			Encounters.Add(new EventParam
			{
				title = row[0],
				isAvailable = delegate
				{
					// The test runs when it is called, against the current position, not when the
					// event is built.
					int d = ring(curPos.x, curPos.y, VILLAGE_POS);
					return d >= lo && d <= hi;
				},
				scenes = new Dictionary<string, scenesParam> { { "start", fight(row[1], row[2], row[3], null) } }
			});
		}
	}

	// A story scene with enter/leave, a fight (sometimes two), then "cleared"; the boss fight ends the stage.
	private EventParam landmark(string[] r)
	{
		Dictionary<string, scenesParam> scenes = new Dictionary<string, scenesParam>();
		Buttons enter = go("fight");
		// An entry cost, such as a torch, changes the button label from "enter" to "go in".
		if (r[6].Length > 0)
		{
			enter.cost = new Dictionary<string, long> { { r[6], 1L } };
		}
		scenes["start"] = new scenesParam
		{
			text = r[2].Split('/'),
			buttons = new Dictionary<string, Buttons>
			{
				{ enter.cost != null ? "go in" : "enter", enter },
				{ "leave", go("end") }
			}
		};
		if (r[0] == "boss")
		{
			// The boss fight carries the landmark's loot itself and continues to "bossclear"
			// instead of a cleared scene.
			scenes["fight"] = fight(r[3], r[4], r[5], go("bossclear"));
			return new EventParam { title = r[1], scenes = scenes };
		}
		Buttons next = go("cleared");
		if (r[8].Length > 0)
		{
			// A roll below 0.5 leads to fight2 and anything else to cleared, so the second enemy
			// appears about half the time.
			next.nextScene = new Dictionary<string, float> { { "fight2", 0.5f }, { "cleared", 1f } };
			// The second enemy reuses the first enemy's stats and drops no loot.
			scenes["fight2"] = fight(r[8], r[4], null, go("cleared"));
		}
		// Ordinary fights drop nothing; the landmark's loot sits in the cleared scene.
		scenes["fight"] = fight(r[3], r[4], null, next);
		// An empty flag matches no case in setFlag, so nothing is set.
		string flag = r[7];
		scenes["cleared"] = new scenesParam
		{
			text = new string[2] { "the way is clear now.", "supplies are scattered about." },
			loot = parseLoot(r[5]),
			reward = r[9].Length > 0 ? parseReward(r[9]) : null,
			onLoad = delegate
			{
				SendMessage("markVisited");
				setFlag(flag);
			},
			buttons = new Dictionary<string, Buttons> { { "leave", go("end") } }
		};
		return new EventParam { title = r[1], scenes = scenes };
	}

	private scenesParam fight(string enemy, string stats, string loot, Buttons next)
	{
		// Parses with the invariant culture, so "2.5" reads the same in any locale. "10 4 2 0.8"
		// gives health 10, damage 4, delay 2 and hit 0.8.
		float[] s = Array.ConvertAll(stats.Split(' '), (string v) => float.Parse(v, CultureInfo.InvariantCulture));
		// Math.Round rounds halves to even. At stage 2, health 10 scales to 12.5 and rounds to 12,
		// while damage 4 scales to 4.6 and rounds to 5.
		return new scenesParam
		{
			combat = true,
			enemy = enemy,
			health = (int)Math.Round(s[0] * hpScale),
			damage = (float)Math.Round(s[1] * dmgScale),
			attackDelay = s[2],
			hit = s[3],
			ranged = israngedEnemy(enemy),
			loot = loot == null ? null : parseLoot(loot),
			buttons = next == null ? null : new Dictionary<string, Buttons> { { "continue", next } }
		};
	}

	private static Buttons go(string scene)
	{
		// With threshold 1, the single scene wins any roll below 1.
		return new Buttons { nextScene = new Dictionary<string, float> { { scene, 1f } } };
	}

	private static Dictionary<string, lootParam> parseLoot(string spec)
	{
		Dictionary<string, lootParam> loot = new Dictionary<string, lootParam>();
		foreach (string entry in spec.Split(','))
		{
			// Each entry reads item:chance:min:max, so "iron:1:5:10" gives chance 1, min 5 and max
			// 10. A repeated item keeps its last entry.
			string[] f = entry.Split(':');
			loot[f[0]] = new lootParam
			{
				chance = float.Parse(f[1], CultureInfo.InvariantCulture),
				min = float.Parse(f[2], CultureInfo.InvariantCulture),
				max = float.Parse(f[3], CultureInfo.InvariantCulture)
			};
		}
		return loot;
	}

	private static Dictionary<string, float> parseReward(string spec)
	{
		Dictionary<string, float> reward = new Dictionary<string, float>();
		foreach (string entry in spec.Split(','))
		{
			string[] f = entry.Split(':');
			// Example: "wood:100,fur:20" gives wood 100 and fur 20.
			reward[f[0]] = float.Parse(f[1], CultureInfo.InvariantCulture);
		}
		return reward;
	}

	private void setFlag(string flag)
	{
		switch (flag)
		{
		case "ironmine":
			// Clearing a mine also sets b_drawRoad, which drawRoad clears again.
			ironmine = b_drawRoad = true;
			break;
		case "coalmine":
			coalmine = b_drawRoad = true;
			break;
		case "sulphurmine":
			sulphurmine = b_drawRoad = true;
			break;
		case "icevolcano":
			icevolcano = true;
			break;
		case "dragon":
			dragon = true;
			break;
		}
	}

	public string getEnemyText(string enemy, string scene)
	{
		foreach (tileParam item in LANDMARKS.Values)
		{
			// The first landmark with a matching scene wins; an empty scene always gets the plain
			// sentence.
			if (item.scene == scene && scene.Length > 0)
			{
				return "at " + item.label.ToLowerInvariant() + ", you are attacked by the " + enemy + ".";
			}
		}
		return "you are attacked by the " + enemy + ".";
	}

	public string getCleardText(string scene)
	{
		switch (scene)
		{
		case "ironmine":
			return "the iron mine is clear of dangers. a road leads home.";
		case "coalmine":
			return "the coal mine is clear of dangers. a road leads home.";
		case "sulphurmine":
			return "the sulphur mine is clear of dangers. a road leads home.";
		case "dragon":
		// Scene names not listed here go into the default sentence as given.
		case "ice volcano":
			return "the dragon is slain. its lair lies open.";
		default:
			return "the " + scene + " has been cleared.";
		}
	}

	public bool israngedEnemy(string enemy)
	{
		return enemy != null && RANGED.Contains(enemy);
	}

	// Lays road tiles along an L-shaped path (across, then up or down) from here to the village.
	public void drawRoad()
	{
		List<object> map = GameManager.Instance.map;
		int x = curPos.x;
		int y = curPos.y;
		// Steps along x first, then along y, one tile per step. The start tile is never paved, and
		// the village, landmark and road tiles are skipped. Example: from (12,18) it visits
		// (13,18), (14,18), (15,18), (15,17), (15,16) and (15,15).
		while (x != VILLAGE_POS.x || y != VILLAGE_POS.y)
		{
			if (x != VILLAGE_POS.x)
			{
				x += Math.Sign(VILLAGE_POS.x - x);
			}
			else
			{
				y += Math.Sign(VILLAGE_POS.y - y);
			}
			int i = x + y * MAP_WIDTH;
			if (Array.IndexOf(TERRAIN, (string)map[i]) < 0)
			{
				continue;
			}
			map[i] = "#";
			// Destroys the old tile object of a paved cell and nulls its slot.
			if (tileList != null && tileList[x, y] != null)
			{
				UnityEngine.Object.Destroy(tileList[x, y]);
				tileList[x, y] = null;
			}
		}
		b_drawRoad = false;
		// updateTile runs on this object's components once, after all cells are changed.
		SendMessage("updateTile", SendMessageOptions.DontRequireReceiver);
	}

	public void goHome(bool toVillage, bool stageCleared)
	{
		GameManager gm = GameManager.Instance;
		// A cleared stage saves empty lists, so readMap builds a new map and mask for that stage
		// next time.
		EncryptedPlayerPrefs.SetString("map" + gm.currentstage, stageCleared ? "[]" : Json.Serialize(gm.map));
		EncryptedPlayerPrefs.SetString("mask" + gm.currentstage, stageCleared ? "[]" : Json.Serialize(gm.mask));
		Dictionary<string, float> carried = new Dictionary<string, float>();
		foreach (KeyValuePair<string, long> item in gm.outfit)
		{
			// Only positive counts move into the stores.
			if (item.Value > 0)
			{
				carried[item.Key] = (float)item.Value;
			}
		}
		if (carried.Count > 0)
		{
			gm.addStoreM(carried);
		}
		// The stores are saved even when nothing was carried.
		EncryptedPlayerPrefs.SetString("stores", Json.Serialize(gm.stores));
		// A cleared mine becomes the village's mine building once.
		if (ironmine && gm.getBuilding("iron mine") == 0)
		{
			gm.addBuilding("iron mine", 1L);
		}
		if (coalmine && gm.getBuilding("coal mine") == 0)
		{
			gm.addBuilding("coal mine", 1L);
		}
		if (sulphurmine && gm.getBuilding("sulphur mine") == 0)
		{
			gm.addBuilding("sulphur mine", 1L);
		}
		// The outfit is emptied both in memory and in the saved prefs, after its goods have moved
		// to the stores.
		gm.outfit.Clear();
		EncryptedPlayerPrefs.SetString("outfit", "{}");
		PlayerPrefs.Save();
		// The module returns to Room even when no scene is loaded.
		gm.activeModule = ActiveModule.Room;
		if (toVillage)
		{
			Application.LoadLevel("Game");
		}
	}
}
