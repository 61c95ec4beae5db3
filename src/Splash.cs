/*
 * Drives the title screen: it plays or skips the opening animation, starts the title music, and
 * routes the buttons wired to BtnClick through one switch on the clicked object's name.
 * Confirmation popups are spawned from one prefab and found later by their object names, so
 * Update's Escape handling depends on those names staying unchanged. The coupon and cloud save
 * features call GameManager.POST, and their callbacks parse the JSON reply, check its "code" field
 * for 200 and report messages through couponError. The export path shares the exportFailed flag
 * between its error callback and its final success callback.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
public class Splash : MonoBehaviour {
	
	public GameObject Reset_btn;
	public GameObject settingPopup;
	public GameObject tutorialpopup;
	public GameObject World;
	public GameObject Space;
	public GameObject DebugObject;
	public UILabel DebugText;
	public UILabel Launguagetext;
	public GameObject Mask_ani;
	public UI2DSprite tilteImage;
	public GameObject errorPopup;
	public GameObject remove_ad_popup;
	public GameObject remove_ad_btn;
	public Loading loading;

	/// <summary>
	/// Maps SystemLanguage-style names to the text shown in the settings popup; the Settings case
	/// indexes this by the current language's enum name, so each selectable language needs an entry
	/// here.
	/// </summary>
	Dictionary<string,string> languageNames = new Dictionary<string, string>{
		{"English","english"},
		{"Chinese","简体中文"},
		{"French","français"},
		{"German","deutsch"},
		{"Italian","italiano"},
		{"Japanese","日本語"},
		{"Korean","한국어"},
		{"Norwegian","norsk"},
		{"Polish","polski"},
		{"Portuguese","português"},
		{"Russian","русский"},
		{"Spanish","español"},
		{"Swedish","svenska"},
		{"Turkish","türkçe"},
		{"Ukrainian","українська"},
		{"Vietnamese","tiếng việt"},
		{"Hungarian","Magyar"},
		{"Indonesian","Bahasa Indonesia"},
	};
	
	public Sprite SoundOn;
	public Sprite SoundOff;
	public UI2DSprite music2DSprite;
	public UI2DSprite effect2DSprite;
	public UILabel GoldNum;
	public GameObject CouponTable;
	public UIInput codeInput;
	/// <summary>
	/// Set by exportError when an earlier export request fails, and read by wwwExportRecieved so
	/// the success message appears only when no request failed.
	/// </summary>
	bool exportFailed;
	void Awake(){
		Mask_ani.SetActive (true);
		// The "start" key marks a game already begun, so Reset is offered only once there is
		// progress to lose; Play uses the same key to pick the next scene.
		if (!GameManager.Instance.game.ContainsKey ("start")) {
			Reset_btn.SetActive (false);
		} else {
			Reset_btn.SetActive (true);
		}
		// Debug controls and the Map and Space shortcuts are visible only while debugMode is on.
		if (GameManager.Instance.debugMode) {
			DebugText.text = "On";
			DebugObject.SetActive (true);
			World.SetActive (true);
			Space.SetActive (true);
		} else {
			DebugObject.SetActive (false);
			World.SetActive (false);
			Space.SetActive (false);
		}
	}

	// Use this for initialization
	void Start () {
		// title_ani is kept on GameManager, so the full intro plays once and each later return to
		// this scene takes the else branch, which also shows an interstitial.
		if (!GameManager.Instance.title_ani) {
			// Timeline: the mask grows to 30x over 1.8 s and is then destroyed; at 0.8 s the title
			// fades in and bounces to full scale; at 1.3 s the mask's round sprite starts fading
			// out.
			HOTween.To(Mask_ani.transform,1.8f,new TweenParms().Prop("localScale",new Vector3(30,30,1)).Ease(EaseType.EaseInQuad).OnComplete(delegate {
				Destroy(Mask_ani);
			}));
			HOTween.To(tilteImage,0.8f,new TweenParms().Prop("alpha",1).Ease(EaseType.Linear).Delay(0.8f));
			UI2DSprite maskColor = Mask_ani.transform.Find("round").GetComponent<UI2DSprite>();
			HOTween.To(maskColor,0.8f,new TweenParms().Prop("alpha",0).Delay(1.3f));
			HOTween.To(tilteImage.transform,0.8f,new TweenParms().Prop("localScale",Vector3.one).Ease(EaseType.EaseOutBounce).Delay(0.8f));
			GameManager.Instance.title_ani  = true;
		}else {
			// Puts the title straight into the end state the tweens would reach.
			tilteImage.transform.localScale = Vector3.one;
			tilteImage.alpha = 1;
			Destroy(Mask_ani);
			GameManager.Instance.showInterstitial();
		}
		AudioClip music = Resources.Load("Sounds/title_end_bgm",typeof(AudioClip)) as AudioClip;
		GameManager.Instance.Bg_sound(music);
	}

	void OnDisable(){
		// The null check keeps this from throwing when no GameManager instance exists at the time
		// this is disabled.
		if(GameManager.Instance != null ){
			GameManager.Instance.BgAudio.Stop();
		}
	}
	
	/// <summary>
	/// Dispatches on the clicked object's name, so renaming a button in the scene leaves its case
	/// unreachable.
	/// </summary>
	public void BtnClick(GameObject obj){
		switch(obj.name){
		case "Play":{
				// Frees unused assets and forces a collection before the loading screen moves to
				// the next scene.
				Resources.UnloadUnusedAssets();
				GC.Collect();
				if (!GameManager.Instance.game.ContainsKey ("start")) {
					loading.NextScene = "Intro";
				} else {
					loading.NextScene = "Game";
				}
				loading.gameObject.SetActive(true);
				break;
			}
		case "Reset":
			GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
			g.name = "YesNoPopUp";
			g.transform.parent = transform;
			g.GetComponent<UIPanel> ().depth = 24;
			g.transform.localScale = Vector3.one;
			g.transform.localPosition = Vector3.zero;
			UIPopup p = g.GetComponent<UIPopup>();
			g.transform.Find ("Child/Label").GetComponent<UILabel> ().text = GameManager.Instance.getString ("restart the game?");
			// Keeps part of the progress across a reset: the current gold plus one per flag key
			// present, up to seven. Example: 10 gold with "outside" and "numkill" set gives 12,
			// which is added back after resetValue runs.
			p.OnYesCallback = delegate (GameObject gg){
				long gold = GameManager.Instance.getGame("goldnum");
				int num =0;
				if(GameManager.Instance.game.ContainsKey("outside")){
					num +=1;
				}
				if(GameManager.Instance.game.ContainsKey("productionking")){	
					num +=1;
				}
				if(GameManager.Instance.game.ContainsKey("conquerorking")){
					num +=1;	
				}
				if(GameManager.Instance.game.ContainsKey("failureking")){
					num +=1;
				}
				if(GameManager.Instance.game.ContainsKey("fightking")){
					num +=1;			
				}
				if(GameManager.Instance.game.ContainsKey("numkill")){
					num +=1;
				}
				if(GameManager.Instance.game.ContainsKey("seenWarning")){
					num +=1;
				}
				gold +=num;
					
				// Store values are copied before resetValue runs and saved under "previousstores"
				// afterwards; swapping the order would save the values left after the reset.
				Dictionary<string,float> previousStores = new Dictionary<string, float>(GameManager.Instance.stores);
				GameManager.Instance.resetValue ();
				EncryptedPlayerPrefs.SetString("previousstores",Json.Serialize(previousStores));
				if(gold>0){
					GameManager.Instance.addGame("goldnum",gold);
				}
				Application.LoadLevel("Title");
			};
			p.objectdestoy = true;
			break;
		case "World":
			Application.LoadLevel("Map");
			break;

		case "Space":
			Application.LoadLevel("Space");
			break;

		case "Debug":
			// Turning debug on also sets highstage to 20; turning it off leaves highstage as it
			// is.
			GameManager.Instance.debugMode = !GameManager.Instance.debugMode;
			if(GameManager.Instance.debugMode){
				GameManager.Instance.highstage = 20;
				DebugText.text = "On";
			}else {
				DebugText.text = "Off";
			}
			break;
		case "Settings":
			settingPopup.SetActive(true);
			GoldNum.text = GameManager.Instance.getGame("goldnum").ToString();
			UIPanel settingSubpanel =settingPopup.transform.Find("child/menu/SubPanel").GetComponent<UIPanel>();
			// The scroll panel's clip offset and position are reset to the same fixed values each
			// time the popup opens.
			settingSubpanel.clipOffset = new Vector2(0,-344);
			settingSubpanel.transform.localPosition =Vector3.zero;
			// Icons follow the saved flags: any value above 0 counts as on.
			if(GameManager.Instance.getGame("music")>0){
				music2DSprite.sprite2D = SoundOn;
			}else{
				music2DSprite.sprite2D = SoundOff;
			}
			if(GameManager.Instance.getGame("effect")>0){
				effect2DSprite.sprite2D = SoundOn;
			}else{
				effect2DSprite.sprite2D = SoundOff;
			}
			string languageName = GameManager.Instance.Launguage.ToString();
			// The enum name "Hugarian" is rewritten so it matches the "Hungarian" key in
			// languageNames; launguageSelect applies the same rewrite.
			if(languageName =="Hugarian"){
				languageName ="Hungarian";
			}
			
			Launguagetext.text = languageNames[languageName];
			// Reposition lays the table out again after the label text changes.
			settingSubpanel.transform.Find("Table").GetComponent<UITable>().Reposition();
			break;
		case "tutorial":
			tutorialpopup.SetActive(true);
			UIPanel tutorialSubpanel =tutorialpopup.transform.Find("child/menu/SubPanel").GetComponent<UIPanel>();
			tutorialSubpanel.clipOffset = new Vector2(0,-344);
			tutorialSubpanel.transform.localPosition =Vector3.zero;
			Transform perkLabels = tutorialSubpanel.transform.Find("Table/perks/child");
			// Each child's object name is both the localization key for the perk's title and the
			// key into PathTap.Perks for its description; the markup colors the title and shows
			// the description in white on the next line.
			foreach(Transform t in perkLabels){
				t.GetComponent<UILabel>().text = 
					string.Format("[db3311]{0} : \n[ffffff]{1}",GameManager.Instance.getString(t.gameObject.name), 
				              GameManager.Instance.getString(PathTap.Perks[t.gameObject.name]["desc"]));
			}
			UITable[] tables = perkLabels.GetComponentsInChildren<UITable>();
			foreach(UITable t in tables){
				t.Reposition();
			}
			break;
		case "shop":
			// The instance is named "Shop_Popup" and parented here because Update finds it with
			// transform.Find under this object to close it on Escape.
			GameObject shop = (GameObject)Instantiate(Resources.Load("Prefabs/Shop_Popup"));
			shop.name = "Shop_Popup";
			shop.transform.parent = transform;
			shop.transform.localPosition = new Vector3(0,0,-20);
			shop.transform.localScale = Vector3.one;
			break;
		case "achivement":
			// Achievement and leaderboard screens are requested through ToMobileNative with an
			// empty argument.
			GameManager.Instance.ToMobileNative("achievements",string.Empty);
			break;
		case "leaderboard":
			GameManager.Instance.ToMobileNative("leaderboards",string.Empty);
			break;
		case "MultiPlay":
			Application.LoadLevel("PvP");
			break;
		}
	}
	void settingInactive(){
		settingPopup.SetActive(false);
	}
	void tutorialInactive(){
		tutorialpopup.SetActive(false);
	}
	
	/// <summary>
	/// Handles the sound toggles in settings: the saved flag flips between 0 and 1 and the matching
	/// audio sources are muted to match, so the change applies at once.
	/// </summary>
	void OnClick(GameObject g) {
		if (g.name == "Music") {
			if (GameManager.Instance.getGame ("music") > 0) {
				GameManager.Instance.setGame ("music", 0);
				GameManager.Instance.BgAudio.mute = true;
				music2DSprite.sprite2D = SoundOff;
			} else {
				GameManager.Instance.setGame ("music", 1);
				GameManager.Instance.BgAudio.mute = false;
				music2DSprite.sprite2D = SoundOn;
			}
		} else if (g.name == "Effect") {
			if (GameManager.Instance.getGame ("effect") > 0) {
				GameManager.Instance.setGame ("effect", 0);
				for(int i = 0;i<GameManager.Instance.EffectAudios.Length;i++){
					GameManager.Instance.EffectAudios[i].mute = true;
				}
				effect2DSprite.sprite2D = SoundOff;
			} else {
				GameManager.Instance.setGame ("effect", 1);
				for(int i = 0;i<GameManager.Instance.EffectAudios.Length;i++){
					GameManager.Instance.EffectAudios[i].mute = false;
				}
				effect2DSprite.sprite2D = SoundOn;
			}
		}
	}
	void Update(){
		// Escape closes one thing per press in a fixed order: an open quit popup first, then the
		// error popup, a YesNoPopUp, settings, tutorial and shop; only when none is open does it
		// spawn the quit confirmation.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			GameObject quitPopup = GameObject.Find("quitPopUp");
			if(quitPopup ==null){
				if(errorPopup.activeInHierarchy){
					errorPopup.SetActive(false);
				}else if(GameObject.Find("YesNoPopUp")!=null){
					Destroy(GameObject.Find("YesNoPopUp"));	
				}else if(settingPopup.activeInHierarchy){
					settingPopup.SetActive(false);
				}else if(tutorialpopup.activeInHierarchy){
					tutorialpopup.SetActive(false);
				}else if(transform.Find("Shop_Popup")!=null){
					Destroy(transform.Find("Shop_Popup").gameObject);
				} else {
					GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
					g.name = "quitPopUp";
					// Setting parent keeps the world position, so the prefab's local position is
					// saved first and reapplied under the camera.
					Vector3 pos = g.transform.localPosition;
					g.transform.parent = Camera.main.transform;
					g.transform.localScale = Vector3.one;
					g.transform.localPosition = pos;
					UIPopup p = g.GetComponent<UIPopup>();
					g.transform.Find ("Child/Label").GetComponent<UILabel> ().text = GameManager.Instance.getString ("Do you want to quit the game?");
					p.OnYesCallback = delegate (GameObject dd){
						Application.Quit();
					};
					p.objectdestoy = true;
				}
			}else{
				Destroy(quitPopup);
			}
		}	
	}
	void launguageSelect(GameObject obj){
		// Scans SystemLanguage values 0 to 39 and compares each enum name, after the same
		// Hungarian rewrite, to the clicked object's name. If nothing matches, the current
		// language is kept but still saved and the scene reloads.
		for(int i=0;i< 40;i++){
			SystemLanguage language = (SystemLanguage)i;
			string str = language.ToString();
			if(str=="Hugarian"){
				str="Hungarian";
			}
			if(str == obj.transform.name ){
				GameManager.Instance.Launguage = language;
				break;
			}
			
		}
		GameManager.Instance.setGame("Launguage",(int)GameManager.Instance.Launguage);
		GameManager.Instance.lanuageInit();
		// Reloading Title rebuilds the screen after lanuageInit has run for the new language.
		Application.LoadLevel("Title");

	}

	
	public void twitterClick(GameObject g){
		
		// The "twitter" key makes the 1-gold reward and sound a one-time bonus; the page opens on
		// every click.
		if(!GameManager.Instance.game.ContainsKey("twitter")){
			GameManager.Instance.addGame("goldnum",1);
			GameManager.Instance.addGame("twitter",1);
			AudioClip effectSound = Resources.Load("Sounds/zem",typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(effectSound);
		}
		// The page opened is chosen by the current language: one for Korean, one for Japanese, one
		// for all others.
		if (GameManager.Instance.Launguage == SystemLanguage.Korean) {
			Application.OpenURL ("http://cafe.naver.com/examplestudio");
		} else if (GameManager.Instance.Launguage == SystemLanguage.Japanese) {
			Application.OpenURL ("https://twitter.com/Example_Studio");
		} else {
			Application.OpenURL("https://www.facebook.com/examplestudio");
		}
	}
	
	public void CouponClick(GameObject g){
		string code = g.transform.parent.Find("code").GetComponent<UIInput>().value;
		code = code.Trim();
		// Codes of five characters or fewer after trimming are ignored without any message.
		if(code.Length > 5){
			Dictionary<string,object> post = new Dictionary<string, object> ();
			post.Add("CouponCode",code);
			GameManager.Instance.POST ("https://" + GameManager.Instance.PlayfabTitleId + ".playfabapi.com/Client/RedeemCoupon", post, wwwRecieved,true,couponError); 
		}
	}
	void wwwRecieved(string text){
		Dictionary<string, object> result =Json.Deserialize(text) as Dictionary<string, object> ;
		// The JSON parser yields the numeric code as a long, which is narrowed to int.
		int code = (int)((long)result["code"]);
		if( code == 200){
			Dictionary<string, object> Data = result["data"] as Dictionary<string, object> ;
			List<System.Object> GrantedItems =  Data["GrantedItems"] as List<System.Object> ;
			// Only the first granted item is used; its id with the fixed prefix removed must parse
			// as a whole number, which becomes the gold added. Example: a remaining suffix of "50"
			// adds 50 gold.
			Dictionary<string, object> GrantedItem = GrantedItems[0] as Dictionary<string, object> ;
			string id = (string) GrantedItem["ItemId"];
			long gold = long.Parse(id.Replace("adarkdragon_",string.Empty));
			GameManager.Instance.addGame("goldnum",gold);
			AudioClip effectSound = Resources.Load("Sounds/zem",typeof(AudioClip)) as AudioClip;
			GameManager.Instance.Effect_sound(effectSound);
			
			GoldNum.text = GameManager.Instance.getGame("goldnum").ToString();
			// Refreshes the shown gold and clears the code input.
			codeInput.value  = string.Empty;
		}else{
			couponError((string)result["error"]);
		}
	}
	/// <summary>
	/// Serves as the general message popup: it also shows the export success text and the import
	/// error.
	/// </summary>
	void couponError(string text){
		errorPopup.SetActive(true);
		errorPopup.transform.Find("Child/text").GetComponent<UILabel>().text = text;
	}
	public void saveClick(GameObject g){
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
		popup.name = "YesNoPopUp";
		Vector3 pos = popup.transform.localPosition;
		popup.transform.parent = Camera.main.transform;
		popup.transform.localScale = Vector3.one;
		popup.transform.localPosition = pos;
		UIPopup p = popup.GetComponent<UIPopup>();
		// Only objects named "export" or "import" attach a Yes action; the popup is created for
		// any name.
		if(g.name == "export"){
			popup.transform.Find ("Child/Label").GetComponent<UILabel> ().text = GameManager.Instance.getString("export")+ "\r\n\r\n"+ GameManager.Instance.getString ("are you sure?");
			p.OnYesCallback = delegate (GameObject gg){
				StartCoroutine("saveDataToServer");
			};
		}else if(g.name == "import"){
			// The request body is empty; the reply carries the user data stored by an export.
			Dictionary<string,object> post = new Dictionary<string, object> ();
			popup.transform.Find ("Child/Label").GetComponent<UILabel> ().text = GameManager.Instance.getString("import")+ "\r\n\r\n"+  GameManager.Instance.getString ("are you sure?");
			p.OnYesCallback = delegate (GameObject gg){
				GameManager.Instance.POST("https://" + GameManager.Instance.PlayfabTitleId + ".playfabapi.com/Client/GetUserData",post,wwwImportRecieved,true,null); 
			};
		}
		p.objectdestoy = true;
	}
	IEnumerator saveDataToServer(){
		// Cleared at the start so a failure from an earlier export does not suppress this run's
		// success message.
		exportFailed = false;
		Dictionary<string,object> post = new Dictionary<string, object> ();
		Dictionary<string,object> Data = new Dictionary<string, object> ();
		// Nine save keys go in the first request, each falling back to "{}" when unset.
		Data.Add("game",EncryptedPlayerPrefs.GetString("game","{}"));
		Data.Add("stores",EncryptedPlayerPrefs.GetString("stores","{}"));
		Data.Add("stolen",EncryptedPlayerPrefs.GetString("stolen","{}"));
		Data.Add("buildings",EncryptedPlayerPrefs.GetString("buildings","{}"));
		Data.Add("perks",EncryptedPlayerPrefs.GetString("perks","{}"));
		Data.Add("workers",EncryptedPlayerPrefs.GetString("workers","{}"));
		Data.Add("character",EncryptedPlayerPrefs.GetString("character","{}"));
		Data.Add("outfit",EncryptedPlayerPrefs.GetString("outfit","{}"));
		Data.Add("pvpitems", EncryptedPlayerPrefs.GetString("pvpitems","{}"));
		
		post.Add("Data",Data);
		yield return GameManager.Instance.POST("https://" + GameManager.Instance.PlayfabTitleId + ".playfabapi.com/Client/UpdateUserData",post,null,true,exportError); 
		yield return new WaitForSeconds(0.01f);
		// Maps 1 to 20 are sent one request each, and only when the stored map text is longer than
		// 10 characters. Map 20 is always sent because only its response triggers the success
		// message, which shows only when no earlier request has failed.
		for(int i=1;i<21;i++){
			string mapdata = EncryptedPlayerPrefs.GetString("map"+i,"[]");
			if(mapdata.Length > 10 || i == 20){
				// post and Data are reused, so both are cleared before each map's pair of entries
				// is added.
				post.Clear();
				Data.Clear();
				Data.Add("map"+i,mapdata);
				Data.Add("mask"+i,EncryptedPlayerPrefs.GetString("mask"+i,"[]"));
				post.Add("Data",Data);
				if(i<20){
					yield return GameManager.Instance.POST("https://" + GameManager.Instance.PlayfabTitleId + ".playfabapi.com/Client/UpdateUserData",post,null,true,exportError); 
				}else{
					GameManager.Instance.POST("https://" + GameManager.Instance.PlayfabTitleId + ".playfabapi.com/Client/UpdateUserData",post,wwwExportRecieved,true,null); 
				}
				yield return new WaitForSeconds(0.01f);
			}
		}
	}
	void exportError(string text){
		// Only records the failure; whether a message appears is decided in wwwExportRecieved.
		exportFailed = true;
	}
	void wwwExportRecieved(string text){
		Dictionary<string, object> result =Json.Deserialize(text) as Dictionary<string, object> ;
		int code = (int)((long)result["code"]);
		// A non-200 final reply or any earlier failure shows nothing.
		if (code == 200 && !exportFailed) {
			couponError(GameManager.Instance.getString("save"));
		}
	}
	void wwwImportRecieved(string text){
		Dictionary<string, object> result =Json.Deserialize(text) as Dictionary<string, object> ;
		int code = (int)((long)result["code"]);
		// A non-200 reply leaves local data untouched and shows nothing.
		if (code == 200) {
			Dictionary<string, object> Data = result["data"] as Dictionary<string, object> ;
			Dictionary<string, object> values = Data["Data"] as Dictionary<string, object> ;
			// Replies with ten keys or fewer are rejected with the error message; an export writes
			// 9 base keys plus a map and mask pair for map 20 at least, so a full one has 11 or
			// more.
			if(values.Count > 10){
				// Each value is an object whose "Value" string is written back under the same key
				// it was exported with.
				foreach(KeyValuePair<string,object> rec in values){
					Dictionary<string,object> entry = rec.Value as Dictionary<string,object>;
					EncryptedPlayerPrefs.SetString(rec.Key,(string) entry["Value"]);
				}
				GameManager.Instance.getInitValue(false);
				Application.LoadLevel("Title");
			}else{
				couponError(GameManager.Instance.getString("error"));
			}
		}
	}
}
