/*
 * Runs the map-exploration screen. Each step on the map goes through doSpace, which uses up food
 * and water, starts a landmark's event or a random encounter, and keeps the tiles and fog in step
 * with the camera. Events are pushed onto eventStack. loadScene shows the chosen scene of the
 * active event either as a story popup (startStory) or as a real-time fight (startCombat).
 * buttonClick spends costs and rolls the next scene. In a fight, a looping HOTween timer drives
 * enemyAttack, and cooldown buttons call useWeapon, eatMeat and useMeds on this object. Both sides
 * resolve hits through animateMelee or animateRanged, whose callbacks lead to winFight, the revive
 * popup, looseCombat or die. The won and dead flags stop pending callbacks once a fight or the run
 * has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

/// <summary>
/// Many private methods here take the clicked GameObject and are reached only through button
/// components. Those components are given this object as target and the method's name as a string
/// in message, so renaming a method such as eatMeat, useWeapon, getLoot or dropStuff breaks its
/// buttons without a compile error.
/// </summary>
public class WorldScene : World
{
	/// <summary>
	/// Supplies the building art for story popups and the fixed images shown after a fight, such as
	/// walkImage.
	/// </summary>
	public WorldImage worldImage;

	/// <summary>
	/// Parent of every tile object. tileInScreen also reads the localScale of this transform's
	/// parent.
	/// </summary>
	public Transform TileGrid;

	/// <summary>
	/// Start centres this on the player's tile. tileInScreen builds the visible rectangle from its
	/// world position and lossyScale.
	/// </summary>
	public Transform cameraT;

	/// <summary>
	/// Parent for YesNoPopUp instances. buyBagBtnClick finds such a popup here by name to close it.
	/// </summary>
	public Transform HudT;

	/// <summary>
	/// Each visible tile is lit or darkened here, and its FoVmap is applied once after a full pass
	/// in updateTile.
	/// </summary>
	public FovShadow fovShadow;

	/// <summary>
	/// Initialised only when the "insight" perk is owned. Otherwise its parent is hidden, and
	/// doSpace uses that parent's active state to decide whether to update it.
	/// </summary>
	public MiniFog miniFog;

	/// <summary>
	/// Single toast label. notify kills its fade and restarts it, so a new message replaces the old
	/// one at once.
	/// </summary>
	public UILabel toast;

	public UILabel healthCounter;

	public UILabel backpackTitle;

	public UILabel free;

	public UITable suppliesTable;

	public GameObject TileObject;

	/// <summary>
	/// Story popup that is reused for every non-combat scene. It is also activated under the combat
	/// popup so that winFight can refill it once the enemy is gone.
	/// </summary>
	public GameObject worldEventPopUp;

	/// <summary>
	/// Fight popup. Its Child/buttons table holds the cooldown buttons, and reviveBtnClick checks
	/// whether it is active to tell if a fight is in progress.
	/// </summary>
	public GameObject combatPopUp;

	public GameObject BossClearPopup;

	public GameObject revivePopup;

	/// <summary>
	/// Shown by die at the start of the 3 second wait before the scene changes.
	/// </summary>
	public GameObject FadeOut;

	/// <summary>
	/// Intro mask that Start scales up to 30 times its size and then destroys.
	/// </summary>
	public GameObject Mask_ani;

	/// <summary>
	/// Hint bubble that updateSupplies fills with a "buy ..." text when water or cured meat runs
	/// low.
	/// </summary>
	public GameObject bubble;

	public Shop Shop_Popup;

	public Sprite laser;

	public Sprite grenade;

	public Sprite bola;

	/// <summary>
	/// Fighter transforms found by startCombat. Their object names, "wanderer" and "enemy", decide
	/// the direction of attacks in animateMelee and animateRanged.
	/// </summary>
	private Transform wandererT;

	private Transform enemyT;

	/// <summary>
	/// Map code of the tile the player last stepped on, set by doSpace. Story images and the
	/// "cleared" text look it up in LANDMARKS.
	/// </summary>
	private string curTile;

	private AudioClip missSound;

	/// <summary>
	/// Steps taken on this expedition. It is added to the "explore" total on death or stage clear.
	/// </summary>
	private long exploreWalk;

	/// <summary>
	/// Set while starving or thirsty. useSupplies plays the breath sound on every step while it
	/// holds.
	/// </summary>
	private bool breathsound;

	/// <summary>
	/// Makes the first boss-clear button press show the rating popup and later presses navigate.
	/// </summary>
	private bool aleadshowrating;

	public PlayerController playerController;

	/// <summary>
	/// Clamps the new value to the maximum health and redraws the HUD counter with floored numbers.
	/// For example, 37.6 with a maximum of 50 shows "37/50" after the localized "hp" prefix. It
	/// does not touch the fighters' CharStatus, so combat code sets that separately.
	/// </summary>
	private void setHp(float hp)
	{
		plyerhealth = hp;
		if (plyerhealth > World.getMaxHealth())
		{
			plyerhealth = World.getMaxHealth();
		}
		healthCounter.text = GameManager.Instance.getString("hp") + " " + Math.Floor(plyerhealth) + "/" + Math.Floor(World.getMaxHealth());
	}

	/// <summary>
	/// 
	/// 이번 이벤트의 제목을 나타 냅니다.
	/// </summary>
	/// <param name="scene"></param>
	private void startStory(scenesParam scene)
	{
		// Called for every story scene, including each later scene of the same event.
		GameManager.Instance.showInterstitial();
		worldEventPopUp.SetActive(true);
		// The title comes from the active event, not from the scene, so it stays the same across
		// an event's scenes.
		LocalText titleText = worldEventPopUp.transform.Find("Child/Title/Text").GetComponent<LocalText>();
		titleText.changeText(activeEvent().title);
		UITable descriptions = worldEventPopUp.transform.Find("Child/descriptions").GetComponent<UITable>();
		// The popup is reused, so the previous scene's lines are destroyed before the new ones are
		// added.
		SpongeUtils.DestroyAllChild(descriptions.transform);
		foreach (string text in scene.text)
		{
			GameObject line = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventlog"));
			LocalText lineText = line.GetComponent<LocalText>();
			lineText.changeText(text.Trim());
			line.transform.parent = descriptions.transform;
			line.transform.localScale = Vector3.one;
			line.transform.localPosition = Vector3.zero;
		}
		descriptions.Reposition();
		UI2DSprite image = worldEventPopUp.transform.Find("Child/image").GetComponent<UI2DSprite>();
		// The image is looked up through LANDMARKS[curTile], so this path expects curTile to be a
		// landmark code.
		image.sprite2D = worldImage.getbuildingImage(LANDMARKS[curTile].scene);
		image.MakePixelPerfect();
		UITable buttonTable = worldEventPopUp.transform.Find("Child/buttons").GetComponent<UITable>();
		SpongeUtils.DestroyAllChild(buttonTable.transform);
		// Reads the tile under the player again. The entry sound plays only on the "start" scene,
		// and only while the code is still a bare landmark key. After markVisited, "H" becomes
		// "H!", which is not a key, so a revisit is silent.
		string tileCode = (string)GameManager.Instance.map[World.curPos.x + World.curPos.y * World.MAP_WIDTH];
		if (LANDMARKS.ContainsKey(tileCode) && activeScene == "start")
		{
			string sound = "building_in";
			if (tileCode == "P")
			{
				sound = "p_in";
			}
			AudioClip audioClip = Resources.Load("Sounds/" + sound, typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(audioClip);
		}
		// When a scene has loot, the "take" header shows and loot buttons are rolled. The
		// disposable bag is offered only while "buybag" is still 0.
		if (scene.loot != null)
		{
			SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "take").SetActive(true);
			drawLoot(buttonTable, scene.loot);
			if (GameManager.Instance.getGame("buybag") > 0)
			{
				SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "bag").SetActive(false);
			}
			else
			{
				SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "bag").SetActive(true);
				UILabel bagLabel = worldEventPopUp.transform.Find("Child/bag/textbg/text").GetComponent<UILabel>();
				bagLabel.text = GameManager.Instance.getString("buy") + " " + GameManager.Instance.getString("a disposable bag") + " (+30)";
				// Sizes the bag button's background to the label width plus 104 pixels of padding.
				bagLabel.parent.GetComponent<UI2DSprite>().width = (int)bagLabel.localSize.x + 104;
			}
		}
		else
		{
			SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "take").SetActive(false);
			SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "bag").SetActive(false);
		}
		// Scene buttons are added after the loot buttons, so loot appears first in the table.
		drawButtons(buttonTable, scene);
		buttonTable.Reposition();
	}

	private void startCombat(scenesParam scene)
	{
		// Cleared so that enemyAttack and the hit callbacks, which bail out once won is set, work
		// for this new fight.
		won = false;
		GameManager.Instance.Effect_soundStop();
		if (scene.buttons != null)
		{
			// A scene counts as a boss fight if any of its buttons can lead to "bossclear". The
			// alert then plays at 0.2 s and 0.8 s, and the warning banner is destroyed after 1.5
			// s. break keeps this to one warning.
			foreach (string key in scene.buttons.Keys)
			{
				Buttons buttons = scene.buttons[key];
				if (buttons.nextScene.ContainsKey("bossclear"))
				{
					AudioClip ac = Resources.Load("Sounds/alert_boss", typeof(AudioClip)) as AudioClip;
					// Tweening localPosition to its own current value moves nothing. It serves
					// only as a timer whose OnComplete fires after the given duration, and the
					// same pattern is used throughout this class.
					HOTween.To(base.transform, 0.2f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
					{
						GameManager.Instance.Effect_sound(ac);
					}));
					HOTween.To(base.transform, 0.8f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
					{
						GameManager.Instance.Effect_sound(ac);
					}));
					GameObject bosswarning = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/bosswarning"));
					// The prefab's local position is saved before reparenting and restored
					// afterwards, so the banner keeps its authored placement inside the combat
					// popup.
					Vector3 localPosition = bosswarning.transform.localPosition;
					bosswarning.transform.parent = combatPopUp.transform;
					bosswarning.transform.localScale = Vector3.one;
					bosswarning.transform.localPosition = localPosition;
					HOTween.To(base.transform, 1.5f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
					{
						UnityEngine.Object.Destroy(bosswarning);
					}));
					break;
				}
			}
		}
		// The story popup is switched on beneath the combat popup, and its bag offer is refreshed,
		// so that winFight can reuse it when the fight ends.
		worldEventPopUp.SetActive(true);
		if (GameManager.Instance.getGame("buybag") > 0)
		{
			SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "bag").SetActive(false);
		}
		else
		{
			SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "bag").SetActive(true);
			UILabel bagLabel = worldEventPopUp.transform.Find("Child/bag/textbg/text").GetComponent<UILabel>();
			bagLabel.text = GameManager.Instance.getString("buy") + " " + GameManager.Instance.getString("a disposable bag") + " (+30)";
			bagLabel.parent.GetComponent<UI2DSprite>().width = (int)bagLabel.localSize.x + 104;
		}
		combatPopUp.SetActive(true);
		combatPopUp.transform.Find("Child/Title/Text").GetComponent<LocalText>()
			.changeText(activeEvent().title);
		UITable descriptions = combatPopUp.transform.Find("Child/descriptions").GetComponent<UITable>();
		SpongeUtils.DestroyAllChild(descriptions.transform);
		GameObject line = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventlog"));
		LocalText lineText = line.GetComponent<LocalText>();
		if (LANDMARKS.ContainsKey(curTile))
		{
			lineText.changeText(getEnemyText(scene.enemy, LANDMARKS[curTile].scene));
		}
		else
		{
			lineText.changeText(getEnemyText(scene.enemy, string.Empty));
		}
		line.transform.parent = descriptions.transform;
		line.transform.localScale = Vector3.one;
		line.transform.localPosition = Vector3.zero;
		descriptions.Reposition();
		// Both fighters start at fixed spots, the enemy at x 180 and the wanderer at x -180 with y
		// 0. The attack animations use the same constants as their return points.
		Transform battle = combatPopUp.transform.Find("Child/battle");
		wandererT = battle.Find("wanderer");
		enemyT = battle.Find("enemy");
		// Stops any tween left on the enemy, such as the previous fight's death slide, before it
		// is moved back.
		HOTween.Kill(enemyT);
		Vector3 position = enemyT.localPosition;
		position.x = 180f;
		position.y = 0f;
		enemyT.localPosition = position;
		position.x = -180f;
		wandererT.localPosition = position;
		CharStatus wandererStatus = wandererT.GetComponent<CharStatus>();
		CharStatus enemyStatus = enemyT.GetComponent<CharStatus>();
		// The wanderer's combat hp is copied from plyerhealth. The enemy starts at full
		// scene.health, which also serves as its maximum.
		wandererStatus.hp = plyerhealth;
		wandererStatus.maxHp = World.getMaxHealth();
		updateFighterDiv(wandererT);
		enemyStatus.hp = scene.health;
		enemyStatus.maxHp = scene.health;
		enemyStatus.stunned = false;
		SpongeUtils.getChildGameObject(enemyT, "stun").SetActive(false);
		battle.Find("enemy/name").GetComponent<LocalText>()
			.changeText(scene.enemy);
		UI2DSprite enemyImage = enemyT.Find("Image").GetComponent<UI2DSprite>();
		enemyImage.sprite2D = WorldImage.getEnemyImage(scene.enemy);
		enemyT.Find("name").GetComponent<UILabel>().alpha = enemyImage.alpha = 1f;
		enemyT.Find("HP").GetComponent<HealthBar>().Init();
		updateFighterDiv(enemyT);
		UITable buttonTable = combatPopUp.transform.Find("Child/buttons").GetComponent<UITable>();
		SpongeUtils.DestroyAllChild(buttonTable.transform);
		// Fists come first, then one button per weapon the player owns. The eat button is added in
		// every case but disabled when there is no meat, and meds are added only if some are
		// owned.
		createAttackButton(buttonTable.transform, "fists");
		foreach (string weaponName in World.Weapons.Keys)
		{
			if (!(GameManager.Instance.getOutfit(weaponName) > 0))
			{
				continue;
			}
			createAttackButton(buttonTable.transform, weaponName);
		}
		createEatMeatButton(buttonTable.transform, 1f);
		if (GameManager.Instance.getOutfit("medicine") > 0)
		{
			createUseMedsButton(buttonTable.transform, 1f);
		}
		// With more than ten buttons the vertical padding is removed so the table still fits.
		if (buttonTable.transform.childCount > 10)
		{
			buttonTable.padding.y = 0f;
		}
		buttonTable.Reposition();
		// The old timer is killed so that only one enemy attack loop runs.
		if (_enemyAttackTimer != null)
		{
			HOTween.Kill(_enemyAttackTimer);
		}
		// Endless loops of scene.attackDelay seconds. Each finished loop calls enemyAttack, which
		// then restarts the timer itself.
		_enemyAttackTimer = HOTween.To(base.transform, scene.attackDelay, new TweenParms().Prop("localPosition", base.transform.localPosition).Loops(-1).OnStepComplete(delegate
		{
			enemyAttack();
		}));
	}

	private void enemyAttack()
	{
		// Once the fight is decided or the player is dead, queued timer steps do nothing.
		if (won || dead)
		{
			return;
		}
		// A stunned enemy skips its attack, but the timer is still restarted below, so it tries
		// again after a full interval.
		if (!enemyT.GetComponent<CharStatus>().stunned)
		{
			scenesParam scenesParam = activeEvent().scenes[activeScene];
			// The attack sound is chosen from the enemy label's English text. Ranged enemies use
			// "shoot", and names not listed keep "en_attack_basic".
			string english = combatPopUp.transform.Find("Child/battle/enemy/name").GetComponent<LocalText>().english;
			string path = "en_attack_basic";
			if (israngedEnemy(english))
			{
				path = "shoot";
			}
			else
			{
				switch (english)
				{
				case "beast":
				case "fire lizard":
				case "mutated whale":
				case "lizard":
				case "infectious terror":
					path = "en_attack_beast";
					break;
				case "shivering man":
				case "werwolf":
				case "cerberus":
					path = "en_attack_beast2";
					break;
				case "deformed":
				case "man-eater":
				case "masked_devil":
				case "mystery man":
				case "cruel chief":
				case "swordsman of devil":
				case "killer martin":
					path = "en_attack_beast3";
					break;
				case "chief":
				case "scavenger":
				case "snarling beast":
				case "zombies":
				case "blue dragon":
				case "red dragon":
				case "white dragon":
				case "yeti":
				case "Huge God in the forest":
				case "beastly matriarch":
					path = "en_attack_beast4";
					break;
				case "goblin":
					path = "en_attack_goblin";
					break;
				case "green tentacles":
				case "tentacles":
				case "madman":
				case "medusa":
				case "God of darkness":
				case "skeleton of the dark":
				case "legendary general":
				case "witch of darkness":
				case "ice mermaid":
				case "legendary shaman":
				case "scorpion":
				case "white-haired witch":
				case "messenger of death":
				case "guardian of gods":
					path = "en_attack_basic2";
					break;
				}
			}
			AudioClip ac = Resources.Load("Sounds/" + path, typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(ac);
			// Hit chance is the scene's hit value times 0.8 with "evasive" and 0.9 with "mind
			// reading". For example, 0.7 with both perks gives 0.7 × 0.8 × 0.9 = 0.504.
			float num = scenesParam.hit;
			num *= (GameManager.Instance.perks.ContainsKey("evasive") ? 0.8f : 1f);
			num *= (GameManager.Instance.perks.ContainsKey("mind reading") ? 0.9f : 1f);
			// -1 means a miss to the animate methods, 0 means a stun and a positive value is
			// damage. Debug mode forces a miss.
			float dmg = -1f;
			if (UnityEngine.Random.value <= num)
			{
				dmg = scenesParam.damage;
			}
			if (GameManager.Instance.debugMode)
			{
				dmg = -1f;
			}
			// The scene's ranged flag, not the enemy's name, picks the animation.
			if (scenesParam.ranged)
			{
				animateRanged(enemyT, null, dmg, delegate
				{
					// Runs after the hit lands. At 0 hp the timer is paused. With three revives
					// used the event ends and the fight is lost; otherwise the revive popup is
					// offered.
					if (wandererT.GetComponent<CharStatus>().hp <= 0f)
					{
						HOTween.Pause(_enemyAttackTimer);
						if (reviveNum >= 3)
						{
							endEvent();
							looseCombat();
						}
						else
						{
							showRevivePopup();
						}
					}
				});
			}
			else
			{
				animateMelee(enemyT, null, dmg, delegate
				{
					if (wandererT.GetComponent<CharStatus>().hp <= 0f)
					{
						HOTween.Pause(_enemyAttackTimer);
						if (reviveNum >= 3)
						{
							endEvent();
							looseCombat();
						}
						else
						{
							showRevivePopup();
						}
					}
				});
			}
		}
		// Restarting makes the next attack wait a full interval from now.
		HOTween.Restart(_enemyAttackTimer);
	}

	/// <summary>
	/// The wanderer snaps back to x -180 and sinks to y -448 over 1.2 s with every button disabled.
	/// The idle tween on the combat popup delays die() by 1 s plus 1.2 s.
	/// </summary>
	private void looseCombat()
	{
		HOTween.Kill(wandererT);
		Vector3 localPosition = wandererT.localPosition;
		localPosition.x = -180f;
		wandererT.localPosition = localPosition;
		localPosition.y = -448f;
		makeAllBtnEnable(false);
		HOTween.To(wandererT, 1.2f, new TweenParms().Prop("localPosition", localPosition).Ease(EaseType.Linear));
		HOTween.To(combatPopUp.transform, 1.2f, new TweenParms().Prop("localPosition", combatPopUp.transform.localPosition).Delay(1f).OnComplete(delegate
		{
			die();
		}));
	}

	/// <summary>
	/// Expects every child of the combat button table to carry a CoolingBtn. Disabling affects all
	/// of them. Enabling frees a button with no cost, or one where at least one cost entry is
	/// covered by the outfit; buttons with no covered entry are left untouched.
	/// </summary>
	private void makeAllBtnEnable(bool enable)
	{
		Transform transform = combatPopUp.transform.Find("Child/buttons");
		foreach (Transform item in transform)
		{
			CoolingBtn component = item.GetComponent<CoolingBtn>();
			if (enable)
			{
				if (component.cost != null)
				{
					foreach (string key in component.cost.Keys)
					{
						if (GameManager.Instance.getOutfit(key) >= component.cost[key])
						{
							component.setDisable(false);
							break;
						}
					}
				}
				else
				{
					component.setDisable(false);
				}
			}
			else
			{
				component.setDisable(true);
			}
		}
	}

	/// <summary>
	/// A cooldown of exactly 0 builds a plain event button, which winFight uses in the story popup.
	/// Any other value builds a cooldown button whose time comes from World._EAT_COOLDOWN, not from
	/// the argument. Both are named "eat" and call eatMeat.
	/// </summary>
	private void createEatMeatButton(Transform btns, float cooldown)
	{
		if (cooldown == 0f)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
			gameObject.name = "eat";
			NGUIBtn component = gameObject.GetComponent<NGUIBtn>();
			component.target = base.gameObject;
			component.message = "eatMeat";
			gameObject.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString("consume meat");
			gameObject.transform.parent = btns;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			if (GameManager.Instance.getOutfit("cured meat") == 0)
			{
				component.setDisable(true);
			}
			return;
		}
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/coolBtn"));
		gameObject2.name = "eat";
		gameObject2.transform.parent = btns;
		gameObject2.transform.localScale = Vector3.one;
		CoolingBtn component2 = gameObject2.GetComponent<CoolingBtn>();
		component2.target = base.gameObject;
		component2.message = "eatMeat";
		component2.cooltime = World._EAT_COOLDOWN;
		// The cost dictionary lets makeAllBtnEnable re-check affordability after a stun.
		component2.cost = new Dictionary<string, long> { { "cured meat", 1L } };
		gameObject2.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString("consume meat");
		gameObject2.transform.localPosition = Vector3.zero;
		if (GameManager.Instance.getOutfit("cured meat") == 0)
		{
			component2.setDisable(true);
		}
	}

	/// <summary>
	/// Mirrors createEatMeatButton for medicine. Zero gives a plain button and anything else a
	/// cooldown button timed by World._MEDS_COOLDOWN.
	/// </summary>
	private void createUseMedsButton(Transform btns, float cooldown)
	{
		if (cooldown == 0f)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
			gameObject.name = "meds";
			NGUIBtn component = gameObject.GetComponent<NGUIBtn>();
			component.target = base.gameObject;
			component.message = "useMeds";
			gameObject.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString("use meds");
			gameObject.transform.parent = btns;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			if (GameManager.Instance.getOutfit("medicine") == 0)
			{
				component.setDisable(true);
			}
			return;
		}
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/coolBtn"));
		gameObject2.name = "meds";
		gameObject2.transform.parent = btns;
		gameObject2.transform.localScale = Vector3.one;
		CoolingBtn component2 = gameObject2.GetComponent<CoolingBtn>();
		component2.target = base.gameObject;
		component2.message = "useMeds";
		component2.cooltime = World._MEDS_COOLDOWN;
		component2.cost = new Dictionary<string, long> { { "medicine", 1L } };
		gameObject2.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString("use meds");
		gameObject2.transform.localPosition = Vector3.zero;
		if (GameManager.Instance.getOutfit("medicine") == 0)
		{
			component2.setDisable(true);
		}
	}

	/// <summary>
	/// The button's name is the weapon key, which useWeapon and refreshAttackBtns rely on to find
	/// it again.
	/// </summary>
	private void createAttackButton(Transform btns, string weaponName)
	{
		weaponParam weaponParam = World.Weapons[weaponName];
		long game = GameManager.Instance.getGame("attack speed");
		float num = weaponParam.cooldown;
		// Each "attack speed" level cuts the cooldown by 2%. A 2 s weapon with 10 levels gets 2 ×
		// 0.98^10 ≈ 1.634 s, and the "unarmed master" perk halves that for unarmed weapons.
		num *= Mathf.Pow(0.98f, game);
		if (weaponParam.type == "unarmed" && GameManager.Instance.perks.ContainsKey("unarmed master"))
		{
			num /= 2f;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/coolBtn"));
		gameObject.name = weaponName;
		gameObject.transform.parent = btns;
		gameObject.transform.localScale = Vector3.one;
		CoolingBtn component = gameObject.GetComponent<CoolingBtn>();
		component.target = base.gameObject;
		component.message = "useWeapon";
		if (!GameManager.Instance.debugMode)
		{
			component.cooltime = num;
		}
		else
		{
			component.cooltime = 0.5f;
		}
		component.cost = weaponParam.cost;
		// The click sound is the weapon's verb clip if one exists. The grenade gets none here.
		AudioClip audioClip = Resources.Load("Sounds/" + weaponParam.verb, typeof(AudioClip)) as AudioClip;
		if (audioClip != null && weaponName != "grenade")
		{
			component.btn_sound = audioClip;
		}
		gameObject.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString(weaponName);
		gameObject.transform.localPosition = Vector3.zero;
		if (weaponParam.damage > 0f)
		{
			component.weaponButton = true;
		}
		// The button starts disabled if any single cost entry is more than the outfit holds.
		if (weaponParam.cost != null)
		{
			foreach (string key in weaponParam.cost.Keys)
			{
				if (GameManager.Instance.getOutfit(key) < weaponParam.cost[key])
				{
					component.setDisable(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Adds a damage or heal label at y 220 under the given fighter. It fades to alpha 0 over 1.3 s
	/// after a 0.2 s delay, rises 100 units over 1.5 s and then destroys itself. Heals pass plus to
	/// turn it green.
	/// </summary>
	private void drawFloatText(string text, Transform p, bool plus = false)
	{
		GameObject floatText = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/floatText"));
		UILabel floatTexts = floatText.GetComponent<UILabel>();
		if (plus)
		{
			floatTexts.color = Color.green;
		}
		Vector3 localPosition = floatText.transform.localPosition;
		localPosition.y = 220f;
		floatTexts.text = text;
		floatText.transform.parent = p;
		floatText.transform.localScale = Vector3.one;
		floatText.transform.localPosition = localPosition;
		HOTween.To(floatTexts, 1.3f, new TweenParms().Prop("alpha", 0).Delay(0.2f));
		localPosition.y += 100f;
		HOTween.To(floatText.transform, 1.5f, new TweenParms().Prop("localPosition", localPosition).OnComplete(delegate
		{
			UnityEngine.Object.Destroy(floatText);
		}));
	}

	/// <summary>
	/// The button may be a cooldown button in a fight or a plain one after a fight, so both
	/// component types are tried when disabling it at zero meat. Healing adds World.meatHeal()
	/// capped at the maximum: 40 + 8 with a maximum of 45 gives 45.
	/// </summary>
	private void eatMeat(GameObject g)
	{
		if (GameManager.Instance.getOutfit("cured meat") > 0)
		{
			AudioClip ac = Resources.Load("Sounds/eat", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(ac);
			GameManager.Instance.addOutfit("cured meat", -1L, false);
			updateSupplies();
			if (GameManager.Instance.getOutfit("cured meat") == 0)
			{
				CoolingBtn component = g.GetComponent<CoolingBtn>();
				if (component != null)
				{
					component.setDisable(true);
				}
				else
				{
					g.GetComponent<NGUIBtn>().setDisable(true);
				}
			}
			float num = plyerhealth;
			num += World.meatHeal();
			num = Math.Min(num, World.getMaxHealth());
			setHp(num);
			// The fighter bar and float text change only while an event is active and a fighter
			// transform exists. The map-only heal updates just the HUD.
			if (activeEvent() != null && wandererT != null)
			{
				CharStatus component2 = wandererT.GetComponent<CharStatus>();
				component2.hp = num;
				updateFighterDiv(wandererT);
				drawFloatText("+" + World.meatHeal(), wandererT, true);
			}
		}
	}

	/// <summary>
	/// Same flow as eatMeat with medicine and World.medsHeal(), except that the sound plays after
	/// healing.
	/// </summary>
	private void useMeds(GameObject g)
	{
		if (GameManager.Instance.getOutfit("medicine") > 0)
		{
			GameManager.Instance.addOutfit("medicine", -1L, false);
			updateSupplies();
			if (GameManager.Instance.getOutfit("medicine") == 0)
			{
				CoolingBtn component = g.GetComponent<CoolingBtn>();
				if (component != null)
				{
					component.setDisable(true);
				}
				else
				{
					g.GetComponent<NGUIBtn>().setDisable(true);
				}
			}
			float num = plyerhealth;
			num += World.medsHeal();
			num = Math.Min(num, World.getMaxHealth());
			setHp(num);
			if (activeEvent() != null && wandererT != null)
			{
				CharStatus component2 = wandererT.GetComponent<CharStatus>();
				component2.hp = num;
				updateFighterDiv(wandererT);
				drawFloatText("+" + World.medsHeal(), wandererT, true);
			}
			AudioClip ac = Resources.Load("Sounds/eat", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(ac);
		}
	}

	private void useWeapon(GameObject g)
	{
		// A press that cannot act, because the fight is over or the wanderer is stunned, has its
		// cooldown cleared so the player can press again at once.
		if (won || dead || wandererT.GetComponent<CharStatus>().stunned)
		{
			g.GetComponent<CoolingBtn>().clearCooldown();
			return;
		}
		string text = g.name;
		weaponParam weaponParam = World.Weapons[text];
		// Every unarmed swing counts as a punch. The boxer, martial artist and unarmed master
		// perks are granted when the count is exactly 50, 150 or 300, and only if not already
		// owned.
		if (weaponParam.type == "unarmed")
		{
			GameManager.Instance.addCharacter("punches", 1L);
			if (GameManager.Instance.getCharacter("punches") == 50 && !GameManager.Instance.perks.ContainsKey("boxer"))
			{
				GameManager.Instance.addPerk("boxer");
			}
			else if (GameManager.Instance.getCharacter("punches") == 150 && !GameManager.Instance.perks.ContainsKey("martial artist"))
			{
				GameManager.Instance.addPerk("martial artist");
			}
			else if (GameManager.Instance.getCharacter("punches") == 300 && !GameManager.Instance.perks.ContainsKey("unarmed master"))
			{
				GameManager.Instance.addPerk("unarmed master");
			}
		}
		// Ammo and other costs are taken before the hit roll, so misses still spend them. Buttons
		// are then rechecked for affordability.
		if (weaponParam.cost != null)
		{
			foreach (string key in weaponParam.cost.Keys)
			{
				GameManager.Instance.addOutfit(key, -weaponParam.cost[key], false);
			}
			refreshAttackBtns();
			updateSupplies();
		}
		float dmg = -1f;
		if (UnityEngine.Random.value <= World.getHitChance())
		{
			long game = GameManager.Instance.getGame("attack power");
			// Damage grows 4.8% per "attack power" level: 10 base damage with 5 levels gives 10 ×
			// 1.048^5 ≈ 12.64. Zero-damage weapons stay at 0, which the animations treat as a
			// stun.
			dmg = weaponParam.damage * Mathf.Pow(1.048f, game);
			if (weaponParam.damage > 0f)
			{
				// The three unarmed perks stack, so owning all of them multiplies damage by 1.8³ ≈
				// 5.83. "barbarian" adds ×1.5 to melee weapons only.
				if (weaponParam.type == "unarmed" && GameManager.Instance.perks.ContainsKey("boxer"))
				{
					dmg *= 1.8f;
				}
				if (weaponParam.type == "unarmed" && GameManager.Instance.perks.ContainsKey("martial artist"))
				{
					dmg *= 1.8f;
				}
				if (weaponParam.type == "unarmed" && GameManager.Instance.perks.ContainsKey("unarmed master"))
				{
					dmg *= 1.8f;
				}
				if (weaponParam.type == "melee" && GameManager.Instance.perks.ContainsKey("barbarian"))
				{
					dmg *= 1.5f;
				}
				if (GameManager.Instance.debugMode && weaponParam.type == "unarmed")
				{
					dmg = 999999f;
				}
			}
		}
		if (weaponParam.type == "ranged")
		{
			animateRanged(wandererT, text, dmg, delegate
			{
				// The win check runs after the attack animation and needs the enemy at 0 hp while
				// the wanderer is still alive, so a double knockout does not count as a win.
				if (enemyT != null && enemyT.GetComponent<CharStatus>().hp <= 0f && wandererT != null && wandererT.GetComponent<CharStatus>().hp > 0f)
				{
					winFight();
				}
			});
		}
		else
		{
			animateMelee(wandererT, text, dmg, delegate
			{
				if (enemyT != null && enemyT.GetComponent<CharStatus>().hp <= 0f && wandererT != null && wandererT.GetComponent<CharStatus>().hp > 0f)
				{
					winFight();
				}
			});
		}
	}

	/// <summary>
	/// Only disables weapon buttons whose costs can no longer be met. Re-enabling is left to
	/// makeAllBtnEnable.
	/// </summary>
	private void refreshAttackBtns()
	{
		UITable component = combatPopUp.transform.Find("Child/buttons").GetComponent<UITable>();
		foreach (string key in World.Weapons.Keys)
		{
			weaponParam weaponParam = World.Weapons[key];
			Transform button = component.transform.Find(key);
			if (button != null && weaponParam.cost != null)
			{
				foreach (string item in weaponParam.cost.Keys)
				{
					float cost = weaponParam.cost[item];
					if (GameManager.Instance.getOutfit(item) < cost)
					{
						button.GetComponent<CoolingBtn>().setDisable(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The fighter lunges 280 units from its fixed start toward the other fighter: the wanderer
	/// from -180 to 100, the enemy from 180 to -100. At contact it resolves dmg, then walks back
	/// linearly and runs callback. If won or dead is set by contact time, no return runs and
	/// callback is skipped.
	/// </summary>
	private void animateMelee(Transform fighter, string weaponName, float dmg, Action callback)
	{
		Vector3 toV = fighter.localPosition;
		Vector3 startPos = fighter.localPosition;
		Transform opposite;
		if (fighter.gameObject.name == "wanderer")
		{
			opposite = enemyT;
			startPos.x = -180f;
			toV.x = startPos.x + 280f;
		}
		else
		{
			opposite = wandererT;
			startPos.x = 180f;
			toV.x = startPos.x - 280f;
		}
		CharStatus target = opposite.GetComponent<CharStatus>();
		TweenParms parms = new TweenParms().Prop("localPosition", toV).Ease(EaseType.EaseOutBack).OnComplete(delegate
		{
			if (!won && !dead)
			{
				float hp = target.hp;
				string text = string.Empty;
				// A stun marks the target for World.STUN_DURATION. When the enemy stuns the
				// wanderer, all player buttons are disabled until the idle timer ends.
				if (dmg == 0f)
				{
					SpongeUtils.getChildGameObject(opposite, "stun").SetActive(true);
					if (fighter.gameObject.name == "enemy")
					{
						makeAllBtnEnable(false);
					}
					target.stunned = true;
					HOTween.To(base.transform, World.STUN_DURATION, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
					{
						SpongeUtils.getChildGameObject(opposite, "stun").SetActive(false);
						if (fighter.gameObject.name == "enemy")
						{
							makeAllBtnEnable(true);
						}
						target.stunned = false;
					}));
				}
				else if (dmg < 0f)
				{
					// A miss shows the localized "miss" text and plays missSound.
					text = GameManager.Instance.getString("miss");
					dmg = 0f;
					GameManager.Instance.Effect_sound(missSound);
				}
				else
				{
					text = "-" + Math.Round(dmg);
					// Hp is clamped at 0. When the enemy lands the hit, the wanderer's new hp is
					// also written back through setHp so the HUD and plyerhealth match.
					hp = Math.Max(hp - dmg, 0f);
					target.hp = hp;
					if (fighter.gameObject.name == "enemy")
					{
						setHp(hp);
					}
					updateFighterDiv(opposite);
					makeOppositeAttacked(opposite, weaponName);
				}
				if (text.Length > 0)
				{
					drawFloatText(text, opposite);
				}
				TweenParms parms2 = new TweenParms().Prop("localPosition", startPos).Ease(EaseType.Linear);
				HOTween.To(fighter, World._FIGHT_SPEED, parms2.OnComplete(delegate
				{
					callback();
				}));
			}
		});
		// Any unfinished tween on this fighter is killed so a new attack replaces the old one
		// instead of fighting over the position.
		HOTween.Kill(fighter);
		HOTween.To(fighter, World._FIGHT_SPEED, parms);
	}

	/// <summary>
	/// Spawns a projectile at the shooter, parented beside the target, that flies 420 units toward
	/// the other side. Flight takes 2 × _FIGHT_SPEED, three times that for a grenade and twice that
	/// for a bola. Damage resolves on arrival just as in animateMelee.
	/// </summary>
	private void animateRanged(Transform fighter, string weaponName, float dmg, Action callback)
	{
		Vector3 localPosition = fighter.localPosition;
		Transform opposite;
		if (fighter.gameObject.name == "wanderer")
		{
			opposite = enemyT;
			localPosition.x += 420f;
		}
		else
		{
			opposite = wandererT;
			localPosition.x -= 420f;
		}
		CharStatus target = opposite.GetComponent<CharStatus>();
		GameObject bullet = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/bullet"));
		UI2DSprite image = bullet.GetComponent<UI2DSprite>();
		float flightTime = World._FIGHT_SPEED * 2f;
		switch (weaponName)
		{
		case "laser rifle":
			image.sprite2D = laser;
			image.MakePixelPerfect();
			break;
		case "grenade":
			image.sprite2D = grenade;
			image.MakePixelPerfect();
			flightTime *= 3f;
			break;
		case "bola":
			image.sprite2D = bola;
			image.MakePixelPerfect();
			flightTime *= 2f;
			break;
		}
		bullet.name = "bullet";
		bullet.transform.parent = opposite.parent;
		bullet.transform.localPosition = fighter.localPosition;
		// The sprite is mirrored when the end point lies at negative x. From the wanderer at -180
		// the end is 240, facing right; from the enemy at 180 it is -240, mirrored.
		if (localPosition.x > 0f)
		{
			bullet.transform.localScale = Vector3.one;
		}
		else
		{
			bullet.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		TweenDelegate.TweenCallback onArrive = delegate
		{
			// The projectile is destroyed before the won and dead checks, so it disappears even
			// when the fight has already ended.
			UnityEngine.Object.Destroy(bullet);
			if (!won && !dead)
			{
				float hp = target.hp;
				string text = string.Empty;
				if (dmg == 0f)
				{
					SpongeUtils.getChildGameObject(opposite, "stun").SetActive(true);
					if (fighter.gameObject.name == "enemy")
					{
						makeAllBtnEnable(false);
					}
					target.stunned = true;
					HOTween.To(base.transform, World.STUN_DURATION, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
					{
						SpongeUtils.getChildGameObject(opposite, "stun").SetActive(false);
						if (fighter.gameObject.name == "enemy")
						{
							makeAllBtnEnable(true);
						}
						target.stunned = false;
					}));
				}
				else if (dmg < 0f)
				{
					text = GameManager.Instance.getString("miss");
					dmg = 0f;
					GameManager.Instance.Effect_sound(missSound);
				}
				else
				{
					text = "-" + Math.Round(dmg);
					hp = Math.Max(hp - dmg, 0f);
					target.hp = hp;
					if (fighter.gameObject.name == "enemy")
					{
						setHp(hp);
					}
					updateFighterDiv(opposite);
					makeOppositeAttacked(opposite, weaponName);
				}
				if (text.Length > 0)
				{
					drawFloatText(text, opposite);
				}
				callback();
			}
		};
		TweenParms parms;
		if (weaponName == "grenade")
		{
			// From the wanderer the end point is (240, 0). The grenade curves through (-20, 100)
			// and lands at (210, 0), 30 units short.
			Vector3[] array = new Vector3[2];
			array[0] = localPosition;
			array[0].x -= 260f;
			array[0].y += 100f;
			array[1] = localPosition;
			array[1].x -= 30f;
			parms = new TweenParms().Prop("localPosition", new PlugVector3Path(array, PathType.Curved)).Ease(EaseType.Linear)
				.OnComplete(onArrive);
		}
		else if (weaponName == "bola")
		{
			Vector3[] array = new Vector3[2];
			array[0] = localPosition;
			array[0].x -= 260f;
			array[0].y += 80f;
			array[1] = localPosition;
			array[1].x -= 30f;
			parms = new TweenParms().Prop("localPosition", new PlugVector3Path(array, PathType.Curved)).Ease(EaseType.Linear)
				.OnComplete(onArrive);
			// The bola spins two full turns over its flight of flightTime seconds.
			HOTween.To(bullet.transform, flightTime / 2f, new TweenParms().Prop("localRotation", Vector3.forward * -360f, true).Ease(EaseType.Linear).Loops(2));
		}
		else
		{
			parms = new TweenParms().Prop("localPosition", localPosition).Ease(EaseType.Linear).OnComplete(onArrive);
		}
		HOTween.To(bullet.transform, flightTime, parms);
	}

	/// <summary>
	/// The bar fill is hp over maxHp, so 30 of 120 gives 0.25. The text shows floored values.
	/// </summary>
	private void updateFighterDiv(Transform fighter)
	{
		CharStatus status = fighter.GetComponent<CharStatus>();
		fighter.Find("HP").GetComponent<HealthBar>().fillAmount = status.hp / status.maxHp;
		fighter.Find("HP/text").GetComponent<UILabel>().text = Math.Floor(status.hp) + "/" + Math.Floor(status.maxHp);
	}

	/// <summary>
	/// The target's image flashes red for 0.2 s. A child object named after the weapon is shown
	/// after 0.04 s, and when none exists the generic "attacked" child is shown.
	/// </summary>
	private void makeOppositeAttacked(Transform fighter, string weaponName)
	{
		UI2DSprite fighterImage = fighter.Find("Image").GetComponent<UI2DSprite>();
		fighterImage.color = Color.red;
		HOTween.To(base.transform, 0.2f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
		{
			fighterImage.color = Color.white;
		}));
		GameObject effect = SpongeUtils.getChildGameObject(fighter, weaponName);
		if (effect != null)
		{
			HOTween.To(base.transform, 0.04f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
			{
				effect.SetActive(true);
			}));
		}
		else
		{
			SpongeUtils.getChildGameObject(fighter, "attacked").SetActive(true);
		}
	}

	/// <summary>
	/// 
	/// 전투 승리
	/// a_a 보스던전 클리어가 아니고 그냥 승리.
	/// </summary>
	private void winFight()
	{
		// Ignored once the fight is decided, so the two attack callbacks cannot both award a win.
		if (won || dead)
		{
			return;
		}
		// The first-kill achievement fires only while no "numkill" entry exists yet, and the
		// 200-kill one is guarded by the "fightking" entry.
		if (!GameManager.Instance.game.ContainsKey("numkill"))
		{
			GameManager.Instance.ToMobileNative("achieve", "4");
			GameManager.Instance.showAchievmentPopup("killed the monster for the first time.");
		}
		GameManager.Instance.addGame("numkill", 1L);
		if (GameManager.Instance.getGame("numkill") == 200 && !GameManager.Instance.game.ContainsKey("fightking"))
		{
			GameManager.Instance.ToMobileNative("achieve", "8");
			GameManager.Instance.addGame("fightking", 1L);
			GameManager.Instance.showAchievmentPopup("killed 200 monsters.");
		}
		// The kill score grows by the enemy's maximum hp and is sent to native code under
		// "leader3".
		GameManager.Instance.addGame("enemyscore", (long)enemyT.GetComponent<CharStatus>().maxHp);
		GameManager.Instance.ToMobileNative("leader3", GameManager.Instance.getGame("enemyscore").ToString());
		string enemyname = combatPopUp.transform.Find("Child/battle/enemy/name").GetComponent<LocalText>().english;
		// The death sound plays 1 s later, chosen from the English enemy name, with dragons,
		// goblin and golem or yeti having their own clips.
		HOTween.To(base.transform, 1f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
		{
			string deathSound = "enemy_death";
			if (enemyname == "blue dragon" || enemyname == "red dragon" || enemyname == "white dragon")
			{
				deathSound = "dragon_death";
			}
			else if (enemyname == "goblin")
			{
				deathSound = "goblin_death";
			}
			else if (enemyname == "golem" || enemyname == "yeti")
			{
				deathSound = "golem_death";
			}
			AudioClip deathClip = Resources.Load("Sounds/" + deathSound, typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(deathClip);
		}));
		// Buttons go dead, won blocks further damage and the attack timer is paused before the
		// enemy exit plays.
		makeAllBtnEnable(false);
		won = true;
		HOTween.Pause(_enemyAttackTimer);
		HOTween.Kill(enemyT);
		Vector3 localPosition = enemyT.localPosition;
		localPosition.x = 180f;
		enemyT.localPosition = localPosition;
		// These two enemies run off to the right to x 600; every other enemy sinks to y -440.
		// Either move starts after 1 s and lasts 1.2 s.
		if (enemyname == "mystery man" || enemyname == "yeti")
		{
			localPosition.x = 600f;
		}
		else
		{
			localPosition.y = -440f;
		}
		HOTween.To(enemyT, 1.2f, new TweenParms().Prop("localPosition", localPosition).Ease(EaseType.Linear).Delay(1f)
			.OnComplete(delegate
			{
				// After the exit the combat popup closes and the story popup underneath is rebuilt
				// for the same scene, unless the player died in the meantime.
				combatPopUp.SetActive(false);
				if (!dead)
				{
					UI2DSprite component = worldEventPopUp.transform.Find("Child/image").GetComponent<UI2DSprite>();
					if (enemyname == "mystery man")
					{
						component.sprite2D = worldImage.runaway_mystery;
					}
					else if (enemyname == "yeti")
					{
						component.sprite2D = worldImage.faildyeti;
					}
					else
					{
						component.sprite2D = worldImage.walkImage;
					}
					component.MakePixelPerfect();
					scenesParam scenesParam = activeEvent().scenes[activeScene];
					worldEventPopUp.transform.Find("Child/Title/Text").GetComponent<LocalText>()
						.changeText(activeEvent().title);
					UITable descriptions = worldEventPopUp.transform.Find("Child/descriptions").GetComponent<UITable>();
					SpongeUtils.DestroyAllChild(descriptions.transform);
					// Scene text is shown when present. Otherwise a single line names the enemy
					// and says it is dead.
					if (scenesParam.text != null)
					{
						foreach (string text in scenesParam.text)
						{
							GameObject line = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventlog"));
							LocalText lineText = line.GetComponent<LocalText>();
							lineText.changeText(text.Trim());
							line.transform.parent = descriptions.transform;
							line.transform.localScale = Vector3.one;
							line.transform.localPosition = Vector3.zero;
						}
					}
					else
					{
						GameObject deadLine = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventlog"));
						UILabel deadLabel = deadLine.GetComponent<UILabel>();
						deadLabel.text = GameManager.Instance.getString(enemyname) + ", " + GameManager.Instance.getString("the enemy is dead.");
						deadLine.transform.parent = descriptions.transform;
						deadLine.transform.localScale = Vector3.one;
						deadLine.transform.localPosition = Vector3.zero;
					}
					descriptions.Reposition();
					GameObject childGameObject = SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "take");
					childGameObject.SetActive(true);
					UITable buttonTable = worldEventPopUp.transform.Find("Child/buttons").GetComponent<UITable>();
					SpongeUtils.DestroyAllChild(buttonTable.transform);
					if (scenesParam.loot != null)
					{
						SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "take").SetActive(true);
						drawLoot(buttonTable, scenesParam.loot);
					}
					else
					{
						SpongeUtils.getChildGameObject(worldEventPopUp.transform.Find("Child"), "take").SetActive(false);
					}
					// Scene buttons take over when the scene defines them. Otherwise plain eat and
					// meds buttons, which use cooldown 0, and a "leave" button are added.
					if (scenesParam.buttons != null)
					{
						drawButtons(buttonTable, scenesParam);
					}
					else
					{
						createEatMeatButton(buttonTable.transform, 0f);
						if (GameManager.Instance.getOutfit("medicine") > 0)
						{
							createUseMedsButton(buttonTable.transform, 0f);
						}
						GameObject leave = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
						leave.name = "leave";
						NGUIBtn leaveBtn = leave.GetComponent<NGUIBtn>();
						leaveBtn.target = base.gameObject;
						leaveBtn.message = "leaveBtn";
						leave.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString("leave");
						leave.transform.parent = buttonTable.transform;
						leave.transform.localScale = Vector3.one;
						leave.transform.localPosition = Vector3.zero;
					}
					buttonTable.Reposition();
				}
			}));
	}

	/// <summary>
	/// Each loot entry is rolled on its own against its chance. The count comes from a float
	/// between min and max + 1, truncated, so min 1 and max 3 yield 1, 2 or 3. The count is stored
	/// in numLeft and shown in the label.
	/// </summary>
	private void drawLoot(UITable btns, Dictionary<string, lootParam> lootList)
	{
		foreach (string key in lootList.Keys)
		{
			lootParam lootParam = lootList[key];
			if (UnityEngine.Random.value < lootParam.chance)
			{
				int num = (int)UnityEngine.Random.Range(lootParam.min, lootParam.max + 1f);
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
				gameObject.name = "loot_" + key;
				NGUIBtn component = gameObject.GetComponent<NGUIBtn>();
				component.target = base.gameObject;
				component.message = "getLoot";
				component.numLeft = num;
				gameObject.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString(key) + "(" + num + ")";
				gameObject.transform.parent = btns.transform;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Called by a row in the drop menu whose name is the outfit key and whose num is the amount to
	/// drop. Six parents up is the container that holds the "buttons" table; five up is the
	/// dropMenu root, which is destroyed at the end.
	/// </summary>
	private void dropStuff(GameObject btn)
	{
		string text = btn.name;
		long num = btn.GetComponent<NGUIBtn>().num;
		Transform transform = btn.transform.parent.parent.parent.parent.parent.parent.Find("buttons/loot_" + text);
		// Dropped items go back into the matching loot button, which either gains the count or is
		// recreated at the front of the table, so the player can pick them up again.
		if (transform != null)
		{
			long num2 = transform.GetComponent<NGUIBtn>().numLeft;
			num2 += num;
			transform.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString(text) + "(" + num2 + ")";
			transform.GetComponent<NGUIBtn>().numLeft = (int)num2;
		}
		else
		{
			UITable component = btn.transform.parent.parent.parent.parent.parent.parent.Find("buttons").GetComponent<UITable>();
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
			gameObject.name = "loot_" + text;
			NGUIBtn component2 = gameObject.GetComponent<NGUIBtn>();
			component2.target = base.gameObject;
			component2.message = "getLoot";
			component2.numLeft = (int)num;
			gameObject.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString(text) + "(" + num + ")";
			gameObject.transform.parent = component.transform;
			gameObject.transform.SetAsFirstSibling();
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			component.Reposition();
			transform = gameObject.transform;
		}
		GameManager.Instance.addOutfit(text, -num, false);
		UnityEngine.Object.Destroy(btn.transform.parent.parent.parent.parent.parent.gameObject);
		updateSupplies();
	}

	private void getLoot(GameObject btn)
	{
		// Strips the "loot_" prefix, five characters long, to get the item key.
		string text = btn.name.Substring(5);
		UITable component = btn.transform.parent.GetComponent<UITable>();
		if (btn.GetComponent<NGUIBtn>().numLeft <= 0)
		{
			return;
		}
		float weight = PathTap.getWeight(text);
		float freeSpace = PathTap.getFreeSpace();
		int numLeft = btn.GetComponent<NGUIBtn>().numLeft;
		// One item is taken per click while its weight fits the free space. At zero the button is
		// removed with DestroyImmediate, so Reposition no longer sees it.
		if (weight <= freeSpace)
		{
			numLeft--;
			btn.GetComponent<NGUIBtn>().numLeft = numLeft;
			if (numLeft == 0)
			{
				UnityEngine.Object.DestroyImmediate(btn);
				component.Reposition();
			}
			else
			{
				btn.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString(text) + "(" + numLeft + ")";
			}
			GameManager.Instance.addOutfit(text, 1L, false);
			updateSupplies();
		}
		else
		{
			if (weight <= freeSpace || numLeft <= 0)
			{
				return;
			}
			// When the item does not fit, a drop menu lists other carried items that have weight.
			// Each row drops just enough to make room: an item of weight 2 with 0.5 free and a
			// 0.5-weight item to drop gives ceil(1.5 / 0.5) = 3, capped at the amount owned.
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/dropMenu"));
			gameObject.name = "dropMenu";
			Vector3 localPosition = gameObject.transform.localPosition;
			gameObject.transform.parent = component.transform.parent;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = localPosition;
			NGUITools.MarkParentAsChanged(gameObject);
			gameObject.transform.Find("Child/Title/CloseBtn").GetComponent<SpongeBtn>().target = base.gameObject;
			UITable component2 = gameObject.transform.Find("Child/menu/SubPanel/Table").GetComponent<UITable>();
			foreach (string key in GameManager.Instance.outfit.Keys)
			{
				if (text == key)
				{
					continue;
				}
				float weight2 = PathTap.getWeight(key);
				if (!(weight2 > 0f))
				{
					continue;
				}
				int dropCount = (int)Mathf.Ceil((weight - freeSpace) / weight2);
				if (dropCount > GameManager.Instance.getOutfit(key))
				{
					dropCount = (int)GameManager.Instance.getOutfit(key);
				}
				if (dropCount > 0)
				{
					GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
					gameObject2.name = key;
					NGUIBtn component3 = gameObject2.GetComponent<NGUIBtn>();
					component3.target = base.gameObject;
					component3.message = "dropStuff";
					gameObject2.GetComponentInChildren<UILabel>().text = GameManager.Instance.getString(key) + " x" + dropCount;
					gameObject2.transform.parent = component2.transform;
					gameObject2.transform.localScale = Vector3.one;
					gameObject2.transform.localPosition = Vector3.zero;
					component3.num = dropCount;
					gameObject2.AddComponent<UIDragScrollView>().scrollView = component2.transform.parent.GetComponent<UIScrollView>();
				}
			}
			component2.Reposition();
			// If nothing can be dropped, the menu is removed at once.
			if (component2.transform.childCount == 0)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Builds one button per scene button key, named after the key. A button is disabled when its
	/// available predicate exists and returns false, and its Buttons data is stored for
	/// buttonClick.
	/// </summary>
	private void drawButtons(UITable btns, scenesParam scene)
	{
		foreach (string key in scene.buttons.Keys)
		{
			Buttons buttons = scene.buttons[key];
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/eventBtn"));
			gameObject.name = key;
			NGUIBtn component = gameObject.GetComponent<NGUIBtn>();
			component.setDisable(buttons.available != null && !buttons.available());
			component.eventBtn = buttons;
			component.target = base.gameObject;
			component.message = "buttonClick";
			UILabel componentInChildren = gameObject.GetComponentInChildren<UILabel>();
			componentInChildren.text = GameManager.Instance.getString(key);
			gameObject.transform.parent = btns.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
		}
	}

	private void buttonClick(GameObject g)
	{
		Buttons eventBtn = g.GetComponent<NGUIBtn>().eventBtn;
		// Every cost is checked before any is taken. The shortage popup fills up to four
		// "good" slots.
		if (eventBtn.cost != null)
		{
			foreach (string key in eventBtn.cost.Keys)
			{
				float owned = GameManager.Instance.getOutfit(key);
				// On the first cost the outfit cannot cover, a shortage popup lists every cost of
				// the button and the method returns without spending anything.
				if (owned < eventBtn.cost[key])
				{
					GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/lackofcost"));
					gameObject.name = "lackofcost";
					Vector3 localPosition = gameObject.transform.localPosition;
					gameObject.transform.parent = g.transform.parent.parent;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localPosition = localPosition;
					NGUITools.MarkParentAsChanged(gameObject);
					UIPopup component = gameObject.GetComponent<UIPopup>();
					component.objectdestoy = true;
					UITable componentInChildren = gameObject.GetComponentInChildren<UITable>();
					int num = 0;
					foreach (KeyValuePair<string, long> item in eventBtn.cost)
					{
						num++;
						GameObject gameObject2 = componentInChildren.transform.Find("good" + num).gameObject;
						gameObject2.name = item.Key;
						gameObject2.transform.GetComponent<LocalText>().changeText(item.Key);
						gameObject2.transform.Find("Num").GetComponent<UILabel>().text = item.Value.ToString();
						gameObject2.transform.parent = componentInChildren.transform;
						gameObject2.transform.localScale = Vector3.one;
						gameObject2.transform.localPosition = Vector3.zero;
					}
					// Slots past the number of costs are hidden. With two costs, good3 and good4
					// are switched off.
					for (int i = num; i < 4; i++)
					{
						num++;
						componentInChildren.transform.Find("good" + num).gameObject.SetActive(false);
					}
					componentInChildren.Reposition();
					Transform transform = gameObject.transform.Find("Child/okBtn");
					Vector3 localPosition2 = transform.localPosition;
					// The OK button sits 80 units below the bottom of the cost table, and the
					// background is 250 units taller than the table.
					localPosition2.y = componentInChildren.transform.localPosition.y - (float)(int)NGUIMath.CalculateRelativeWidgetBounds(componentInChildren.transform).size.y - 80f;
					transform.localPosition = localPosition2;
					UI2DSprite component2 = gameObject.transform.Find("Child/Bg").GetComponent<UI2DSprite>();
					component2.height = 250 + (int)NGUIMath.CalculateRelativeWidgetBounds(componentInChildren.transform).size.y;
					return;
				}
			}
			// All costs are taken together, after every one has been checked.
			foreach (string key in eventBtn.cost.Keys)
			{
				GameManager.Instance.addOutfit(key, -eventBtn.cost[key], false);
			}
			updateSupplies();
		}
		// Effects run in this order: choice callback, reward, notification, and then navigation.
		// Without a next scene the popup stays as it is.
		if (eventBtn.onChoose != null)
		{
			eventBtn.onChoose();
		}
		if (eventBtn.reward != null)
		{
			GameManager.Instance.addStoreM(eventBtn.reward);
		}
		if (eventBtn.notification != null)
		{
			notify(eventBtn.notification);
		}
		if (eventBtn.nextScene == null)
		{
			return;
		}
		// "end" closes the event and its popup, drawing the road first when b_drawRoad is set.
		if (eventBtn.nextScene.ContainsKey("end"))
		{
			if (b_drawRoad)
			{
				drawRoad();
			}
			endEvent();
			worldEventPopUp.SetActive(false);
			return;
		}
		if (eventBtn.nextScene.ContainsKey("bossclear"))
		{
			endEvent();
			clearStage();
			return;
		}
		// One roll decides the next scene: the smallest threshold above the roll wins.
		float value = UnityEngine.Random.value;
		string chosen = null;
		foreach (string scene in eventBtn.nextScene.Keys)
		{
			float threshold = eventBtn.nextScene[scene];
			// For {a: 0.3, b: 1.0}, a roll of 0.2 picks a and a roll of 0.5 picks b. If every
			// threshold is at or below the roll, chosen stays null.
			if (value < threshold && (chosen == null || threshold < eventBtn.nextScene[chosen]))
			{
				chosen = scene;
			}
		}
		// With no match, the popup stays open on the current scene.
		if (chosen != null)
		{
			loadScene(chosen);
		}
		else
		{
			UnityEngine.Debug.Log("ERROR: no suitable scene found");
		}
	}

	/// <summary>
	/// Ends a stage: the step count goes into the "explore" total, music stops and the clear popup
	/// shows the score and stars.
	/// </summary>
	public void clearStage()
	{
		GameManager.Instance.Effect_soundStop();
		GameManager.Instance.addGame("explore", exploreWalk);
		GameManager.Instance.ToMobileNative("leader2", GameManager.Instance.getGame("explore").ToString());
		GameManager.Instance.BgAudio.Stop();
		worldEventPopUp.SetActive(false);
		BossClearPopup.SetActive(true);
		UI2DSprite bgAni = BossClearPopup.transform.Find("Child/BgAni").GetComponent<UI2DSprite>();
		BossClearPopup.transform.Find("Child/Tilte").GetComponent<UILabel>().text = string.Format(GameManager.Instance.getString("STAGE {0} CLEAR!"), GameManager.Instance.currentstage);
		HOTween.To(bgAni, 1f, new TweenParms().Prop("alpha", 0.4f).Delay(0.5f));
		// A cell counts as revealed when its mask entry is true or its map code contains "?".
		long revealed = 0L;
		for (int i = 0; i < GameManager.Instance.mask.Count; i++)
		{
			if ((bool)GameManager.Instance.mask[i] || ((string)GameManager.Instance.map[i]).Contains("?"))
			{
				revealed++;
			}
		}
		// A per-stage high score is kept, and the "new" badge is hidden unless this run beats it.
		if (revealed > GameManager.Instance.getGame("HighScore_" + GameManager.Instance.currentstage))
		{
			GameManager.Instance.setGame("HighScore_" + GameManager.Instance.currentstage, revealed);
		}
		else
		{
			BossClearPopup.transform.Find("Child/Score/new").gameObject.SetActive(false);
		}
		BossClearPopup.transform.Find("Child/Score/score").GetComponent<UILabel>().text = revealed.ToString("#,##0");
		long savedStars = GameManager.Instance.getGame("Star_" + GameManager.Instance.currentstage);
		long stars = 1L;
		// The share of revealed cells sets the stars: above 0.8 gives 3, above 0.6 gives 2, and
		// anything else gives 1. For example, 700 of 1000 cells is 0.7 and gives 2 stars.
		float share = (float)revealed / GameManager.Instance.mask.Count;
		BossClearPopup.transform.Find("Child/clear").GetComponent<UILabel>().text = $"{share:P}   " + GameManager.Instance.getString("stage is cleared.");
		if (share > 0.8f)
		{
			stars = 3L;
		}
		else if (share > 0.6f)
		{
			stars = 2L;
		}
		GameObject star1 = BossClearPopup.transform.Find("Child/star/star1").gameObject;
		// star1's sprite is copied onto each earned star; unearned ones keep their own sprite. All
		// three are hidden and then popped in at 0.6, 0.9 and 1.2 s.
		Sprite sprite = star1.transform.GetComponent<UI2DSprite>().sprite2D;
		star1.SetActive(false);
		GameObject star2 = BossClearPopup.transform.Find("Child/star/star2").gameObject;
		if (stars > 1)
		{
			star2.transform.GetComponent<UI2DSprite>().sprite2D = sprite;
		}
		star2.SetActive(false);
		GameObject star3 = BossClearPopup.transform.Find("Child/star/star3").gameObject;
		if (stars > 2)
		{
			star3.transform.GetComponent<UI2DSprite>().sprite2D = sprite;
		}
		star3.SetActive(false);
		StartCoroutine(DoStar(0.6f, star1, 0.7f));
		StartCoroutine(DoStar(0.9f, star2, 1f));
		StartCoroutine(DoStar(1.2f, star3, 0.7f));
		// The stored star count only ever rises.
		if (stars > savedStars)
		{
			GameManager.Instance.setGame("Star_" + GameManager.Instance.currentstage, stars);
		}
		// Clearing the highest unlocked stage unlocks the next one, up to stage 20.
		if (GameManager.Instance.currentstage >= GameManager.Instance.highstage && GameManager.Instance.highstage < 20)
		{
			GameManager.Instance.highstage++;
			GameManager.Instance.setGame("highstage", GameManager.Instance.highstage);
		}
	}

	/// <summary>
	/// Waits, shows the star and scales it from its authored scale to the given size with an
	/// overshoot over 0.4 s.
	/// </summary>
	private IEnumerator DoStar(float delayTime, GameObject g, float size)
	{
		yield return new WaitForSeconds(delayTime);
		g.SetActive(true);
		TweenParms parms = new TweenParms().Prop("localScale", new Vector3(size, size, 1f)).Ease(EaseType.EaseOutBack);
		HOTween.To(g.transform, 0.4f, parms);
	}

	/// <summary>
	/// Until a "rating" entry exists, the first press shows the rating popup and ignores the
	/// button. After that, "map" leaves for the Map scene and "home" goes home.
	/// </summary>
	private void bossClearBtnClick(GameObject g)
	{
		if (GameManager.Instance.game.ContainsKey("rating") || aleadshowrating)
		{
			if (g.name == "map")
			{
				goHome(false, true);
				Application.LoadLevel("Map");
			}
			else if (g.name == "home")
			{
				goHome(true, true);
			}
		}
		else
		{
			aleadshowrating = true;
			GameManager.Instance.showRatingPopup();
		}
	}

	/// <summary>
	/// The popup slides down from y 900 in 0.5 s. The price is 3, 5 or 8 for reviveNum 0, 1 or 2,
	/// and any other count shows 0.
	/// </summary>
	private void showRevivePopup()
	{
		revivePopup.SetActive(true);
		revivePopup.transform.Find("Child").localPosition = new Vector3(0f, 900f, 0f);
		TweenPosition.Begin(revivePopup.transform.Find("Child").gameObject, 0.5f, Vector3.zero);
		int cost = 0;
		switch (reviveNum)
		{
		case 0:
			cost = 3;
			break;
		case 1:
			cost = 5;
			break;
		case 2:
			cost = 8;
			break;
		}
		revivePopup.transform.Find("Child/GoldNum").GetComponent<UILabel>().text = GameManager.Instance.getGame("goldnum").ToString();
		// The cost lives only in this label; reviveBtnClick parses it back.
		revivePopup.transform.Find("Child/revive/image/costNum").GetComponent<UILabel>().text = cost.ToString();
	}

	private void reviveBtnClick(GameObject g)
	{
		// Giving up in a fight ends the event and plays the defeat. Outside a fight, from
		// starvation or thirst, it calls die at once.
		if (g.name == "give up")
		{
			if (combatPopUp.activeInHierarchy)
			{
				endEvent();
				looseCombat();
			}
			else
			{
				die();
			}
			revivePopup.SetActive(false);
			return;
		}
		if (g.name == "revive")
		{
			long cost = long.Parse(revivePopup.transform.Find("Child/revive/image/costNum").GetComponent<UILabel>().text);
			if (GameManager.Instance.getGame("goldnum") >= cost)
			{
				// A paid revive counts toward the limit of three, clears starvation and thirst,
				// and refills water.
				reviveNum++;
				starvation = thirst = false;
				setWater(World.getMaxWater());
				string text = "cured meat";
				// Cured meat eaten since Awake is restored as far as free space allows. For
				// example, 10 at the start and 4 now means 6 lost; with 2.5 free and weight 1,
				// room is 2, so 2 come back.
				long lost = oldCuredmeatNum - GameManager.Instance.getOutfit(text);
				if (lost > 0)
				{
					float weight = PathTap.getWeight(text);
					float freeSpace = PathTap.getFreeSpace();
					long room = (long)(freeSpace / weight);
					if (room > 0)
					{
						if (room >= lost)
						{
							GameManager.Instance.addOutfit(text, lost, false);
						}
						else
						{
							GameManager.Instance.addOutfit(text, room, false);
						}
					}
				}
				updateSupplies();
				// In a fight the wanderer returns at full health and the paused enemy timer is
				// restarted.
				if (combatPopUp.activeInHierarchy)
				{
					setHp(World.getMaxHealth());
					if (wandererT != null)
					{
						HOTween.Restart(_enemyAttackTimer);
						CharStatus component = wandererT.GetComponent<CharStatus>();
						component.hp = World.getMaxHealth();
						updateFighterDiv(wandererT);
					}
				}
				GameManager.Instance.addGame("goldnum", -cost);
				revivePopup.SetActive(false);
				AudioClip ac = Resources.Load("Sounds/p_in", typeof(AudioClip)) as AudioClip;
				GameManager.Instance.Effect_sound(ac);
				return;
			}
			// Not enough gold opens a yes/no prompt that leads to the shop.
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
			gameObject.name = "YesNoPopUp";
			gameObject.transform.parent = HudT;
			gameObject.GetComponent<UIPanel>().depth = 24;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			UIPopup component2 = gameObject.GetComponent<UIPopup>();
			gameObject.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("not enough crystals. Do you want to buy crystals?");
			component2.OnYesCallback = delegate
			{
				Shop_Popup.gameObject.SetActive(true);
				Shop_Popup.MaterialFirst = false;
			};
			component2.objectdestoy = true;
		}
	}

	/// <summary>
	/// Asks first, then reads the bag price from the popup's costNum label. On success "buybag" is
	/// set and the offer is hidden, so later popups skip it.
	/// </summary>
	private void buyBagBtnClick(GameObject g)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
		gameObject.name = "YesNoPopUp";
		gameObject.transform.parent = HudT;
		gameObject.GetComponent<UIPanel>().depth = 24;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		UIPopup component = gameObject.GetComponent<UIPopup>();
		gameObject.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("buy") + " : " + GameManager.Instance.getString("a disposable bag") + " ?";
		component.objectdestoy = true;
		component.OnYesCallback = delegate
		{
			long num = long.Parse(worldEventPopUp.transform.Find("Child/bag/textbg/image/costNum").GetComponent<UILabel>().text);
			if (GameManager.Instance.getGame("goldnum") >= num)
			{
				GameManager.Instance.addGame("goldnum", -num);
				GameManager.Instance.setGame("buybag", 1L);
				updateSupplies();
				worldEventPopUp.transform.Find("Child/bag").gameObject.SetActive(false);
				AudioClip ac = Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip;
				GameManager.Instance.Effect_sound(ac);
			}
			else
			{
				// On failure the open confirmation is removed by name and replaced with the
				// crystal-shop prompt.
				Transform transform = HudT.Find("YesNoPopUp");
				if (transform != null)
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
				GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
				gameObject2.name = "YesNoPopUp";
				gameObject2.transform.parent = HudT;
				gameObject2.GetComponent<UIPanel>().depth = 24;
				gameObject2.transform.localScale = Vector3.one;
				gameObject2.transform.localPosition = Vector3.zero;
				UIPopup component2 = gameObject2.GetComponent<UIPopup>();
				gameObject2.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("not enough crystals. Do you want to buy crystals?");
				component2.OnYesCallback = delegate
				{
					Shop_Popup.gameObject.SetActive(true);
					Shop_Popup.MaterialFirst = false;
				};
				component2.objectdestoy = true;
			}
		};
	}

	/// <summary>
	/// Refreshes the gold shown in an open revive popup when a purchase reports "ok".
	/// </summary>
	private void updateInAppGold(string result)
	{
		if (revivePopup.activeInHierarchy && result == "ok")
		{
			revivePopup.transform.Find("Child/GoldNum").GetComponent<UILabel>().text = GameManager.Instance.getGame("goldnum").ToString();
		}
	}

	private void leaveBtn(GameObject g)
	{
		endEvent();
		// Three parents up from a story button is the popup root, past the buttons table and
		// Child.
		g.transform.parent.parent.parent.gameObject.SetActive(false);
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private void PopUpDelete(GameObject g)
	{
		UnityEngine.Object.Destroy(g.transform.parent.parent.parent.gameObject);
	}

	//////////// Button Clicks
	///

	private void ShopClick(GameObject g)
	{
		// The shop opens with MaterialFirst set and is initialised, unlike the crystal prompts,
		// which only set it false.
		Shop_Popup.MaterialFirst = true;
		Shop_Popup.gameObject.SetActive(true);
		Shop_Popup.Init(true);
	}

	private void Awake()
	{
		missSound = Resources.Load("Sounds/miss", typeof(AudioClip)) as AudioClip;
		// Maps one-letter map codes to a setpiece scene key and a label. The label is a
		// localization key shown in tile bubbles. Dictionary.Add throws on a code that is already
		// present.
		LANDMARKS.Add("P", new tileParam
		{
			scene = "outpost",
			label = "An Outpost"
		});
		LANDMARKS.Add("I", new tileParam
		{
			scene = "ironmine",
			label = "The Iron Mine"
		});
		LANDMARKS.Add("C", new tileParam
		{
			scene = "coalmine",
			label = "The Coal Mine"
		});
		LANDMARKS.Add("S", new tileParam
		{
			scene = "sulphurmine",
			label = "The Sulphur Mine"
		});
		LANDMARKS.Add("H", new tileParam
		{
			scene = "house",
			label = "An Old House"
		});
		LANDMARKS.Add("V", new tileParam
		{
			scene = "cave",
			label = "A Damp Cave"
		});
		LANDMARKS.Add("O", new tileParam
		{
			scene = "town",
			label = "An Abandoned Town"
		});
		LANDMARKS.Add("Y", new tileParam
		{
			scene = "city",
			label = "A Ruined City"
		});
		LANDMARKS.Add("W", new tileParam
		{
			scene = "dragon",
			label = "A Dragon Cave"
		});
		LANDMARKS.Add("B", new tileParam
		{
			scene = "borehole",
			label = "A Borehole"
		});
		LANDMARKS.Add("F", new tileParam
		{
			scene = "battlefield",
			label = "A Battlefield"
		});
		LANDMARKS.Add("M", new tileParam
		{
			scene = "swamp",
			label = "A Murky Swamp"
		});
		LANDMARKS.Add("U", new tileParam
		{
			scene = "cache",
			label = "A Destroyed Village"
		});
		LANDMARKS.Add("E", new tileParam
		{
			scene = "boss",
			label = "A Boss Castle"
		});
		LANDMARKS.Add("D", new tileParam
		{
			scene = "ice swamp",
			label = "An Ice Swamp"
		});
		LANDMARKS.Add("G", new tileParam
		{
			scene = "ancient temple",
			label = "The Ancient Temple"
		});
		LANDMARKS.Add("J", new tileParam
		{
			scene = "cannibal village",
			label = "The Cannibal Village"
		});
		LANDMARKS.Add("K", new tileParam
		{
			scene = "ice dungeon",
			label = "An Ice Dungeon"
		});
		LANDMARKS.Add("L", new tileParam
		{
			scene = "alchemist's house",
			label = "An Alchemist's House"
		});
		LANDMARKS.Add("N", new tileParam
		{
			scene = "treasure dungeon",
			label = "The Treasure Dungeon"
		});
		LANDMARKS.Add("Q", new tileParam
		{
			scene = "yeti mountain",
			label = "The Yeti Mountain"
		});
		LANDMARKS.Add("R", new tileParam
		{
			scene = "ice volcano",
			label = "An Ice Volcano"
		});
		// Clears the per-expedition flags and move counters and starts with full water and health.
		sulphurmine = ironmine = coalmine = icevolcano = dragon = danger = starvation = thirst = dead = false;
		foodMove = waterMove = 0;
		setWater(World.getMaxWater());
		setHp(World.getMaxHealth());
		Mask_ani.SetActive(true);
		// Debug mode makes fights come sooner and replaces the outfit with a fixed kit.
		if (GameManager.Instance.debugMode)
		{
			FIGHT_DELAY = 1;
			GameManager.Instance.addPerk("insight");
			GameManager.Instance.addPerk("scout");
			GameManager.Instance.outfit.Clear();
			GameManager.Instance.addStore("convoy", 1f);
			GameManager.Instance.addOutfit("torch", 3L, true);
			GameManager.Instance.addOutfit("bullets", 10L, true);
			GameManager.Instance.addOutfit("bola", 2L, true);
			GameManager.Instance.addOutfit("iron sword", 1L, true);
			GameManager.Instance.addOutfit("cured meat", 4L, true);
			GameManager.Instance.addStore("water tank", 1f);
		}
		if (!GameManager.Instance.game.ContainsKey("world"))
		{
			GameManager.Instance.setGame("world", 1L);
		}
		GameManager.Instance.activeModule = ActiveModule.World;
		// Snapshot of cured meat at the start, used by revive to refund meat eaten since.
		oldCuredmeatNum = (int)GameManager.Instance.getOutfit("cured meat");
		updateSupplies();
	}

	/// <summary>
	/// TileMap 초기화
	/// </summary>
	/// <returns></returns>
	private IEnumerator Start()
	{
		// The saved outfit is cleared when an expedition starts. Each yield return null below lets
		// one frame pass between setup stages.
		EncryptedPlayerPrefs.SetString("outfit", "{}");
		PlayerPrefs.Save();
		GameManager.Instance.showInterstitial();
		StartCoroutine(readMap(GameManager.Instance.currentstage));
		yield return null;
		getStageData();
		yield return null;
		fovShadow.Init();
		yield return null;
		// lightmask gets one entry per map cell and must exist before tiles are updated or lit.
		for (int i = 0; i < World.MAP_WIDTH * World.MAP_HEIGHT; i++)
		{
			lightmask.Add(false);
		}
		// makeTiles finds the village and sets curPos, which the camera placement below needs.
		makeTiles();
		HOTween.To(Mask_ani.transform, 1.2f, new TweenParms().Prop("localScale", new Vector3(30f, 30f, 1f)).Ease(EaseType.EaseInQuad)
			.OnComplete(delegate
			{
				UnityEngine.Object.Destroy(Mask_ani);
			}));
		yield return null;
		lightMap(World.curPos.x, World.curPos.y);
		// One "uncovermap" charge is used per expedition to reveal the map.
		if (GameManager.Instance.getGame("uncovermap") > 0)
		{
			GameManager.Instance.addGame("uncovermap", -1L);
			World.applyMap();
		}
		if (GameManager.Instance.perks.ContainsKey("insight"))
		{
			miniFog.Init();
		}
		else
		{
			miniFog.transform.parent.gameObject.SetActive(false);
		}
		// Same formula as tile placement. With a width of 20 cells, a tile size of 100 and x = 3,
		// that is 300 − 1000 + 50 = −650. The y axis runs downward, hence the negated tile size.
		cameraT.localPosition = new Vector3(World.curPos.x * World.TILE_SIZE - (World.MAP_WIDTH / 2) * World.TILE_SIZE + World.TILE_SIZE * 0.5f, World.curPos.y * -World.TILE_SIZE + (World.MAP_HEIGHT / 2) * World.TILE_SIZE - World.TILE_SIZE * 0.5f, 0f);
		updateTile();
		yield return null;
		playerController.LateInit();
		// A looping idle tween calls updateVillageIncome every OutsideTap.workdelay seconds during
		// the expedition.
		HOTween.To(base.transform, OutsideTap.workdelay, new TweenParms().Prop("localPosition", base.transform.localPosition).Loops(-1).OnStepComplete(delegate
		{
			GameManager.Instance.updateVillageIncome();
		}));
	}

	/// <summary>
	/// 키입력 처리
	/// </summary>
	private void Update()
	{
		// Escape first closes the back-confirmation if open. Otherwise it closes the first of:
		// shortage popup, yes/no popup, drop menu, shop. If none is open, it asks whether to go
		// back, and yes ends the expedition through die().
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject previousPopup = GameObject.Find("gotoPreviousPopUp");
			if (previousPopup == null)
			{
				if (GameObject.Find("lackofcost") != null)
				{
					UnityEngine.Object.Destroy(GameObject.Find("lackofcost").gameObject);
				}
				else if (GameObject.Find("YesNoPopUp") != null)
				{
					UnityEngine.Object.Destroy(GameObject.Find("YesNoPopUp"));
				}
				else if (GameObject.Find("dropMenu") != null)
				{
					UnityEngine.Object.Destroy(GameObject.Find("dropMenu"));
				}
				else if (Shop_Popup.gameObject.activeInHierarchy)
				{
					Shop_Popup.gameObject.SetActive(false);
				}
				else
				{
					var popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
					popup.name = "gotoPreviousPopUp";
					Vector3 localPosition = popup.transform.localPosition;
					popup.transform.parent = Camera.main.transform;
					popup.transform.localScale = Vector3.one;
					popup.transform.localPosition = localPosition;
					UIPopup component = popup.GetComponent<UIPopup>();
					popup.transform.Find("Child/Label").GetComponent<UILabel>().text = GameManager.Instance.getString("Do you want to go to the previous scene?");
					component.OnYesCallback = delegate
					{
						die();
					};
					component.objectdestoy = true;
				}
			}
			else
			{
				UnityEngine.Object.Destroy(previousPopup);
			}
		}
	}

	/// <summary>
	/// 기본 맵. 
	/// </summary>
	private void makeTiles()
	{
		// Adds one usedOutposts entry per cell in row-major order, matching the index x + y ×
		// MAP_WIDTH. The first cell coded exactly "A" becomes both the start position and the
		// village position.
		bool flag = false;
		for (int i = 0; i < World.MAP_HEIGHT; i++)
		{
			for (int j = 0; j < World.MAP_WIDTH; j++)
			{
				usedOutposts.Add(false);
				string text = (string)GameManager.Instance.map[j + i * World.MAP_WIDTH];
				if (!flag && text == "A")
				{
					World.curPos = (World.VILLAGE_POS = new IVector2(j, i));
					flag = true;
				}
			}
		}
		// The tile array starts empty; updateSingleTile creates tiles on demand.
		tileList = new GameObject[World.MAP_WIDTH, World.MAP_HEIGHT];
	}

	/// <summary>
	/// Tile을 업데이트 합니다.
	/// </summary>
	public void updateTile()
	{
		// Visits every cell, creating or destroying tiles as needed, then applies the FoV map once
		// instead of per cell.
		for (int i = 0; i < World.MAP_WIDTH; i++)
		{
			for (int j = 0; j < World.MAP_HEIGHT; j++)
			{
				updateSingleTile(i, j, false);
			}
		}
		fovShadow.FoVmap.Apply(false);
	}

	/// <summary>
	/// 한타일씩 업데이트
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	public GameObject makeOneTile(int x, int y)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(TileObject);
		gameObject.name = "tile_" + x + "_" + y;
		gameObject.transform.parent = TileGrid;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = new Vector3(x * World.TILE_SIZE - (World.MAP_WIDTH / 2) * World.TILE_SIZE + World.TILE_SIZE * 0.5f, y * -World.TILE_SIZE + (World.MAP_HEIGHT / 2) * World.TILE_SIZE - World.TILE_SIZE * 0.5f, 0f);
		string text = (string)GameManager.Instance.map[x + y * World.MAP_WIDTH];
		Tile component = gameObject.GetComponent<Tile>();
		switch (text)
		{
		case "A":
			component.bubble.transform.gameObject.SetActive(true);
			component.bubble.text = GameManager.Instance.getString("The Village");
			break;
		default:
			// An outpost shows its bubble only until it is used; other landmarks always show
			// theirs.
			if (LANDMARKS.ContainsKey(text) && (text != "P" || !usedOutposts[x + y * World.MAP_WIDTH]))
			{
				component.bubble.transform.gameObject.SetActive(true);
				component.bubble.text = GameManager.Instance.getString(LANDMARKS[text].label);
			}
			else
			{
				component.bubble.transform.gameObject.SetActive(false);
			}
			break;
		}
		component.setImage(text, x, y);
		tileList[x, y] = gameObject;
		return gameObject;
	}

	/// <summary>
	/// 위치값으로 Tile을 만듭니다.
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="reloadTile"></param>
	public void updateSingleTile(int x, int y, bool reloadTile)
	{
		// A tile exists only while it is on screen and either explored (mask) or lit (lightmask).
		// Otherwise any existing object is destroyed and its slot cleared.
		GameObject gameObject = tileList[x, y];
		if (tileInScreen(x, y))
		{
			if ((bool)GameManager.Instance.mask[x + y * World.MAP_WIDTH] || lightmask[x + y * World.MAP_WIDTH])
			{
				if (gameObject == null)
				{
					gameObject = makeOneTile(x, y);
				}
				else if (reloadTile)
				{
					string text = (string)GameManager.Instance.map[x + y * World.MAP_WIDTH];
					// On reload, codes containing "A" are skipped. A visited landmark such as "H!"
					// is no longer a LANDMARKS key, so its bubble is hidden.
					if (!text.Contains("A"))
					{
						Tile component = gameObject.GetComponent<Tile>();
						if (LANDMARKS.ContainsKey(text) && (text != "P" || !usedOutposts[x + y * World.MAP_WIDTH]))
						{
							component.setImage(text, x, y);
							component.bubble.transform.gameObject.SetActive(true);
							component.bubble.text = GameManager.Instance.getString(LANDMARKS[text].label);
						}
						else
						{
							component.bubble.transform.gameObject.SetActive(false);
						}
					}
				}
				if (lightmask[x + y * World.MAP_WIDTH])
				{
					fovShadow.LightFov(x, y);
				}
				else
				{
					fovShadow.DarkFov(x, y);
				}
				return;
			}
		}
		if (gameObject != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			tileList[x, y] = null;
		}
	}

	/// <summary>
	/// 화면에 타일이 있는지 체크
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	public bool tileInScreen(int x, int y)
	{
		// Checks the tile centre, scaled by the camera's lossy scale and the grid parent's scale,
		// against a 720 × 1280 rectangle widened by three tiles and centred on the camera.
		Vector2 result = new Vector3(x * World.TILE_SIZE - (World.MAP_WIDTH / 2) * World.TILE_SIZE + World.TILE_SIZE * 0.5f, y * -World.TILE_SIZE + (World.MAP_HEIGHT / 2) * World.TILE_SIZE - World.TILE_SIZE * 0.5f);
		float num = (720f + World.TILE_SIZE * 3f * TileGrid.parent.localScale.x) * cameraT.lossyScale.x;
		float num2 = (1280f + World.TILE_SIZE * 3f * TileGrid.parent.localScale.y) * cameraT.lossyScale.y;
		result.x *= cameraT.lossyScale.x * TileGrid.parent.localScale.x;
		result.y *= cameraT.lossyScale.y * TileGrid.parent.localScale.y;
		return new Rect(cameraT.position.x - num * 0.5f, cameraT.position.y - num2 * 0.5f, num, num2).Contains(result);
	}

	/// <summary>
	/// 아이템 이동이나 사용시 리프레쉬
	/// 사용중인 아이템을 볼수 있음
	/// </summary>
	public void updateSupplies()
	{
		// Each supply row is a child named after its key. A row is created when the count becomes
		// positive, updated while positive and destroyed at zero.
		string text = string.Empty;
		Transform transform = suppliesTable.transform.Find("water");
		GameObject gameObject = null;
		if (transform == null)
		{
			if (water > 0)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/worldsupply"));
				gameObject.transform.parent = suppliesTable.transform;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.name = "water";
				gameObject.GetComponent<UILabel>().text = GameManager.Instance.getString("water") + " " + water;
			}
		}
		else
		{
			gameObject = transform.gameObject;
			if (water > 0)
			{
				gameObject.GetComponent<UILabel>().text = GameManager.Instance.getString("water") + " " + water;
			}
			else
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		// Water above 5 shows white. Between 1 and 5 it shows red and starts the "buy water" hint,
		// which also appears at 0.
		if (water > 5)
		{
			gameObject.GetComponent<UILabel>().color = Color.white;
		}
		else if (water > 0)
		{
			text = GameManager.Instance.getString("buy") + " " + GameManager.Instance.getString("water");
			gameObject.GetComponent<UILabel>().color = Color.red;
		}
		else if (water == 0)
		{
			text = GameManager.Instance.getString("buy") + " " + GameManager.Instance.getString("water");
		}
		foreach (string key in GameManager.Instance.outfit.Keys)
		{
			float outfit = GameManager.Instance.getOutfit(key);
			transform = suppliesTable.transform.Find(key);
			if (transform == null)
			{
				if (outfit > 0f)
				{
					gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/worldsupply"));
					gameObject.transform.parent = suppliesTable.transform;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localPosition = Vector3.zero;
					gameObject.name = key;
					gameObject.GetComponent<UILabel>().text = GameManager.Instance.getString(key) + " " + outfit;
				}
			}
			else
			{
				gameObject = transform.gameObject;
				if (outfit > 0f)
				{
					gameObject.GetComponent<UILabel>().text = GameManager.Instance.getString(key) + " " + outfit;
				}
				else
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
			// Cured meat above 3 shows white. Between 1 and 3, or at 0, it adds to the hint, so
			// low water and low meat give "buy water, cured meat".
			if (key == "cured meat")
			{
				if (outfit > 3f)
				{
					gameObject.GetComponent<UILabel>().color = Color.white;
					continue;
				}
				if (outfit > 0f)
				{
					if (text.Length > 0)
					{
						text = text + ", " + GameManager.Instance.getString("cured meat");
					}
					else
					{
						text = GameManager.Instance.getString("buy") + " " + GameManager.Instance.getString("cured meat");
					}
					gameObject.GetComponent<UILabel>().color = Color.red;
					continue;
				}
				if (outfit == 0f)
				{
					if (text.Length > 0)
					{
						text = text + ", " + GameManager.Instance.getString("cured meat");
					}
					else
					{
						text = GameManager.Instance.getString("buy") + " " + GameManager.Instance.getString("cured meat");
					}
				}
			}
		}
		if (text.Length > 0)
		{
			bubble.SetActive(true);
			UILabel component = bubble.transform.Find("text").GetComponent<UILabel>();
			component.text = text;
			// The bubble is 34 pixels wider than its text.
			bubble.GetComponent<UI2DSprite>().width = (int)component.localSize.x + 34;
		}
		else
		{
			bubble.SetActive(false);
		}
		string key2 = "pockets";
		if (GameManager.Instance.getStore("rucksack") > 0f)
		{
			key2 = "rucksack";
		}
		backpackTitle.text = GameManager.Instance.getString(key2);
		free.text = GameManager.Instance.getString("free") + " " + Math.Floor(PathTap.getFreeSpace()) + "/" + Math.Floor(PathTap.getCapacity());
		// Reposition waits 0.01 s because rows destroyed above only disappear at the end of the
		// frame. The panel is then scrolled back to its start.
		HOTween.To(base.transform, 0.01f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
		{
			suppliesTable.Reposition();
			UIPanel component2 = suppliesTable.transform.parent.GetComponent<UIPanel>();
			Vector3 localPosition = component2.transform.localPosition;
			localPosition.x = 0f;
			component2.transform.localPosition = localPosition;
			component2.clipOffset = Vector2.zero;
		}));
	}

	public void markVisited()
	{
		// Appending "!" changes the code so the landmark no longer matches LANDMARKS. doSpace then
		// ignores it and the reload hides its bubble.
		GameManager.Instance.map[World.curPos.x + World.curPos.y * World.MAP_WIDTH] = (string)GameManager.Instance.map[World.curPos.x + World.curPos.y * World.MAP_WIDTH] + "!";
		updateSingleTile(World.curPos.x, World.curPos.y, true);
		GameManager.Instance.addGame("numConqueror", 1L);
		// The achievement fires only at exactly 100 conquered buildings, and only once.
		if (GameManager.Instance.getGame("numConqueror") == 100 && !GameManager.Instance.game.ContainsKey("conquerorking"))
		{
			GameManager.Instance.ToMobileNative("achieve", "7");
			GameManager.Instance.addGame("conquerorking", 1L);
			GameManager.Instance.showAchievmentPopup("occupied 100 buildings!");
		}
	}

	/// <summary>
	/// 아웃포스트는 물을 다시 채웁니다.
	/// </summary>
	public void useOutpost()
	{
		// Refills water and marks this outpost used, so doSpace will not start its event again and
		// its bubble is hidden.
		notify("water replenished");
		setWater(World.getMaxWater());
		usedOutposts[World.curPos.x + World.curPos.y * World.MAP_WIDTH] = true;
		updateSingleTile(World.curPos.x, World.curPos.y, true);
	}

	/// <summary>
	/// Runs once per expedition. dead also stops pending fight callbacks and timers.
	/// </summary>
	public void die()
	{
		if (dead)
		{
			return;
		}
		GameManager.Instance.Effect_soundStop();
		AudioClip ac = Resources.Load("Sounds/pc_death", typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Effect_sound(ac);
		GameManager.Instance.addGame("numDie", 1L);
		// The achievement fires only at exactly 50 deaths, and only once.
		if (GameManager.Instance.getGame("numDie") == 50 && !GameManager.Instance.game.ContainsKey("failureking"))
		{
			GameManager.Instance.ToMobileNative("achieve", "9");
			GameManager.Instance.addGame("failureking", 1L);
			GameManager.Instance.showAchievmentPopup("died 50 times on expedition.");
		}
		GameManager.Instance.addGame("explore", exploreWalk);
		GameManager.Instance.ToMobileNative("leader2", GameManager.Instance.getGame("explore").ToString());
		dead = true;
		notify("the world darkens");
		// Items carried on the expedition are lost, but the explored mask for this stage is saved,
		// so revealed tiles survive death.
		GameManager.Instance.outfit.Clear();
		EncryptedPlayerPrefs.SetString("mask" + GameManager.Instance.currentstage, Json.Serialize(GameManager.Instance.mask));
		EncryptedPlayerPrefs.SetString("outfit", "{}");
		FadeOut.SetActive(true);
		// After 3 s the game returns to the room module and loads the "Game" scene.
		HOTween.To(base.transform, 3f, new TweenParms().Prop("localPosition", base.transform.localPosition).OnComplete(delegate
		{
			GameManager.Instance.makeCooldown = true;
			GameManager.Instance.activeModule = ActiveModule.Room;
			Resources.UnloadUnusedAssets();
			GC.Collect();
			Application.LoadLevel("Game");
		}));
		// These per-expedition stats, such as attack power and speed, are reset to 0 on death.
		GameManager.Instance.setGame("attack power", 0L);
		GameManager.Instance.setGame("attack speed", 0L);
		GameManager.Instance.setGame("attack accuracy", 0L);
		GameManager.Instance.setGame("fatigue", 0L);
		GameManager.Instance.setGame("contamination", 0L);
	}

	/// <summary>
	/// 
	/// Item and supply.
	/// 물과 음식의 소모 시간을 카운트 하는 함수.
	/// </summary>
	/// <returns></returns>
	public bool useSupplies()
	{
		// Returns false when the step ended in a starvation or thirst crisis, which makes doSpace
		// skip the fight roll. Debug mode never uses anything up.
		if (GameManager.Instance.debugMode)
		{
			return true;
		}
		foodMove++;
		waterMove++;
		// One cured meat is eaten every MOVES_PER_FOOD steps, or every twice as many with "slow
		// metabolism".
		int num = MOVES_PER_FOOD;
		num *= ((!GameManager.Instance.perks.ContainsKey("slow metabolism")) ? 1 : 2);
		if (foodMove >= num)
		{
			foodMove = 0;
			long meatLeft = GameManager.Instance.getOutfit("cured meat");
			meatLeft--;
			// Running out only warns. The first empty meal sets starvation. Each later empty meal
			// counts toward the "slow metabolism" perk at 10 and forces a revive or, after three
			// revives, death.
			if (meatLeft == 0)
			{
				notify("the meat has run out");
				breathsound = true;
			}
			else if (meatLeft < 0)
			{
				meatLeft = 0L;
				if (!starvation)
				{
					notify("starvation sets in");
					breathsound = starvation = true;
				}
				else
				{
					GameManager.Instance.addCharacter("starved", 1L);
					if (GameManager.Instance.getCharacter("starved") >= 10 && !GameManager.Instance.perks.ContainsKey("slow metabolism"))
					{
						GameManager.Instance.addPerk("slow metabolism");
					}
					if (reviveNum >= 3)
					{
						die();
					}
					else
					{
						showRevivePopup();
					}
					return false;
				}
			}
			else
			{
				starvation = false;
				if (!thirst)
				{
					breathsound = false;
				}
			}
			// addOutfit takes a delta, so adding (new minus current) sets the meat count to meatLeft
			// exactly. It is clamped at 0 above.
			GameManager.Instance.addOutfit("cured meat", meatLeft - GameManager.Instance.getOutfit("cured meat"), false);
		}
		// Water works the same way with MOVES_PER_WATER, "desert rat" doubling the interval, and
		// setWater storing the new value.
		int num3 = MOVES_PER_WATER;
		num3 *= ((!GameManager.Instance.perks.ContainsKey("desert rat")) ? 1 : 2);
		if (waterMove >= num3)
		{
			waterMove = 0;
			int num4 = water;
			num4--;
			if (num4 == 0)
			{
				notify("there is no more water");
				breathsound = true;
			}
			else if (num4 < 0)
			{
				num4 = 0;
				if (!thirst)
				{
					notify("the thirst becomes unbearable");
					breathsound = thirst = true;
				}
				else
				{
					GameManager.Instance.addCharacter("dehydrated", 1L);
					if (GameManager.Instance.getCharacter("dehydrated") >= 10 && !GameManager.Instance.perks.ContainsKey("desert rat"))
					{
						GameManager.Instance.addPerk("desert rat");
					}
					if (reviveNum >= 3)
					{
						die();
					}
					else
					{
						showRevivePopup();
					}
					return false;
				}
			}
			else
			{
				thirst = false;
				if (!starvation)
				{
					breathsound = false;
				}
			}
			setWater(num4);
		}
		// The breath sound plays on every step while starvation or thirst is flagged.
		if (breathsound)
		{
			AudioClip ac = Resources.Load("Sounds/breath", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(ac);
		}
		return true;
	}

	////////////////////////////////////
	/// event 스프링 네비게이션.


	/// <summary>
	/// 이벤트 소스를 이용한다
	/// </summary>
	/// <param name="e"></param>
	public void startEvent(EventParam e)
	{
		// The event is pushed to the front of eventStack, where endEvent removes it, and starts at
		// its "start" scene, so every event needs one. A null event is ignored.
		if (e != null)
		{
			eventStack.Insert(0, e);
			loadScene("start");
		}
	}

	/// <summary>
	/// 이벤트소스를 지운다.
	/// </summary>
	public void endEvent()
	{
		// Also stops every coroutine started on this component.
		if (eventStack.Count > 0)
		{
			eventStack.RemoveAt(0);
		}
		StopAllCoroutines();
	}

	/// <summary>
	/// Tile이동시 정상/전투 체크
	/// </summary>
	public void doSpace()
	{
		// Every step counts toward exploreWalk. The village sends the player home. A landmark
		// starts its setpiece unless it is a used outpost, and landmark steps use no supplies. Any
		// other tile uses supplies and, if no crisis occurred, may start a fight.
		exploreWalk++;
		curTile = (string)GameManager.Instance.map[World.curPos.x + World.curPos.y * World.MAP_WIDTH];
		if (curTile == "A")
		{
			goHome(true, false);
		}
		else if (LANDMARKS.ContainsKey(curTile))
		{
			if (curTile != "P" || !usedOutposts[World.curPos.x + World.curPos.y * World.MAP_WIDTH])
			{
				startEvent(Setpieces[LANDMARKS[curTile].scene]);
			}
		}
		else if (useSupplies())
		{
			checkFight();
		}
		if (miniFog.transform.parent.gameObject.activeInHierarchy)
		{
			miniFog.updateMiniFog();
		}
	}

	/// <summary>
	/// 전투 발생 여부
	/// </summary>
	private void checkFight()
	{
		// fightMove counts steps since the last fight. Only after more than FIGHT_DELAY steps is
		// FIGHT_CHANCE rolled, halved with "stealthy", and the counter resets only when a fight
		// starts.
		fightMove++;
		if (fightMove > FIGHT_DELAY)
		{
			float num = FIGHT_CHANCE;
			num *= (GameManager.Instance.perks.ContainsKey("stealthy") ? 0.5f : 1f);
			if (UnityEngine.Random.value < num)
			{
				fightMove = 0;
				triggerFight();
			}
		}
	}

	/// <summary>
	/// 전투 발생
	/// </summary>
	public void triggerFight()
	{
		// Picks uniformly among the encounters whose isAvailable returns true. If none qualify,
		// nothing happens.
		List<EventParam> list = new List<EventParam>();
		for (int i = 0; i < Encounters.Count; i++)
		{
			EventParam eventParam = Encounters[i];
			if (eventParam.isAvailable())
			{
				list.Add(eventParam);
			}
		}
		if (list.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			startEvent(list[index]);
			AudioClip ac = Resources.Load("Sounds/battle_start", typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(ac);
		}
	}

	/// <summary>
	/// 상황을 보여줍니다.
	/// </summary>
	/// <param name="msg"></param>
	public void notify(string msg)
	{
		// The message is passed through getString, shown with a typewriter effect, held for 1 s
		// and faded over 2.5 s, then hidden.
		HOTween.Kill(toast);
		toast.gameObject.SetActive(true);
		toast.text = GameManager.Instance.getString(msg);
		toast.GetComponent<TypewriterEffect>().ResetToBeginning();
		toast.alpha = 1f;
		TweenParms parms = new TweenParms().Prop("alpha", 0).Ease(EaseType.EaseInCirc).Delay(1f)
			.OnComplete(delegate
			{
				toast.gameObject.SetActive(false);
			});
		HOTween.To(toast, 2.5f, parms);
	}

	/// <summary>
	/// 스프링에서 씬을 옮깁니다.
	/// </summary>
	/// <param name="name"></param>
	private void loadScene(string name)
	{
		// activeScene is set first because startStory, enemyAttack and winFight read it. onLoad
		// runs before anything is shown.
		activeScene = name;
		scenesParam scenesParam = activeEvent().scenes[name];
		if (scenesParam.onLoad != null)
		{
			scenesParam.onLoad();
		}
		// The "cleared" scene's notification is rebuilt from the current landmark each time.
		if (activeScene == "cleared")
		{
			scenesParam.notification = getCleardText(LANDMARKS[curTile].scene);
		}
		// A notification is toasted only outside combat, and a scene's reward is granted only when
		// it also has a notification.
		if (scenesParam.notification != null)
		{
			if (!scenesParam.combat)
			{
				notify(scenesParam.notification);
			}
			if (scenesParam.reward != null)
			{
				GameManager.Instance.addStoreM(scenesParam.reward);
			}
		}
		if (scenesParam.combat)
		{
			startCombat(scenesParam);
			notify(string.Empty);
		}
		else
		{
			startStory(scenesParam);
		}
	}

}
