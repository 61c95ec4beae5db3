/*
 * Plays the World scene through the host: WorldScene is found in the loaded scene, its tuning
 * fields (FIGHT_CHANCE, FIGHT_DELAY, MOVES_PER_*) and event data are overwritten after loading,
 * tiles are written into GM.map beside the player, and moves are arrow-key presses. Chance is
 * steered by Roll, which reseeds Unity's random generator so the game's next draw meets a
 * condition. The map is 31 by 31 with the village at (15, 15) and y growing downward; fog textures
 * flip rows, so they are read at pixel row 30 - y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The World scene: each job played through the scene's own code (keys, clicks, time), then the rules they rest on.
public class WorldTests : GameTest
{
	/// <summary>
	/// Looked up on each use, so it refers to the World scene currently loaded.
	/// </summary>
	static WorldScene W => (WorldScene)UnityEngine.Object.FindObjectOfType(typeof(WorldScene));
	/// <summary>
	/// Row-major index into GM.map and GM.mask.
	/// </summary>
	static int I(int x, int y) => x + y * World.MAP_WIDTH;
	static int Here => I(World.curPos.x, World.curPos.y);
	static CharStatus Enemy => Host.Find("battle/enemy").GetComponent<CharStatus>();
	static CharStatus Me => Host.Find("battle/wanderer").GetComponent<CharStatus>();
	static long Gold => GM.getGame("goldnum");

	// Loads the stage with random fights off (tests that want one turn them on).
	static void Enter()
	{
		Load("World");
		W.FIGHT_CHANCE = 0f;
	}

	// Writes a tile code next to the player and steps onto it.
	static void Step(string code = ";", KeyCode key = KeyCode.UpArrow)
	{
		// Up is y - 1 and Down y + 1; any key other than the four arrows leaves both at 0 and
		// would overwrite the player's own tile.
		int dx = key == KeyCode.LeftArrow ? -1 : key == KeyCode.RightArrow ? 1 : 0, dy = key == KeyCode.UpArrow ? -1 : key == KeyCode.DownArrow ? 1 : 0;
		GM.map[I(World.curPos.x + dx, World.curPos.y + dy)] = code;
		Host.Press(key);
	}

	static void Ev(string button) => Host.Click("worldEventPopUp/Child/buttons/" + button);
	static void Cb(string button) => Host.Click("combatPopUp/Child/buttons/" + button);

	// Seeds the random numbers so that the next roll passes the test.
	static void Roll(Func<float, bool> ok)
	{
		// Tries seeds 1, 2, 3 and so on, stopping at the first whose first value passes; the
		// predicate must be satisfiable by some seed's first value.
		for (int s = 1; ; s++)
		{
			UnityEngine.Random.InitState(s);
			if (ok(UnityEngine.Random.value))
			{
				// Reseeding with the same seed makes the game's next Random.value equal the value
				// just tested; any other draw in between would consume it.
				UnityEngine.Random.InitState(s);
				return;
			}
		}
	}

	static void Hit(string weapon = "fists")
	{
		// A roll under 0.5 is used as a sure hit; misses in these tests need rolls above 0.9.
		Roll(v => v < 0.5f);
		Cb(weapon);
	}

	// The next step meets a wandering enemy with these stats (attacking every second).
	static void Fight(int hp = 100, float hit = 0f, float dmg = 1f)
	{
		// Every encounter is changed because which one the step picks is random.
		foreach (EventParam e in W.Encounters)
		{
			scenesParam s = e.scenes["start"];
			s.health = hp;
			s.hit = hit;
			s.damage = dmg;
			s.attackDelay = 1f;
		}
		// Chance 1 and delay 0 make the very next step start the fight.
		W.FIGHT_CHANCE = 1f;
		W.FIGHT_DELAY = 0;
		Step();
	}

	// A landmark's fights fall to one punch and never hit back.
	static void Weak(string scene)
	{
		// Only combat scenes are weakened; their damage is left alone since a hit chance of 0
		// never lands.
		foreach (scenesParam s in W.Setpieces[scene].scenes.Values.Where(s => s.combat))
		{
			s.health = 1;
			s.hit = 0f;
		}
	}

	// Steps onto a landmark, enters, wins its fight and presses continue.
	static void Clear(string code, string scene, string enter = "enter")
	{
		Step(code);
		Weak(scene);
		Ev(enter);
		Hit();
		// 2.7 s covers the time the won fight stays on screen before the loot view, as the Win
		// test shows at 0.5 s and 2.7 s.
		Host.Run(2.7f);
		Ev("continue");
	}

	// ---- entering, moving ----

	[Fact]
	public void Entering_GeneratesAndSavesMap_BuildsTilesFogAndSupplies()
	{
		Enter();
		// The map is saved under map1, the key for stage 1, as soon as the scene is entered, with
		// one mask entry per cell, 961 for 31 by 31.
		Assert.Equal(Json.Serialize(GM.map), EncryptedPlayerPrefs.GetString("map1", ""));
		Assert.Equal(961, ((List<object>)Json.Deserialize(EncryptedPlayerPrefs.GetString("mask1", ""))).Count);
		Assert.Equal("A", GM.map[I(15, 15)]);
		Assert.Equal((15, 15), (World.curPos.x, World.curPos.y));
		Assert.Equal("The Village", Text("TileGrid/tile_15_15/bubble"));
		// Tiles two rows up are visible and three rows up are not, so the starting light radius is
		// 2.
		Assert.True(Shown("TileGrid/tile_15_13"));
		Assert.False(Shown("TileGrid/tile_15_12"));
		// Fog alpha is 0 on lit cells and 1 on unseen ones; with rows flipped, row 12 is pixel row
		// 18.
		Assert.Equal(0f, W.fovShadow.FoVmap.GetPixel(15, 15).a);
		Assert.Equal(1f, W.fovShadow.FoVmap.GetPixel(15, 30 - 12).a);
		Assert.Equal("water 10", Text("supplies/Table/water"));
		Assert.Equal("hp 10/10", Text("HUD/healthCounter"));
		Assert.Equal("free 10/10", Text("HUD/free"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Entering_StartsVillageIncomeEveryWorkdelay()
	{
		GM.setGame("population", 3);
		Enter();
		// Load already ran 1 s, so after this the scene is 0.5 s short of workdelay and nothing is
		// paid; one more second passes it and three villagers yield 3 wood, then each further
		// workdelay adds 3.
		Host.Run(OutsideTap.workdelay - 1.5f);
		Assert.Equal(0f, GM.getStore("wood"));
		Host.Run(1f);
		Assert.Equal(3f, GM.getStore("wood"));
		Host.Run(OutsideTap.workdelay);
		Assert.Equal(6f, GM.getStore("wood"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ArrowKey_MovesLightsRevealsAndFollowsCamera()
	{
		Enter();
		Step();
		Assert.Equal((15, 14), (World.curPos.x, World.curPos.y));
		// After one step up to (15, 14), radius 2 reaches row 12; row 17 is out of light but stays
		// in the mask, since cells once seen remain revealed.
		Assert.True(W.lightmask[I(15, 12)] && (bool)GM.mask[I(15, 12)]);
		Assert.False(W.lightmask[I(15, 17)]);
		Assert.True((bool)GM.mask[I(15, 17)]);
		Assert.True(Shown("TileGrid/tile_15_12"));
		// Seen but unlit cells get fog alpha 0.5.
		Assert.Equal(0.5f, W.fovShadow.FoVmap.GetPixel(15, 30 - 17).a);
		Assert.Equal(new Vector3(32f, 32f, 0f), W.cameraT.localPosition);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ArrowKey_DoesNothingWhileAnEventIsOpen()
	{
		Enter();
		// H opens an event on arrival; while it is open the arrow key does not move the player.
		Step("H");
		Host.Press(KeyCode.UpArrow);
		Assert.Equal((15, 14), (World.curPos.x, World.curPos.y));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Scout_DoublesTheLightRadius()
	{
		GM.addPerk("scout");
		Enter();
		// With scout the radius doubles to 4: row 11 is lit, row 10 is not.
		Assert.True(W.lightmask[I(15, 11)] && (bool)GM.mask[I(15, 11)]);
		Assert.False(W.lightmask[I(15, 10)]);
		Assert.Empty(Host.Errors);
	}

	// ---- supplies ----

	[Fact]
	public void Walking_EatsMeat_ThenStarves_ThenOffersRevive()
	{
		GM.addOutfit("cured meat", 1);
		Enter();
		// Water is made to last so only food runs out.
		W.MOVES_PER_WATER = 100;
		// One cured meat: the first step leaves it, the second eats it, so food is spent every
		// second move.
		Step();
		Assert.Equal(1, GM.getOutfit("cured meat"));
		Step();
		Assert.Equal(0, GM.getOutfit("cured meat"));
		Assert.Equal("the meat has run out", Text("HUD/toast"));
		// Two more foodless moves set starvation, two after that bring up the revive popup.
		Step();
		Step();
		Assert.Equal("starvation sets in", Text("HUD/toast"));
		Assert.True(W.starvation);
		Step();
		Step();
		Assert.True(Shown("HUD/revivePopup"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Walking_DrinksWater_ThenThirsts_ThenReviveRefills()
	{
		Enter();
		W.MOVES_PER_FOOD = 100;
		// A single unit of water: one step empties it and hides the water row, the next sets
		// thirst, the third brings up the revive popup; revive clears thirst and refills to 10.
		W.setWater(1);
		Step();
		Assert.Equal(0, W.water);
		Assert.Equal("there is no more water", Text("HUD/toast"));
		Assert.False(Shown("supplies/Table/water"));
		Step();
		Assert.Equal("the thirst becomes unbearable", Text("HUD/toast"));
		Assert.True(W.thirst);
		Assert.False(Shown("HUD/revivePopup"));
		Step();
		Assert.True(Shown("HUD/revivePopup"));
		Host.Click("revivePopup/Child/revive");
		Assert.False(W.thirst);
		Assert.Equal("water 10", Text("supplies/Table/water"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Perks_SlowMetabolismAndDesertRat_HalveWhatWalkingUses()
	{
		GM.addPerk("slow metabolism");
		GM.addPerk("desert rat");
		GM.addOutfit("cured meat", 2);
		Enter();
		// With both perks four moves spend 1 meat and 2 water, against one meat every second move
		// and one water per move without them.
		Step();
		Step();
		Assert.Equal((2L, 9), (GM.getOutfit("cured meat"), W.water));
		Step();
		Step();
		Assert.Equal((1L, 8), (GM.getOutfit("cured meat"), W.water));
		Assert.Empty(Host.Errors);
	}

	// ---- random fights ----

	[Fact]
	public void RandomFight_AfterFightDelay_ShowsButtonsForCarriedWeapons()
	{
		GM.addOutfit("rifle", 1);
		GM.addOutfit("bullets", 2);
		GM.addOutfit("bola", 1);
		GM.addOutfit("medicine", 1);
		Enter();
		W.FIGHT_CHANCE = 1f;
		// Delay 2 lets two steps pass quietly before the third starts a fight, even with chance 1.
		W.FIGHT_DELAY = 2;
		Step();
		Step(";", KeyCode.LeftArrow);
		Assert.False(Shown("HUD/combatPopUp"));
		Step(";", KeyCode.RightArrow);
		Assert.True(Shown("HUD/combatPopUp"));
		Assert.Equal(W.activeEvent().title, Text("combatPopUp/Child/Title/Text"));
		Assert.Equal(W.activeEvent().scenes["start"].enemy, Text("battle/enemy/name"));
		// One button per carried weapon and per usable item; the iron sword is not carried, so it
		// has no button.
		foreach (string b in new[] { "fists", "rifle", "bola", "eat", "meds" })
			Assert.True(Shown("combatPopUp/Child/buttons/" + b), b);
		Assert.False(Shown("combatPopUp/Child/buttons/iron sword"));
		// eat is shown but starts disabled.
		Assert.True(Host.Find("combatPopUp/Child/buttons/eat").GetComponent<CoolingBtn>().disable);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Fight_AMissStillSpendsAmmo()
	{
		GM.addOutfit("rifle", 1);
		GM.addOutfit("bullets", 1);
		Enter();
		Fight();
		// A roll above 0.9 misses, yet the one bullet is used and the rifle button is disabled.
		Roll(v => v > 0.9f);
		Cb("rifle");
		Assert.Equal(0, GM.getOutfit("bullets"));
		Assert.True(Host.Find("combatPopUp/Child/buttons/rifle").GetComponent<CoolingBtn>().disable);
		Host.Run(0.5f);
		Assert.Equal(100f, Enemy.hp);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Fight_BolaStunsTheEnemy_WhoSkipsAttacksUntilItWearsOff()
	{
		GM.addOutfit("bola", 1);
		Enter();
		Fight(hit: 1f);
		// The bola lands but deals no damage; for 3.5 s the enemy, whose every attack would hit,
		// does not hurt the player, and by 5.5 s the stun is over and hp has dropped.
		Hit("bola");
		Host.Run(0.5f);
		Assert.True(Enemy.stunned);
		Assert.True(Shown("battle/enemy/stun"));
		Assert.Equal(100f, Enemy.hp);
		Host.Run(3f);
		Assert.Equal(10f, Me.hp);
		Host.Run(2f);
		Assert.False(Enemy.stunned);
		Assert.True(Me.hp < 10f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Fight_MeatAndMedsButtonsHeal()
	{
		GM.addOutfit("cured meat", 1);
		GM.addOutfit("medicine", 1);
		Enter();
		// Starting at 1 hp, eating heals to 9 and uses the meat; meds then take it to 10, the
		// maximum shown in the counter.
		W.plyerhealth = 1f;
		Fight();
		Cb("eat");
		Assert.Equal((9f, 9f, 0L), (W.plyerhealth, Me.hp, GM.getOutfit("cured meat")));
		Assert.True(Host.Find("combatPopUp/Child/buttons/eat").GetComponent<CoolingBtn>().disable);
		Cb("meds");
		Assert.Equal((10f, 10f, 0L), (W.plyerhealth, Me.hp, GM.getOutfit("medicine")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Fight_EnemyAttacksOnItsTimer()
	{
		Enter();
		Fight(hit: 1f, dmg: 3f);
		// With attackDelay 1 there is no hit at 0.9 s; the first lands by 1.5 s for 3 damage (10
		// to 7), in both the status and the HUD, and the second by 2.5 s (7 to 4).
		Host.Run(0.9f);
		Assert.Equal(10f, Me.hp);
		Host.Run(0.6f);
		Assert.Equal((7f, 7f), (Me.hp, W.plyerhealth));
		Assert.Equal("hp 7/10", Text("HUD/healthCounter"));
		Host.Run(1f);
		Assert.Equal(4f, Me.hp);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Stealthy_HalvesTheFightChance()
	{
		GM.addPerk("stealthy");
		Enter();
		W.FIGHT_CHANCE = 1f;
		W.FIGHT_DELAY = 0;
		// With fight chance 1 a roll of 0.5 or more still avoids the fight, so stealthy halves the
		// chance to 0.5.
		Roll(v => v >= 0.5f);
		Step();
		Assert.False(Shown("HUD/combatPopUp"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EvasiveAndMindReading_TogetherCutTheEnemyHitChance()
	{
		GM.addPerk("evasive");
		GM.addPerk("mind reading");
		Enter();
		Fight(hit: 0.5f, dmg: 3f);
		// A base hit chance of 0.5 misses on a roll between 0.36 and 0.4, so with both perks the
		// enemy's chance is at most 0.36.
		Roll(v => v > 0.36f && v <= 0.4f);
		Host.Run(1.5f);
		Assert.Equal(10f, Me.hp);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Damage_UnarmedPerksStack_AndUnarmedMasterHalvesTheCooldown()
	{
		foreach (string p in new[] { "boxer", "martial artist", "unarmed master", "barbarian" })
			GM.addPerk(p);
		Enter();
		Fight();
		// With unarmed master the fists cooldown is 1.
		Assert.Equal(1f, Host.Find("combatPopUp/Child/buttons/fists").GetComponent<CoolingBtn>().cooltime, 3);
		Hit();
		Host.Run(0.3f);
		// Fists deal 1 without perks (see the accuracy test); three perks each multiply by 1.8,
		// giving 5.832 and leaving 94.168, while barbarian adds nothing to fists.
		Assert.Equal(100f - 1.8f * 1.8f * 1.8f, Enemy.hp, 2);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Hit_PlaysTheWeaponsEffect_WhichEndsItselfWhenItsParticlesFinish()
	{
		Enter();
		Fight();
		Hit();
		Host.Run(0.2f);
		// The effect object is named after the weapon and removes itself once its particles
		// finish, leaving the enemy in place.
		Assert.True(Shown("battle/enemy/fists"));
		Host.Run(1.5f);
		Assert.False(Shown("battle/enemy/fists"));
		Assert.NotNull(Host.Find("battle/enemy"));
	}

	[Fact]
	public void Damage_BarbarianRaisesMeleeOnly()
	{
		GM.addOutfit("iron sword", 1);
		GM.addPerk("barbarian");
		GM.addPerk("boxer");
		Enter();
		Fight();
		Hit("iron sword");
		Host.Run(0.3f);
		// The sword deals 6 with barbarian, while boxer, an unarmed perk, does not apply.
		Assert.Equal(94f, Enemy.hp, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HitChance_EachAttackAccuracyLevelAddsOnePercent()
	{
		GM.setGame("attack accuracy", 10);
		Enter();
		Fight();
		// Ten accuracy levels make a roll between 0.85 and 0.9 hit; the fists deal 1.
		Roll(v => v > 0.85f && v <= 0.9f);
		Cb("fists");
		Host.Run(0.3f);
		Assert.Equal(99f, Enemy.hp, 3);
		Assert.Empty(Host.Errors);
	}

	// ---- winning and losing ----

	[Fact]
	public void Win_ShowsLootAfterTheExit_TakingFillsOutfit_LeaveCloses()
	{
		Enter();
		foreach (EventParam e in W.Encounters)
			e.scenes["start"].loot = new Dictionary<string, lootParam> { { "fur", new lootParam { chance = 1f, min = 2f, max = 2f } } };
		Fight(hp: 1);
		Hit();
		// 0.5 s after the killing blow the fight is won but still shown; 2.7 s after it, the loot
		// view replaces it.
		Host.Run(0.5f);
		Assert.True(W.won && Shown("HUD/combatPopUp"));
		Host.Run(2.2f);
		Assert.False(Shown("HUD/combatPopUp"));
		Assert.Equal("fur(2)", Text("buttons/loot_fur/Label"));
		// Each click takes one: fur(2) becomes fur(1), and after the second the button is gone and
		// the outfit holds 2.
		Ev("loot_fur");
		Assert.Equal("fur(1)", Text("buttons/loot_fur/Label"));
		Ev("loot_fur");
		Assert.Equal(2, GM.getOutfit("fur"));
		Assert.False(Shown("buttons/loot_fur"));
		// Leave closes the event, clears the active event and counts the kill.
		Ev("leave");
		Assert.False(Shown("HUD/worldEventPopUp"));
		Assert.Null(W.activeEvent());
		Assert.Equal(1, GM.getGame("numkill"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KnockedOut_RevivePopupShowsCost_ReviveRestoresHpForCrystals()
	{
		Enter();
		long gold = Gold;
		// hit 1 and damage 100 knock the player out on the first attack, about 1 s in.
		Fight(hit: 1f, dmg: 100f);
		Host.Run(1.5f);
		Assert.True(Shown("HUD/revivePopup"));
		// The first revive costs 3 and restores full hp.
		Assert.Equal("3", Text("revivePopup/Child/revive/image/costNum"));
		Assert.Equal(gold.ToString(), Text("revivePopup/Child/GoldNum"));
		Host.Click("revivePopup/Child/revive");
		Assert.False(Shown("HUD/revivePopup"));
		Assert.Equal((10f, 10f, gold - 3), (W.plyerhealth, Me.hp, Gold));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KnockedOut_GiveUp_DiesLosesOutfitAndLoadsGame()
	{
		GM.addOutfit("fur", 3);
		GM.setGame("attack power", 5);
		Enter();
		Fight(hit: 1f, dmg: 100f);
		Host.Run(1.5f);
		// Giving up marks the player dead, empties the outfit and resets attack power; about 5.7 s
		// after the click the Game scene loads.
		Host.Click("revivePopup/Child/give up");
		Assert.False(Shown("HUD/revivePopup"));
		Host.Run(2.5f);
		Assert.True(W.dead && Shown("Camera/FadeOut"));
		Assert.Empty(GM.outfit);
		Assert.Equal(0, GM.getGame("attack power"));
		Host.Run(3.2f);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Revive_CostsThreeFiveEight_TheFourthKnockoutEndsTheRun()
	{
		Enter();
		long gold = Gold;
		Fight(hit: 1f, dmg: 100f);
		// Each revive costs more, 3 then 5 then 8, 16 in all; the fourth knockout shows no popup
		// and the run ends in Game.
		foreach (string cost in new[] { "3", "5", "8" })
		{
			Host.Run(1.5f);
			Assert.Equal(cost, Text("revivePopup/Child/revive/image/costNum"));
			Host.Click("revivePopup/Child/revive");
		}
		Assert.Equal(gold - 16, Gold);
		Host.Run(1.5f);
		Assert.False(Shown("HUD/revivePopup"));
		Host.Run(5.5f);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Revive_WithoutEnoughCrystals_OffersTheShop()
	{
		GM.setGame("goldnum", 2);
		Enter();
		Fight(hit: 1f, dmg: 100f);
		Host.Run(1.5f);
		// With 2 crystals against a cost of 3 nothing is paid, hp stays 0 and a yes/no prompt
		// offers the shop.
		Host.Click("revivePopup/Child/revive");
		Assert.True(Shown("HUD/revivePopup"));
		Assert.Equal((0f, 2L), (W.plyerhealth, Gold));
		Host.Click("HUD/YesNoPopUp/Child/yes");
		Assert.True(Shown("HUD/Shop_Popup"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Revive_GivesBackEatenMeat_OnlyAsMuchAsFits()
	{
		GM.addOutfit("cured meat", 10);
		Enter();
		// Entered with 10 meat, then cut to 4 and given 7 iron before the knockout; after the
		// revive the outfit holds 6 meat, not 10.
		GM.addOutfit("cured meat", -6);
		GM.addOutfit("iron", 7);
		Fight(hit: 1f, dmg: 100f);
		Host.Run(1.5f);
		Host.Click("revivePopup/Child/revive");
		Assert.Equal(6, GM.getOutfit("cured meat"));
		Assert.Empty(Host.Errors);
	}

	// ---- landmarks ----

	[Fact]
	public void Landmark_EnterCost_LackOfCostPopupWithoutTorch_FightWithOne()
	{
		Enter();
		Step("V");
		Assert.Equal("A Damp Cave", Text("worldEventPopUp/Child/Title/Text"));
		// Without a torch, go in opens the lack-of-cost panel listing 1 torch and starts no fight.
		Ev("go in");
		Assert.True(Shown("worldEventPopUp/Child/lackofcost"));
		Assert.Equal("1", Text("lackofcost/Child/Table/torch/Num"));
		Assert.False(Shown("HUD/combatPopUp"));
		Host.Click("lackofcost/Child/okBtn");
		Assert.False(Shown("lackofcost"));
		GM.addOutfit("torch", 1);
		// With the torch, entering spends it and starts the cave fight.
		Ev("go in");
		Assert.Equal(0, GM.getOutfit("torch"));
		Assert.True(Shown("HUD/combatPopUp"));
		Assert.Equal("beast", Text("battle/enemy/name"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Landmark_EnterCost_TakesNothingWhenOneOfTwoCostsIsLacking()
	{
		Enter();
		// Two costs with only the torch carried: the panel lists the missing medicine and the
		// torch is not spent, so costs are taken all or none.
		W.Setpieces["cave"].scenes["start"].buttons["go in"].cost = new Dictionary<string, long> { { "torch", 1L }, { "medicine", 1L } };
		GM.addOutfit("torch", 1);
		Step("V");
		Ev("go in");
		Assert.Equal("1", Text("lackofcost/Child/Table/medicine/Num"));
		Assert.Equal(1, GM.getOutfit("torch"));
	}

	[Fact]
	public void Landmark_ContinueRollsTheNextScene()
	{
		Enter();
		Step("Y");
		Weak("city");
		Ev("enter");
		Hit();
		Host.Run(2.7f);
		// A roll of 0.5 or more after the fight leads to the cleared scene, which offers leave.
		Roll(v => v >= 0.5f);
		Ev("continue");
		Assert.Equal("cleared", W.activeScene);
		Assert.True(Shown("worldEventPopUp/Child/buttons/leave"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NextScene_IsTheSmallestThresholdAboveTheRoll()
	{
		Enter();
		Step("Y");
		// Each next scene has a threshold and the roll picks the smallest one above it, so a roll
		// under 0.5 picks fight2 (0.5) over cleared (1).
		W.Setpieces["city"].scenes["fight"].buttons["continue"].nextScene = new Dictionary<string, float> { { "cleared", 1f }, { "fight2", 0.5f } };
		Weak("city");
		Ev("enter");
		Hit();
		Host.Run(2.7f);
		Roll(v => v < 0.5f);
		Ev("continue");
		Assert.Equal("fight2", W.activeScene);
		Assert.Equal("swordsman of devil", Text("battle/enemy/name"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Mine_Cleared_MarksVisited_LootFillsOutfit_RoadHome_MineBuilt()
	{
		Enter();
		// One step up first, so the mine lands at (15, 13) with (15, 14) between it and the
		// village.
		Step();
		Clear("C", "coalmine");
		// Clearing marks the tile with a trailing !.
		Assert.Equal("C!", GM.map[Here]);
		Assert.Equal("the coal mine is clear of dangers. a road leads home.", Text("HUD/toast"));
		Ev("loot_coal");
		Assert.Equal(1, GM.getOutfit("coal"));
		Ev("leave");
		// A road now covers the cell between; two moves down reach the village, where carried coal
		// goes to the stores and a coal mine is built.
		Assert.Equal("#", GM.map[I(15, 14)]);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.DownArrow);
		Assert.Equal(1f, GM.getStore("coal"));
		Assert.Equal(1, GM.getBuilding("coal mine"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Loot_WhenTheBagIsFull_DropMenuMakesRoom()
	{
		// 10 iron fills the starting capacity of 10.
		GM.addOutfit("iron", 10);
		Enter();
		Clear("C", "coalmine");
		Ev("loot_coal");
		// The coal does not fit, and the drop menu lists the iron.
		Assert.Equal(0, GM.getOutfit("coal"));
		Assert.Equal("iron x1", Text("dropMenu/Child/menu/SubPanel/Table/iron/Label"));
		// Dropping one iron frees the space, and the dropped iron becomes its own loot button,
		// iron(1).
		Host.Click("dropMenu/Child/menu/SubPanel/Table/iron");
		Assert.False(Shown("dropMenu"));
		Assert.Equal(9, GM.getOutfit("iron"));
		Assert.Equal("iron(1)", Text("buttons/loot_iron/Label"));
		Ev("loot_coal");
		Assert.Equal(1, GM.getOutfit("coal"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Landmark_RewardGoesToTheStores()
	{
		Enter();
		Clear("U", "cache");
		// The cache's reward goes straight to the stores: 100 wood and 20 fur.
		Assert.Equal((100f, 20f), (GM.getStore("wood"), GM.getStore("fur")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Outpost_RefillsWaterOnce()
	{
		Enter();
		W.setWater(3);
		// Stepping on an outpost refills water to 10 and marks it used, hiding its bubble.
		Step("P");
		Assert.Equal(10, W.water);
		Assert.Equal("water replenished", Text("HUD/toast"));
		Assert.True(W.usedOutposts[Here]);
		Assert.False(Shown("TileGrid/tile_15_14/bubble"));
		Ev("leave");
		Step(";", KeyCode.LeftArrow);
		W.setWater(3);
		// Returning to the used outpost moves the player but opens no event and leaves water at 3.
		Host.Press(KeyCode.RightArrow);
		Assert.Equal(15, World.curPos.x);
		Assert.False(Shown("HUD/worldEventPopUp"));
		Assert.Equal(3, W.water);
		Assert.Empty(Host.Errors);
	}

	// ---- the boss ----

	[Fact]
	public void Boss_Cleared_StarsScoreAndNextStage()
	{
		Enter();
		// Revealing every cell gives the full score of 961, the count of revealed cells.
		for (int i = 0; i < GM.mask.Count; i++) GM.mask[i] = true;
		Clear("E", "boss");
		Assert.True(Shown("HUD/BossClearPopup"));
		Assert.Equal("STAGE 1 CLEAR!", Text("BossClearPopup/Child/Tilte"));
		Assert.Equal("961", Text("BossClearPopup/Child/Score/score"));
		// A first clear of stage 1 earns 3 stars and records the score, and highstage goes to 2 on
		// the manager and in the save.
		Assert.Equal((3L, 961L, 2L, 2L), (GM.getGame("Star_1"), GM.getGame("HighScore_1"), GM.highstage, GM.getGame("highstage")));
		// The stars animate in; after 1.5 s each lit star shares one sprite.
		Host.Run(1.5f);
		Sprite on = Host.Find("star/star1").GetComponent<UI2DSprite>().sprite2D;
		Assert.Same(on, Host.Find("star/star3").GetComponent<UI2DSprite>().sprite2D);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Stars_TwoAbove60Percent_BestResultsKept_HighstageOnlyForTheHighest()
	{
		GM.setGame("Star_1", 3);
		GM.setGame("HighScore_1", 900);
		GM.highstage = 3;
		Enter();
		// 673 of 961 cells is 70 %, which earns two stars.
		for (int i = 0; i < GM.mask.Count; i++) GM.mask[i] = i < 673;
		Clear("E", "boss");
		Assert.Equal("673", Text("BossClearPopup/Child/Score/score"));
		Assert.False(Shown("BossClearPopup/Child/Score/new"));
		// The earlier 3 stars and 900 are kept, no new-record label shows, and highstage stays 3
		// since stage 1 is below it.
		Assert.Equal((3L, 900L, 3L), (GM.getGame("Star_1"), GM.getGame("HighScore_1"), GM.highstage));
		Host.Run(1.5f);
		Sprite on = Host.Find("star/star1").GetComponent<UI2DSprite>().sprite2D;
		Assert.Same(on, Host.Find("star/star2").GetComponent<UI2DSprite>().sprite2D);
		Assert.NotSame(on, Host.Find("star/star3").GetComponent<UI2DSprite>().sprite2D);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BossClear_FirstClickAsksForRating_HomeResetsTheMapAndLoadsGame()
	{
		Enter();
		Clear("E", "boss");
		// Until a rating is given, the first home click shows the rating popup instead of leaving;
		// after no, home clears map1 and mask1 to empty lists and loads Game.
		Host.Click("BossClearPopup/Child/home");
		Assert.True(Shown("ratingPopUp"));
		Host.Click("ratingPopUp/Child/no");
		Host.Click("BossClearPopup/Child/home");
		Assert.False(Shown("ratingPopUp"));
		Assert.Equal(("[]", "[]"), (EncryptedPlayerPrefs.GetString("map1", ""), EncryptedPlayerPrefs.GetString("mask1", "")));
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BossClear_AfterRating_MapButtonGoesToTheMap()
	{
		// With rating already set, map leaves at once for Map and still clears the stage's saved
		// map.
		GM.addGame("rating", 1);
		Enter();
		Clear("E", "boss");
		Host.Click("BossClearPopup/Child/map");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal("[]", EncryptedPlayerPrefs.GetString("map1", ""));
		Assert.Empty(Host.Errors);
	}

	// ---- bag, capacity, shop, escape, village ----

	[Fact]
	public void BuyBag_ForCrystals_AddsThirtySpace()
	{
		Enter();
		long gold = Gold;
		Fight();
		// The bag can be bought during a fight for 5 crystals; it raises capacity from 10 to 40
		// and then hides its button.
		Host.Click("worldEventPopUp/Child/bag");
		Host.Click("HUD/YesNoPopUp/Child/yes");
		Assert.Equal((1L, gold - 5), (GM.getGame("buybag"), Gold));
		Assert.Equal("free 40/40", Text("HUD/free"));
		Assert.False(Shown("worldEventPopUp/Child/bag"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Capacity_RucksackThenConvoyWithBag()
	{
		GM.addStore("rucksack", 1);
		GM.addOutfit("cured meat", 4);
		Enter();
		// A rucksack makes capacity 30, and 4 cured meat leave 28 free.
		Assert.Equal(("rucksack", "free 28/30"), (Text("HUD/backpackTitle"), Text("HUD/free")));
		GM.addStore("convoy", 1);
		GM.setGame("buybag", 1);
		Enter();
		// Convoy with the bought bag gives 120, with the same meat using 2.
		Assert.Equal("free 118/120", Text("HUD/free"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Shop_BuyingMeatFillsTheOutfit()
	{
		Enter();
		long gold = Gold;
		Host.Click("HUD/shop");
		Assert.True(Shown("HUD/Shop_Popup"));
		Host.Click("Shop_Popup/Child/Table/materials/cured meat");
		// Here one crystal puts 5 cured meat in the outfit, not the stores as on Title, and the
		// supplies row shows it.
		Assert.Equal((5L, gold - 1), (GM.getOutfit("cured meat"), Gold));
		Assert.Equal("cured meat 5", Text("supplies/Table/cured meat"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Escape_ClosesTheShopFirst_ThenAsks_YesDies()
	{
		Enter();
		Host.Click("HUD/shop");
		// The first Escape only closes the shop; the second asks, and yes counts as death and
		// leads to Game 3.2 s later.
		Host.Press(KeyCode.Escape);
		Assert.False(Shown("HUD/Shop_Popup"));
		Assert.False(Shown("gotoPreviousPopUp"));
		Host.Press(KeyCode.Escape);
		Assert.Equal("Do you want to go to the previous scene?", Text("gotoPreviousPopUp/Child/Label"));
		Host.Click("gotoPreviousPopUp/Child/yes");
		Assert.True(W.dead);
		Host.Run(3.2f);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Village_SteppingOnIt_PutsOutfitInStoresAndLoadsGame()
	{
		GM.addOutfit("fur", 3);
		Enter();
		Step();
		// Down from (15, 14) lands on the village: the outfit moves to the stores, the module
		// becomes Room and Game loads.
		Host.Press(KeyCode.DownArrow);
		Assert.Equal(3f, GM.getStore("fur"));
		Assert.Empty(GM.outfit);
		Assert.Equal(ActiveModule.Room, GM.activeModule);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	// ---- the map ----

	[Fact]
	public void Map_EveryLandmarkPlaced_BossFarOut()
	{
		Enter();
		foreach (string code in W.LANDMARKS.Keys)
			Assert.Contains(code, GM.map.Cast<string>());
		int e = GM.map.IndexOf("E");
		// Chebyshev distance from the centre: the boss lies at least 12 cells out in x or y.
		Assert.True(Math.Max(Math.Abs(e % 31 - 15), Math.Abs(e / 31 - 15)) >= 12);
		// Exactly one village.
		Assert.Single(GM.map.Cast<string>(), c => c == "A");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Map_SavedOnReturn_IsReadBackNextVisit()
	{
		Enter();
		Step();
		// Captured after one step, then the player returns home, which saves the map; re-entering
		// must read back the same map and the revealed cell at row 12.
		string map = Json.Serialize(GM.map);
		Host.Press(KeyCode.DownArrow);
		Enter();
		Assert.Equal(map, Json.Serialize(GM.map));
		Assert.True((bool)GM.mask[I(15, 12)]);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void UncoverMap_RevealsEverything_AndIsUsedUp()
	{
		GM.setGame("uncovermap", 1);
		Enter();
		// uncovermap reveals every cell on entry and is reset to 0.
		Assert.All(GM.mask, m => Assert.True((bool)m));
		Assert.Equal(0, GM.getGame("uncovermap"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Insight_MinimapOnlyWithThePerk_FollowsThePlayer()
	{
		Enter();
		// No minimap without insight.
		Assert.False(Shown("HUD/minimap"));
		GM.addPerk("insight");
		Enter();
		Assert.True(Shown("HUD/minimap"));
		Step();
		Texture2D mini = W.miniFog.miniMap;
		// After moving to (15, 14) the minimap marks the player's cell white and the village cell
		// no longer.
		Assert.Equal(Color.white, mini.GetPixel(15, 30 - 14));
		Assert.NotEqual(Color.white, mini.GetPixel(15, 30 - 15));
		Assert.Empty(Host.Errors);
	}
}
