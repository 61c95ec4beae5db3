/*
 * Drives the Title scene as a player would, through host clicks, key presses and elapsed time:
 * starting or resetting a run, debug shortcuts, settings, language, tutorial, shop, the platform
 * buttons, the Escape key's closing order, the social link and the one-time intro. Each test seeds
 * the save with setGame, addStore and similar calls before Load, since the scene reads the save on
 * start.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The Title scene's jobs, clicked through Splash as the player would.
public class TitleTests : GameTest
{
	[Fact]
	public void Play_loads_Intro_without_a_run_and_Game_with_one()
	{
		Load("Title");
		// Without a start flag the run begins at Intro; once start is set the same button goes to
		// Game.
		Host.Click("Splash/Play");
		Assert.Equal("Intro", Application.loadedLevelName);
		GM.setGame("start", 1);
		Load("Title");
		Host.Click("Splash/Play");
		Assert.Equal("Game", Application.loadedLevelName);
	}

	[Fact]
	public void Reset_after_confirmation_keeps_the_gold_plus_one_per_flag()
	{
		GM.setGame("start", 1);
		GM.setGame("goldnum", 10);
		GM.setGame("outside", 1);
		GM.setGame("numkill", 5);
		GM.addStore("wood", 7);
		Load("Title");
		// Reset asks first; only yes clears the run.
		Host.Click("Splash/Reset");
		Assert.Equal("restart the game?", Text("Splash/YesNoPopUp/Child/Label"));
		Host.Click("Splash/YesNoPopUp/Child/yes");
		Host.Run(0.5f);
		// Gold goes from 10 to 12 across the reset, while start and numkill are removed.
		Assert.Equal(12, GM.getGame("goldnum"));
		Assert.False(GM.game.ContainsKey("start"));
		Assert.False(GM.game.ContainsKey("numkill"));
		// The stores at reset time are kept as JSON under previousstores.
		Assert.Equal("{\"wood\":7}", EncryptedPlayerPrefs.GetString("previousstores", ""));
		// With start gone the Reset button is no longer offered.
		Assert.Null(Host.Find("Splash/Reset"));
	}

	[Fact]
	public void Reset_can_be_declined()
	{
		GM.setGame("start", 1);
		GM.setGame("goldnum", 10);
		Load("Title");
		Host.Click("Splash/Reset");
		Host.Click("Splash/YesNoPopUp/Child/no");
		Host.Run(0.2f);
		Assert.Null(Host.Find("YesNoPopUp"));
		Assert.Equal(10, GM.getGame("goldnum"));
		Assert.True(GM.game.ContainsKey("start"));
	}

	[Fact]
	public void Debug_toggle_with_World_and_Space()
	{
		Load("Title");
		// The Debug button exists only when debugMode is set as Title loads.
		Assert.Null(Host.Find("Splash/Debug"));
		GM.debugMode = true;
		Load("Title");
		Assert.Equal("On", Text("Splash/Debug/Label"));
		Host.Click("Splash/Debug");
		Assert.False(GM.debugMode);
		Assert.Equal("Off", Text("Splash/Debug/Label"));
		// The second click sets highstage to 20.
		Host.Click("Splash/Debug");
		Assert.Equal(20, GM.highstage);
		// World and Space jump straight to their scenes.
		Host.Click("Splash/World");
		Assert.Equal("Map", Application.loadedLevelName);
		Load("Title");
		Host.Click("Splash/Space");
		Assert.Equal("Space", Application.loadedLevelName);
	}

	[Fact]
	public void Settings_show_gold_and_language_and_the_sound_toggles_are_kept_after_a_restart()
	{
		GM.setGame("goldnum", 42);
		Load("Title");
		Host.Click("Splash/Settings");
		Assert.Equal("42", Text("settingPopup/child/menu/SubPanel/Table/GoldNum"));
		Assert.Equal("english", Text("Table/Launguage"));
		// Both toggles mute at once and are stored, so after the manager is destroyed and Title
		// loaded again music reads 0 and every source stays muted.
		Host.Click("Table/Music");
		Host.Click("Table/Effect");
		Assert.True(GM.BgAudio.mute);
		Assert.All(GM.EffectAudios, a => Assert.True(a.mute));
		Object.DestroyImmediate(GM.gameObject);
		Load("Title");
		Assert.Equal(0, GM.getGame("music"));
		Assert.True(GM.BgAudio.mute);
		Assert.All(GM.EffectAudios, a => Assert.True(a.mute));
		Host.Click("Splash/Settings");
		// Toggling music again unmutes it and stores 1.
		Host.Click("Table/Music");
		Assert.False(GM.BgAudio.mute);
		Assert.Equal(1, GM.getGame("music"));
	}

	[Fact]
	public void Choosing_a_language_keeps_it_and_translates_the_title()
	{
		Load("Title");
		Host.Click("Splash/Settings");
		Host.Click("Table/Korean");
		Host.Run(0.5f);
		// The language is stored as the enum's numeric value, and by half a second later the Title
		// labels are translated.
		Assert.Equal((long)SystemLanguage.Korean, GM.getGame("Launguage"));
		Assert.Equal("플레이", Text("Splash/Play/Label"));
		Host.Click("Splash/Settings");
		Assert.Equal("한국어", Text("Table/Launguage"));
		// Choosing again replaces the previous language.
		Host.Click("Table/Hungarian");
		Host.Run(0.5f);
		Assert.Equal(SystemLanguage.Hugarian, GM.Launguage);
		Assert.Equal("játék", Text("Splash/Play/Label"));
	}

	[Fact]
	public void Tutorial_shows_each_perk_with_its_description()
	{
		Load("Title");
		Host.Click("Splash/tutorial");
		foreach (string perk in new[] { "boxer", "scout", "desert rat" })
		{
			// Each perk line is the name in [db3311] colour, a colon and line break, then its
			// description from PathTap.Perks in [ffffff].
			Assert.Equal("[db3311]" + perk + " : \n[ffffff]" + PathTap.Perks[perk]["desc"], Text("perks/child/" + perk));
		}
		Host.Click("tutorialpopup/child/close");
		Assert.Null(Host.Find("tutorialpopup"));
	}

	[Fact]
	public void Shop_asks_the_Android_side_for_crystals_and_sells_materials_for_crystals()
	{
		GM.setGame("goldnum", 3);
		Load("Title");
		Host.Click("Splash/shop");
		Assert.Equal("3", Text("Splash/Shop_Popup/Child/GoldNum"));
		// Buying crystals only sends a billing request; gold changes only when the Android side
		// answers, as in the GameManager test.
		Host.Click("crystals/adarkdragon_32");
		Host.Run(0.2f);
		Assert.True(Logged("android: billing | adarkdragon_32"));
		Assert.Equal(3, GM.getGame("goldnum"));
		// One crystal buys 5 cured meat, which here goes to the stores, and the shop's gold label
		// follows.
		Host.Click("materials/cured meat");
		Assert.Equal(2, GM.getGame("goldnum"));
		Assert.Equal(5f, GM.getStore("cured meat"));
		Assert.Equal("2", Text("Splash/Shop_Popup/Child/GoldNum"));
		// With 2 crystals left, the first medicine click leaves 0 crystals and 1 medicine and the
		// second buys nothing.
		Host.Click("materials/medicine");
		Host.Click("materials/medicine");
		Assert.Equal(1f, GM.getStore("medicine"));
		Assert.Equal(0, GM.getGame("goldnum"));
		Host.Click("Shop_Popup/Child/close");
		Host.Run(0.1f);
		Assert.Null(Host.Find("Shop_Popup"));
	}

	[Fact]
	public void Achievements_leaderboards_and_MultiPlay()
	{
		Load("Title");
		Host.Click("Splash/achivement");
		Host.Click("Splash/leaderboard");
		Assert.True(Logged("android: achievements | "));
		Assert.True(Logged("android: leaderboards | "));
		Host.Click("Splash/MultiPlay");
		Assert.Equal("PvP", Application.loadedLevelName);
	}

	[Fact]
	public void Escape_closes_the_top_layer_first_then_asks_to_quit()
	{
		Load("Title");
		Host.Click("Splash/Settings");
		Host.Click("Splash/tutorial");
		Host.Click("Splash/shop");
		// Escape closes open panels in a fixed order, settings, then tutorial, then shop, not the
		// reverse of opening; only with none open does it ask to quit.
		Host.Press(KeyCode.Escape);
		Assert.Null(Host.Find("settingPopup"));
		Assert.NotNull(Host.Find("tutorialpopup"));
		Host.Press(KeyCode.Escape);
		Assert.Null(Host.Find("tutorialpopup"));
		Host.Press(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.Null(Host.Find("Shop_Popup"));
		Host.Press(KeyCode.Escape);
		Assert.Equal("Do you want to quit the game?", Text("quitPopUp/Child/Label"));
		// Escape on the quit prompt closes it; a further Escape asks again.
		Host.Press(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.Null(Host.Find("quitPopUp"));
		Host.Press(KeyCode.Escape);
		Host.Click("quitPopUp/Child/yes");
		Assert.True(Host.QuitRequested);
		Assert.True(Logged("quit"));
	}

	[Fact]
	public void Social_link_gives_one_crystal_once_and_opens_the_page_each_time()
	{
		GM.setGame("goldnum", 5);
		Load("Title");
		Host.Click("Splash/Settings");
		// Two clicks pay one crystal but open the page twice.
		Host.Click("Table/twitter");
		Host.Click("Table/twitter");
		Assert.Equal(6, GM.getGame("goldnum"));
		Assert.Equal(2, Host.Events.FindAll(e => e == "url: https://www.facebook.com/examplestudio").Count);
	}

	[Fact]
	public void Intro_fades_in_once_and_the_title_music_plays()
	{
		// At half a second the mask animation is running; by 2.5 s it is gone, title_ani is set
		// and the title music plays.
		Load("Title", 0.5f);
		Assert.NotNull(Host.Find("Splash/Mask_ani"));
		Host.Run(2f);
		Assert.Null(Host.Find("Splash/Mask_ani"));
		Assert.True(GM.title_ani);
		Assert.Equal("Sounds/title_end_bgm", GM.BgAudio.clip.name);
		Assert.True(GM.BgAudio.isPlaying);
		// A second load after title_ani is set skips the intro.
		Load("Title", 0.1f);
		Assert.Null(Host.Find("Splash/Mask_ani"));
		Assert.Empty(Host.Errors);
	}
}
