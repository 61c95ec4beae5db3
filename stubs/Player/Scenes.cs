// Stand-in for this project's Unity scene and prefab files: builds scenes Title and World and the Prefabs/* in code.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Host.Scenes["Title"] = Title;
		Host.Scenes["World"] = WorldMap;
		Host.Prefabs["Prefabs/YesNoPopUp"] = () => YesNo("YesNoPopUp", null);
		Host.Prefabs["Prefabs/ratingPopUp"] = () => YesNo("ratingPopUp", "do you like this game? please rate it.");
		Host.Prefabs["Prefabs/achivementPopUp"] = AchievementPopup;
		Host.Prefabs["Prefabs/lackofcost"] = LackOfCost;
		Host.Prefabs["Prefabs/eventBtn"] = () => EventButton<NGUIBtn>("eventBtn");
		Host.Prefabs["Prefabs/coolBtn"] = () => EventButton<CoolingBtn>("coolBtn");
		Host.Prefabs["Prefabs/eventlog"] = () => Local(null, "eventlog", "").gameObject;
		Host.Prefabs["Prefabs/worldsupply"] = () => Label(null, "worldsupply", "").gameObject;
		Host.Prefabs["Prefabs/floatText"] = () => Label(null, "floatText", "").gameObject;
		Host.Prefabs["Prefabs/bullet"] = () => Sprite2D(null, "bullet").gameObject;
		Host.Prefabs["Prefabs/bosswarning"] = () => Sprite2D(null, "bosswarning").gameObject;
		Host.Prefabs["Prefabs/dropMenu"] = DropMenu;
		Host.Prefabs["Prefabs/Shop_Popup"] = () => ShopPopup(null, true).gameObject;
		Host.Prefabs["Prefabs/Tile"] = TilePrefab;
	}

	// ---- helpers ----
	static GameObject Node(GameObject parent, string name, bool active = true)
	{
		GameObject g = new GameObject(name);
		if (parent != null)
		{
			g.transform.parent = parent.transform;
		}
		if (!active)
		{
			g.SetActive(false);
		}
		return g;
	}

	static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Node(parent, name, active).AddComponent<T>();
	}

	static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel l = Add<UILabel>(parent, name);
		l.text = text;
		return l;
	}

	static UILabel Local(GameObject parent, string name, string key)
	{
		UILabel l = Label(parent, name, key);
		l.gameObject.AddComponent<LocalText>().english = key;
		return l;
	}

	static Sprite Img(string name)
	{
		return Resources.Load("Images/" + name, typeof(Sprite)) as Sprite;
	}

	static UI2DSprite Sprite2D(GameObject parent, string name, string image = null)
	{
		UI2DSprite s = Add<UI2DSprite>(parent, name);
		if (image != null)
		{
			s.sprite2D = Img(image);
		}
		return s;
	}

	static T Button<T>(GameObject parent, string name, GameObject target, string message, string key = null, bool plain = false) where T : SpongeBtn
	{
		T b = Add<T>(parent, name);
		b.target = target;
		b.message = message;
		if (key != null)
		{
			if (plain)
			{
				Label(b.gameObject, "Label", key);
			}
			else
			{
				Local(b.gameObject, "Label", key);
			}
		}
		return b;
	}

	static SpongeBtn Btn(GameObject parent, string name, GameObject target, string message, string key = null, bool plain = false)
	{
		return Button<SpongeBtn>(parent, name, target, message, key, plain);
	}

	static UITable Table(GameObject parent, string name)
	{
		return Add<UITable>(parent, name);
	}

	static UIPanel ScrollPanel(GameObject popup)
	{
		GameObject menu = Node(popup.transform.Find("child").gameObject, "menu");
		return Add<UIPanel>(menu, "SubPanel");
	}

	// ---- scene Title ----
	static void Title()
	{
		GameObject root = Node(null, "UI Root");
		GameObject cam = Add<Camera>(root, "Camera").gameObject;
		GameObject sg = Node(cam, "Splash");
		Splash s = sg.AddComponent<Splash>();
		foreach (string n in new[] { "Play", "Reset", "Settings", "tutorial", "shop", "achivement", "leaderboard", "MultiPlay" })
		{
			string key = n == "achivement" ? "achievements" : n == "leaderboard" ? "leaderboards" : n.ToLowerInvariant();
			Btn(sg, n, sg, "BtnClick", key);
		}
		s.Reset_btn = sg.transform.Find("Reset").gameObject;
		s.World = Btn(sg, "World", sg, "BtnClick", "World", true).gameObject;
		s.Space = Btn(sg, "Space", sg, "BtnClick", "Space", true).gameObject;
		s.DebugObject = Btn(sg, "Debug", sg, "BtnClick", "Off", true).gameObject;
		s.DebugText = s.DebugObject.transform.Find("Label").GetComponent<UILabel>();
		s.Mask_ani = Node(sg, "Mask_ani");
		Sprite2D(s.Mask_ani, "round");
		s.tilteImage = Sprite2D(sg, "tilteImage", "title");
		s.tilteImage.alpha = 0f;
		s.tilteImage.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		s.loading = Add<Loading>(sg, "Loading", false);
		s.remove_ad_popup = Node(sg, "remove_ad_popup", false);
		s.remove_ad_btn = Node(sg, "remove_ad_btn", false);
		s.SoundOn = Img("sound_on");
		s.SoundOff = Img("sound_off");

		s.errorPopup = Node(sg, "errorPopup", false);
		s.errorPopup.AddComponent<UIPopup>().objectdestoy = false;
		GameObject ec = Node(s.errorPopup, "Child");
		Label(ec, "text", "");
		Btn(ec, "close", s.errorPopup, "NoClick", "ok");

		s.settingPopup = Node(sg, "settingPopup", false);
		Node(s.settingPopup, "child");
		Btn(s.settingPopup.transform.Find("child").gameObject, "close", sg, "settingInactive", "close");
		GameObject st = Table(ScrollPanel(s.settingPopup).gameObject, "Table").gameObject;
		s.music2DSprite = Btn(st, "Music", sg, "OnClick", "music").gameObject.AddComponent<UI2DSprite>();
		s.effect2DSprite = Btn(st, "Effect", sg, "OnClick", "effect").gameObject.AddComponent<UI2DSprite>();
		s.Launguagetext = Label(st, "Launguage", "english");
		var langs = (Dictionary<string, string>)typeof(Splash).GetField("languageNames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s);
		foreach (KeyValuePair<string, string> l in langs)
		{
			Btn(st, l.Key, sg, "launguageSelect", l.Value, true);
		}
		Btn(st, "twitter", sg, "twitterClick", "twitter", true);
		s.GoldNum = Label(st, "GoldNum", "0");
		s.CouponTable = Node(st, "CouponTable");
		s.codeInput = Add<UIInput>(s.CouponTable, "code");
		Btn(s.CouponTable, "ok", sg, "CouponClick", "ok");
		Btn(st, "export", sg, "saveClick", "export");
		Btn(st, "import", sg, "saveClick", "import");

		s.tutorialpopup = Node(sg, "tutorialpopup", false);
		Node(s.tutorialpopup, "child");
		Btn(s.tutorialpopup.transform.Find("child").gameObject, "close", sg, "tutorialInactive", "close");
		GameObject perks = Node(Table(ScrollPanel(s.tutorialpopup).gameObject, "Table").gameObject, "perks");
		GameObject pc = Table(perks, "child").gameObject;
		foreach (string p in PathTap.Perks.Keys)
		{
			Label(pc, p, p);
		}
	}

	// ---- scene World ----
	static void WorldMap()
	{
		GameObject root = Node(null, "UI Root");
		GameObject cam = Add<Camera>(root, "Camera").gameObject;
		GameObject map = Node(root, "Map");
		GameObject wg = Node(root, "WorldScene");
		WorldScene w = wg.AddComponent<WorldScene>();
		w.worldImage = wg.AddComponent<WorldImage>();
		w.worldImage.walkImage = Img("walk");
		w.worldImage.runaway_mystery = Img("runaway_mystery");
		w.worldImage.faildyeti = Img("faildyeti");
		w.laser = Img("laser");
		w.grenade = Img("grenade");
		w.bola = Img("bola");
		w.cameraT = cam.transform;
		w.TileGrid = Node(map, "TileGrid").transform;
		w.fovShadow = Add<FovShadow>(map, "FovShadow");
		w.TileObject = Resources.Load("Prefabs/Tile") as GameObject;
		w.playerController = Add<PlayerController>(map, "Player");
		w.playerController.world = w;

		GameObject hud = Node(cam, "HUD");
		w.HudT = hud.transform;
		w.healthCounter = Label(hud, "healthCounter", "");
		w.backpackTitle = Label(hud, "backpackTitle", "");
		w.free = Label(hud, "free", "");
		w.suppliesTable = Table(Add<UIPanel>(hud, "supplies").gameObject, "Table");
		w.toast = Label(hud, "toast", "");
		w.toast.gameObject.AddComponent<TypewriterEffect>();
		w.toast.gameObject.SetActive(false);
		w.bubble = Sprite2D(hud, "bubble").gameObject;
		Label(w.bubble, "text", "");
		Btn(hud, "shop", wg, "ShopClick", "shop");
		w.miniFog = Add<MiniFog>(Node(hud, "minimap"), "miniFog");
		w.Shop_Popup = ShopPopup(hud, false);

		// the event popup; "take" and "bag" come first: the script finds them by name at any depth
		GameObject ev = w.worldEventPopUp = Node(hud, "worldEventPopUp", false);
		GameObject ec = Node(ev, "Child");
		Local(ec, "take", "take");
		GameObject bag = Btn(ec, "bag", wg, "buyBagBtnClick").gameObject;
		GameObject bg = Sprite2D(bag, "textbg").gameObject;
		Label(bg, "text", "");
		Label(Node(bg, "image"), "costNum", "5");
		Local(Node(ec, "Title"), "Text", "");
		Table(ec, "descriptions");
		Sprite2D(ec, "image");
		Table(ec, "buttons");

		GameObject cb = w.combatPopUp = Node(hud, "combatPopUp", false);
		GameObject cc = Node(cb, "Child");
		Local(Node(cc, "Title"), "Text", "");
		Table(cc, "descriptions");
		Table(cc, "buttons");
		GameObject battle = Node(cc, "battle");
		Fighter(battle, "wanderer", "wanderer");
		Local(Fighter(battle, "enemy", "enemy"), "name", "");

		GameObject bc = Node(w.BossClearPopup = Node(hud, "BossClearPopup", false), "Child");
		Sprite2D(bc, "BgAni");
		Label(bc, "Tilte", "");
		GameObject score = Node(bc, "Score");
		Local(score, "new", "new");
		Label(score, "score", "0");
		Label(bc, "clear", "");
		GameObject stars = Node(bc, "star");
		Sprite2D(stars, "star1", "star_on");
		Sprite2D(stars, "star2", "star_off");
		Sprite2D(stars, "star3", "star_off");
		Btn(bc, "map", wg, "bossClearBtnClick", "map");
		Btn(bc, "home", wg, "bossClearBtnClick", "home");

		GameObject rc = Node(w.revivePopup = Node(hud, "revivePopup", false), "Child");
		Label(rc, "GoldNum", "0");
		GameObject revive = Btn(rc, "revive", wg, "reviveBtnClick", "revive").gameObject;
		Label(Node(revive, "image"), "costNum", "3");
		Btn(rc, "give up", wg, "reviveBtnClick", "give up");

		w.FadeOut = Sprite2D(cam, "FadeOut").gameObject;
		w.FadeOut.SetActive(false);
		w.Mask_ani = Node(cam, "Mask_ani");
	}

	static GameObject Fighter(GameObject battle, string name, string image)
	{
		GameObject f = Node(battle, name);
		f.AddComponent<CharStatus>();
		GameObject hp = Add<HealthBar>(f, "HP").gameObject;
		Sprite2D(hp, "bar");
		Label(hp, "text", "");
		Sprite2D(f, "Image", image);
		Node(f, "stun", false);
		Effect(f, "attacked");
		foreach (KeyValuePair<string, weaponParam> wp in World.Weapons)
		{
			if (wp.Value.damage > 0f)
			{
				Effect(f, wp.Key);
			}
		}
		return f;
	}

	static void Effect(GameObject parent, string name)
	{
		GameObject e = Node(parent, name, false);
		e.AddComponent<ParticleSystem>();
		e.AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
	}

	// ---- prefabs ----
	static GameObject YesNo(string name, string key)
	{
		GameObject g = Node(null, name);
		g.AddComponent<UIPopup>();
		g.AddComponent<UIPanel>();
		GameObject c = Node(g, "Child");
		if (key == null)
		{
			Label(c, "Label", "");
		}
		else
		{
			Local(c, "Label", key);
		}
		Btn(c, "yes", g, "YesClick", "yes");
		Btn(c, "no", g, "NoClick", "no");
		return g;
	}

	static GameObject AchievementPopup()
	{
		GameObject g = Node(null, "achivementPopUp");
		g.AddComponent<UIPopup>();
		g.AddComponent<UIPanel>();
		GameObject c = Node(g, "Child");
		Local(c, "details", "");
		Btn(c, "ok", g, "YesClick", "ok");
		return g;
	}

	static GameObject LackOfCost()
	{
		GameObject g = Node(null, "lackofcost");
		g.AddComponent<UIPopup>();
		g.AddComponent<UIPanel>();
		GameObject c = Node(g, "Child");
		Sprite2D(c, "Bg");
		GameObject t = Table(c, "Table").gameObject;
		for (int i = 1; i <= 4; i++)
		{
			Label(Local(t, "good" + i, "").gameObject, "Num", "");
		}
		Btn(c, "okBtn", g, "NoClick", "ok");
		return g;
	}

	static GameObject EventButton<T>(string name) where T : SpongeBtn
	{
		T b = Button<T>(null, name, null, null, "", true);
		b.gameObject.AddComponent<UI2DSprite>();
		return b.gameObject;
	}

	static GameObject DropMenu()
	{
		GameObject g = Node(null, "dropMenu");
		g.AddComponent<UIPanel>();
		GameObject c = Node(g, "Child");
		GameObject title = Node(c, "Title");
		Btn(title, "CloseBtn", null, "PopUpDelete", "close");
		UIPanel sub = Add<UIPanel>(Node(c, "menu"), "SubPanel");
		sub.gameObject.AddComponent<UIScrollView>();
		Table(sub.gameObject, "Table");
		return g;
	}

	static Shop ShopPopup(GameObject parent, bool destroyOnClose)
	{
		GameObject g = Node(parent, "Shop_Popup", parent == null);
		g.AddComponent<UIPanel>();
		Shop shop = g.AddComponent<Shop>();
		shop.destroyOnClose = destroyOnClose;
		GameObject c = Node(g, "Child");
		Label(c, "GoldNum", "0");
		Btn(c, "close", g, "Close", "close");
		GameObject t = Table(c, "Table").gameObject;
		Table(t, "crystals");
		Table(t, "materials");
		return shop;
	}

	static GameObject TilePrefab()
	{
		GameObject g = Node(null, "Tile");
		g.AddComponent<UI2DSprite>();
		Tile tile = g.AddComponent<Tile>();
		tile.bubble = Label(g, "bubble", "");
		return g;
	}
}
