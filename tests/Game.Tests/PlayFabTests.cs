/*
 * Runs the Title scene's login, coupon, export and import against a local save server whose only
 * coupon, WELCOME2024, grants the adarkdragon_10 product. PLAYFAB_URL points the game at it for
 * each test and is cleared before the server stops; RunUntil pumps frames while requests complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Login, coupon, export and import against the save service stand-in, started on a free loopback port.
public class PlayFabTests : GameTest
{
	readonly PlayFabServer server = new PlayFabServer(PlayFabServer.FreePort(), new Dictionary<string, string> { { "WELCOME2024", "adarkdragon_10" } });

	public PlayFabTests()
	{
		server.Start();
		Environment.SetEnvironmentVariable("PLAYFAB_URL", server.Url);
	}

	public override void Dispose()
	{
		// Cleared before the server stops, so no later test is pointed at it.
		Environment.SetEnvironmentVariable("PLAYFAB_URL", null);
		server.Dispose();
		base.Dispose();
	}

	/// <summary>
	/// Pumps at most 600 frames, stopping as soon as the condition holds, then asserts it so a
	/// stalled request fails the test instead of hanging.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++)
		{
			Host.Frame();
		}
		Assert.True(done());
	}

	static void StartTitle()
	{
		Load("Title");
		// Waits for the session ticket, then opens settings, where the coupon, export and import
		// controls live.
		RunUntil(() => GM.SessionTicket != null);
		Host.Click("Splash/Settings");
	}

	/// <summary>
	/// Null while no error popup is open, so it doubles as a wait condition.
	/// </summary>
	static string ErrorText => Host.Find("errorPopup") == null ? null : Text("errorPopup/Child/text");

	[Fact]
	public void Login_at_start_leaves_a_session_ticket()
	{
		Load("Title");
		RunUntil(() => GM.SessionTicket != null);
		Assert.True(Logged("android: SessionTicket | " + GM.SessionTicket));
	}

	[Fact]
	public void Login_fails_quietly_without_the_service()
	{
		// Unset before loading, so the game has no service address; login must leave no ticket and
		// log no error.
		Environment.SetEnvironmentVariable("PLAYFAB_URL", null);
		Load("Title", 2f);
		Assert.Null(GM.SessionTicket);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Coupon_adds_its_crystals_once_and_short_codes_send_nothing()
	{
		GM.setGame("goldnum", 5);
		StartTitle();
		// A padded five-letter code: nothing is sent and no error appears.
		Host.Type("CouponTable/code", " ABCDE ");
		Host.Click("CouponTable/ok");
		Host.Run(1f);
		Assert.Null(ErrorText);
		Host.Type("CouponTable/code", "WELCOME2024");
		Host.Click("CouponTable/ok");
		// The coupon's product adds 10 crystals: 5 becomes 15, the gold label follows and the
		// input is emptied.
		RunUntil(() => GM.getGame("goldnum") == 15);
		Assert.Equal("15", Text("Table/GoldNum"));
		Assert.Equal("", Host.Find("CouponTable/code").GetComponent<UIInput>().value);
		Host.Type("CouponTable/code", "WELCOME2024");
		Host.Click("CouponTable/ok");
		// Reusing a redeemed coupon shows the Error text.
		RunUntil(() => ErrorText != null);
		Assert.Equal("Error", ErrorText);
		// Typed while the popup is still open; after closing it, ok sends the unknown code and
		// gold stays 15.
		Host.Type("CouponTable/code", "NOSUCHCODE");
		Host.Click("errorPopup/Child/close");
		Host.Click("CouponTable/ok");
		RunUntil(() => ErrorText != null);
		Assert.Equal(15, GM.getGame("goldnum"));
	}

	[Fact]
	public void Export_then_import_on_a_fresh_save_restores_it()
	{
		GM.setGame("goldnum", 77);
		GM.setGame("start", 1);
		// Quotes, commas, semicolons and dots in a map row check that the save survives the round
		// trip unchanged.
		EncryptedPlayerPrefs.SetString("map3", "[\"A\",\";\",\",\",\".\"]");
		StartTitle();
		Host.Click("Table/export");
		Host.Click("YesNoPopUp/Child/yes");
		RunUntil(() => ErrorText != null);
		Assert.Equal("save", ErrorText);

		// Resets the host in the same folder, leaving a fresh save whose gold reads 7777777.
		Host.Reset(dataDir);
		StartTitle();
		Assert.Equal(7777777, GM.getGame("goldnum"));
		Host.Click("Table/import");
		Host.Click("YesNoPopUp/Child/yes");
		RunUntil(() => GM.getGame("goldnum") == 77);
		Host.Run(0.5f);
		Assert.True(GM.game.ContainsKey("start"));
		// A key never set before export reads as an empty list after import.
		Assert.Equal("[\"A\",\";\",\",\",\".\"]", EncryptedPlayerPrefs.GetString("map3", ""));
		Assert.Equal("[]", EncryptedPlayerPrefs.GetString("mask20", ""));
		// The import reloads Title, so the scene was entered twice since the reset; the Reset
		// button is back because start was restored.
		Assert.Equal(2, Host.Events.FindAll(e => e == "scene: Title").Count);
		Assert.NotNull(Host.Find("Splash/Reset"));
	}

	[Fact]
	public void Import_without_a_saved_game_shows_the_error()
	{
		StartTitle();
		Host.Click("Table/import");
		Host.Click("YesNoPopUp/Child/yes");
		RunUntil(() => ErrorText != null);
		Assert.Equal("error", ErrorText);
	}
}
