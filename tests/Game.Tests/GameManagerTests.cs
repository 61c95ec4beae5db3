/*
 * Exercises GameManager through its public calls and the messages it sends and receives: saved
 * state surviving a destroyed and reloaded manager, village income and theft, the pipe-separated
 * strings handed to FromNative, the achievement, rating and screenshot flows, and how sound
 * sources follow the saved settings. Results are read back through getGame, getStore and
 * EncryptedPlayerPrefs, and side effects through the host's event log, so each check sees what was
 * actually stored or sent.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Records what GameManager broadcasts to the scene.
public class Receiver : MonoBehaviour
{
	/// <summary>
	/// Each received message is appended with a short prefix, so one list keeps the order of all
	/// callbacks across kinds; the Android test compares it as a whole.
	/// </summary>
	public List<string> got = new List<string>();
	/// <summary>
	/// These private methods are never called in the shown code; they are reached by name from the
	/// scene, so renaming any of them silently drops its entries.
	/// </summary>
	void readyFight(string m) { got.Add("readyFight " + m); }
	void pvpEenemyAttack(string m) { got.Add("attack " + m); }
	void pvpSetHp(string m) { got.Add("hp " + m); }
	void leftroom() { got.Add("leftroom"); }
	void updateInAppGold(string m) { got.Add("gold " + m); }
}

public class GameManagerTests : GameTest
{
	[Fact]
	public void First_run_starts_with_defaults_and_a_later_start_reads_the_saved_state()
	{
		// Read before any scene is loaded: a current stage of 1 is the fresh default.
		Assert.Equal(1, GM.getGame("currentstage"));
		Load("Empty");
		Assert.Equal(1, GM.highstage);
		Assert.Equal((long)SystemLanguage.English, GM.getGame("Launguage"));
		// A first start writes the licence key, the ads initialisation and a notification text to
		// the host's event log.
		Assert.True(Logged("android: key | <GOOGLE_PLAY_LICENSE_KEY>"));
		Assert.True(Logged("ads: Initialize <UNITY_ADS_GAME_ID>"));
		Assert.True(Logged("android: notification | a dark dragon flies again."));
		GM.setGame("currentstage", 3);
		GM.setGame("highstage", 4);
		GM.addStore("wood", 2.5f);
		// With no population the income pass leaves wood at 2.5; the Income test shows it also
		// writes the stores to prefs, which the reload below reads back.
		GM.updateVillageIncome();
		GM.addOutfit("torch", 2);
		GM.addPerk("scout");
		// Destroying the manager and loading again forces a fresh instance that can only get these
		// values from the saved prefs.
		Object.DestroyImmediate(GM.gameObject);
		Load("Empty");
		Assert.Equal(3, GM.currentstage);
		Assert.Equal(4, GM.highstage);
		Assert.Equal(2.5f, GM.getStore("wood"));
		Assert.Equal(2, GM.getOutfit("torch"));
		// An outfit item never added reads as 0 rather than failing.
		Assert.Equal(0, GM.getOutfit("bullets"));
		Assert.Equal(1, GM.getPerk("scout"));
	}

	[Fact]
	public void Income_pays_gatherers_and_workers_that_can_pay_and_saves_the_stores()
	{
		// Four villagers with two assigned leave two gatherers; the expected 2 wood matches the
		// World test, where three unassigned villagers yield 3 wood per tick.
		GM.setGame("population", 4);
		GM.addWoker("hunter", 1);
		GM.addWoker("charcutier", 1);
		GM.addStore("meat", 2);
		GM.updateVillageIncome();
		Assert.Equal(2f, GM.getStore("wood"));
		Assert.Equal(0.5f, GM.getStore("fur"));
		// The hunter adds 0.5 fur and 0.5 meat, so meat goes from 2 to 2.5.
		Assert.Equal(2.5f, GM.getStore("meat"));
		// The charcutier makes nothing on this pass although 2 meat was stored; after 10 more meat
		// and 10 wood the next pass yields 1 cured meat.
		Assert.Equal(0f, GM.getStore("cured meat"));
		// Income also writes the stores to prefs as JSON.
		Assert.Contains("\"wood\":2", EncryptedPlayerPrefs.GetString("stores", ""));
		GM.addStore("meat", 10);
		GM.addStore("wood", 10);
		GM.updateVillageIncome();
		Assert.Equal(1f, GM.getStore("cured meat"));
	}

	[Fact]
	public void Stolen_stores_take_what_is_there_and_record_it()
	{
		GM.addStore("wood", 10);
		GM.addStore("fur", 3);
		// Amounts are negative and each takes at most what is stored: wood 10 loses 4 and leaves
		// 6, fur 3 asked for 5 loses only 3, and iron, absent from the stores, is not recorded at
		// all.
		GM.addStolen(new Dictionary<string, float> { { "wood", -4 }, { "fur", -5 }, { "iron", -1 } });
		Assert.Equal(6f, GM.getStore("wood"));
		Assert.Equal(0f, GM.getStore("fur"));
		Assert.Equal(4f, GM.stolen["wood"]);
		Assert.Equal(3f, GM.stolen["fur"]);
		Assert.False(GM.stolen.ContainsKey("iron"));
		Assert.Contains("\"fur\":3", EncryptedPlayerPrefs.GetString("stolen", ""));
		GM.addStore("fur", 2);
		// Stolen totals accumulate: fur 2 in store asked for 5 gives 2 more, so the record goes
		// from 3 to 5.
		GM.addStolen(new Dictionary<string, float> { { "fur", -5 } });
		Assert.Equal(5f, GM.stolen["fur"]);
	}

	[Fact]
	public void Messages_from_the_Android_side()
	{
		GM.setGame("goldnum", 0);
		Load("Empty");
		Receiver r = new GameObject("receiver").AddComponent<Receiver>();
		// Both the known and the unknown product id report gold ok to the receiver, but only the
		// known one adds crystals (55); the error reply reports gold error.
		GM.FromNative("BILLING|adarkdragon_55");
		GM.FromNative("BILLING|unknown_item");
		GM.FromNative("BILLING|error");
		Assert.Equal(55, GM.getGame("goldnum"));
		GM.setGame("win", 2);
		GM.player_char_name = "mika";
		// Answers with this side's details: the other player's name, player_char_name, the win
		// count of 2, then 0 and 10.
		GM.FromNative("me|kim");
		Assert.True(Logged("android: opposite | kim|mika|2|0|10"));
		// These messages are forwarded whole to the receiver; both room|left and giveup end as
		// leftroom, while room|joined forwards nothing.
		GM.FromNative("opposite|lee|x|1|1|10");
		GM.FromNative("attack|3");
		GM.FromNative("pvphp|7");
		GM.FromNative("room|left");
		GM.FromNative("room|joined");
		GM.FromNative("giveup|");
		Assert.Equal(new[] { "gold ok", "gold ok", "gold error", "readyFight opposite|lee|x|1|1|10", "attack attack|3", "hp pvphp|7", "leftroom", "leftroom" }, r.got);
		// Five prices are split on the pipe into priceList in order.
		GM.FromNative("prices|$1|$2|$3|$4|$5");
		Assert.Equal(new List<string> { "$1", "$2", "$3", "$4", "$5" }, GM.priceList);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Achievement_popup_comes_after_three_seconds_pauses_and_pays_on_ok()
	{
		Load("Title");
		GM.setGame("goldnum", 0);
		GM.showAchievmentPopup("killed the monster for the first time.", true);
		// At 2.5 s the popup is not there yet and by 3.5 s it is, which pins the delay between the
		// two.
		Host.Run(2.5f);
		Assert.Null(Host.Find("achivementPopUp"));
		Host.Run(1f);
		Assert.Equal("killed the monster for the first time.", Text("achivementPopUp/Child/details"));
		// Time scale 0 pauses the game while the popup is open; ok restores it to 1 and pays 123
		// crystals.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Sounds/new", GM.EffectAudios[0].clip.name);
		Host.Click("achivementPopUp/Child/ok");
		Host.Run(0.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(123, GM.getGame("goldnum"));
		Assert.Null(Host.Find("achivementPopUp"));
	}

	[Fact]
	public void Rating_popup_asks_once_and_a_second_call_closes_it()
	{
		Load("Title");
		// Yes stores rating 1 and asks the Android side to rate; later calls toggle: the next
		// shows the popup again and the one after closes it.
		GM.showRatingPopup();
		Host.Click("ratingPopUp/Child/yes");
		Assert.Equal(1, GM.getGame("rating"));
		Assert.True(Logged("android: rating | "));
		GM.showRatingPopup();
		Assert.NotNull(Host.Find("ratingPopUp"));
		GM.showRatingPopup();
		Host.Run(0.1f);
		Assert.Null(Host.Find("ratingPopUp"));
	}

	[Fact]
	public void Screenshot_is_shared_and_the_first_one_pays()
	{
		GM.setGame("goldnum", 0);
		Load("Empty");
		// Two screenshots pay 666 crystals in total, so only the first pays; the share event joins
		// the file path and the text with &&.
		GM.Screenshot();
		GM.Screenshot();
		Assert.Equal(666, GM.getGame("goldnum"));
		Assert.True(Logged("screenshot: screenshot.png"));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataDir, "screenshot.png")));
		Assert.Contains("android: share | " + System.IO.Path.Combine(dataDir, "screenshot.png") + "&&[A Dark Dragon] After finding the Dragon Mika, you must escape the island.", Host.Events);
	}

	[Fact]
	public void Sounds_follow_the_saved_settings()
	{
		Load("Empty");
		GM.setGame("effect", 0);
		// getInitValue(false) re-reads the settings, so the effect setting of 0 mutes every effect
		// source while music stays on.
		GM.getInitValue(false);
		Assert.All(GM.EffectAudios, a => Assert.True(a.mute));
		Assert.False(GM.BgAudio.mute);
		AudioClip clip = Resources.Load("Sounds/eat", typeof(AudioClip)) as AudioClip;
		// Each call takes the next effect source: the second plays on source 1 and source 2 stays
		// idle.
		GM.Effect_sound(clip);
		GM.Effect_sound(clip);
		Assert.True(GM.EffectAudios[1].isPlaying);
		Assert.False(GM.EffectAudios[2].isPlaying);
		GM.Effect_soundStop();
		Assert.False(GM.EffectAudios[0].isPlaying);
	}
}
