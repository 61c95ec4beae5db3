/*
 * Keeps the game's saved state in one persistent singleton. Progress, stores, stolen goods,
 * buildings, perks, workers, character, outfit and PvP items each live in a string-keyed
 * dictionary, and each dictionary is saved as JSON through EncryptedPlayerPrefs under its own key.
 * Awake installs the encryption keys and loads every dictionary before anything else reads them.
 * Start then connects the Android activity bridge, ads and a device-ID login over HTTP. Native
 * code answers through FromNative with pipe-separated messages, and most mutators save their
 * dictionary at once and broadcast a message so views refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Holoville.HOTween;
using System;
using System.IO;
using System.Xml;
using System.Text;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Maps English source text to text in the current language. lanuageInit fills it and getString
    /// reads it; it stays empty when the language is English.
    /// </summary>
    Dictionary<string, string> translations = new Dictionary<string, string>();
    /// <summary>
    /// Languages accepted on first run, compared against SystemLanguage.ToString(); any other
    /// device language falls back to English.
    /// </summary>
    List<string> supportedLanguages = new List<string>() {"Chinese","French","German","Italian","Japanese","Korean","Norwegian","Polish","Portuguese","Russian","Spanish","Swedish","Turkish","Ukrainian","Vietnamese","Hungarian","Indonesian"};

    #region SYSTEM_MENTS
    /// <summary>
    /// Progress counters such as stages, audio flags, goldnum, population, language and win/loss;
    /// getGame reads a missing key as 0.
    /// </summary>
    public Dictionary<string, long> game = new Dictionary<string, long>();
    /// <summary>
    /// Resource amounts, kept as floats so fractional income can build up. addStore and addStoreM
    /// clamp each entry at 0 but never save it.
    /// </summary>
    public Dictionary<string, float> stores = new Dictionary<string, float>();
    /// <summary>
    /// Running totals of what addStolen removed from stores, recorded as positive amounts.
    /// </summary>
    public Dictionary<string, float> stolen = new Dictionary<string, float>();
    public Dictionary<string, long> buildings = new Dictionary<string, long>();
    public Dictionary<string, long> perks = new Dictionary<string, long>();
    public Dictionary<string, long> workers = new Dictionary<string, long>();
    public Dictionary<string, long> character = new Dictionary<string, long>();
    public Dictionary<string, long> outfit = new Dictionary<string, long>();
    public Dictionary<string, long> pvpitems = new Dictionary<string, long>();
    public List<object> map = new List<object>();
    public List<object> mask = new List<object>();
    public long currentstage = 0;
    public long highstage = 0;
    /// <summary>
    /// Price strings from the native "prices" message, one per PID entry in the same order; null
    /// until that message arrives.
    /// </summary>
    public List<string> priceList;
    /// <summary>
    /// A product's index in this array picks the gold amount FromNative grants for a BILLING
    /// message, and the array's length sets how many prices are read.
    /// </summary>
    public string[] PID = new string[] { "adarkdragon_10", "adarkdragon_32", "adarkdragon_55", "adarkdragon_180", "adarkdragon_700" };
    public string PlayfabTitleId = "<PLAYFAB_TITLE_ID>";
    /// <summary>
    /// Device ID sent by native code; while it is null, login uses
    /// SystemInfo.deviceUniqueIdentifier.
    /// </summary>
    string playerId;
    private static GameManager _instance = null;
    public static GameManager Instance
    {
        get
        {
            // Lazy singleton: reuses a GameManager already in the scene, else builds a persistent
            // GameObject to host one. Once OnApplicationQuit has set isShuttingDown it returns
            // null instead, so calls made during teardown do not spawn a new object.
            if (_instance == null)
            {
                if (isShuttingDown)
                {
                    return null;
                }
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
                if (_instance == null)
                {
                    GameObject obj = new GameObject("GameManager");
                    obj.transform.localScale = Vector3.one;
                    // DontDestroyOnLoad keeps the created manager across scene loads, and
                    // AddComponent runs Awake at once, which loads the saved state.
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<GameManager>();
                }
            }
            return _instance;
        }
    }
   #endregion

    /// <summary>
    /// Set in Start; until then ToMobileNative sends nothing, so native commands issued earlier are
    /// dropped.
    /// </summary>
    AndroidJavaObject curActivity;

    public string myname;
    public string player_char_name;
    public string SessionTicket;
    public AudioSource BgAudio;
    public AudioSource[] EffectAudios;
    AudioClip btnSound;

    public ActiveModule activeModule;

    public bool makeCooldown;
    public bool title_ani;
    public bool debugMode;
    public bool showCoupon;
    public SystemLanguage Launguage;

    public float light_progress;
    public float wood_progress;
    public float trap_progress;
    public float gold_progress;

    public long power;

    // Use this for initialization
    void Awake()
    {
        // The keys must be in place before getInitValue, because every load and save below goes
        // through EncryptedPlayerPrefs.
        EncryptedPlayerPrefs.keys = new string[5];
        EncryptedPlayerPrefs.keys[0] = "<PREFS_KEY_0>";
        EncryptedPlayerPrefs.keys[1] = "<PREFS_KEY_1>";
        EncryptedPlayerPrefs.keys[2] = "<PREFS_KEY_2>";
        EncryptedPlayerPrefs.keys[3] = "<PREFS_KEY_3>";
        EncryptedPlayerPrefs.keys[4] = "<PREFS_KEY_4>";
        // true also creates the audio sources; passing false skips that and relies on sources made
        // by an earlier call.
        getInitValue(true);

        HOTween.Init(true, true, true);
        // Tweens run on unscaled time, so TimerStart callbacks still fire while Time.timeScale is
        // 0, as it is when the achievement popup pauses the game.
        HOTween.defUpdateType = UpdateType.TimeScaleIndependentUpdate;

        light_progress = wood_progress = trap_progress = gold_progress = 1;
    }
    public void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Gets the current Unity Android activity through JNI; ToMobileNative calls its ToNative
        // method.
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        curActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        string key = "<GOOGLE_PLAY_LICENSE_KEY>";
        ToMobileNative("key", key);

        Advertisement.Initialize("<UNITY_ADS_GAME_ID>");

        // getString can translate here because Awake already ran lanuageInit through getInitValue.
        ToMobileNative("notification", getString("a dark dragon flies again."));

        // The first login uses the device identifier unless FromNative has already stored a
        // playerId; a later "playerId" message starts a second login with that ID.
        PlayfabLogIn();
    }
    /// <summary>
    /// Applies one round of worker income to stores. Each role in OutsideTap._INCOME is scaled by
    /// its headcount, and gatherers are whatever population is not assigned to a role. A role is
    /// paid only if none of its scaled deltas would take its store below zero, and all paid deltas
    /// are summed and applied together. Example: 3 workers with {wood:-5, meat:+2} and 10 wood
    /// gives 10 - 15 &lt; 0, so that role pays nothing.
    /// </summary>
    public void updateVillageIncome()
    {
        Dictionary<string, float> laterincome = new Dictionary<string, float>();
        
        foreach (string key in OutsideTap._INCOME.Keys)
        {
            long num = 0;

            if (key=="gatherer")
            {
                num = getNumGatherers();
            }
            else if(workers.ContainsKey(key))
            {
                num = workers[key];
            }

            if (num > 0)
            {
                bool canpay = true;
                Dictionary<string, float> payinfo = new Dictionary<string, float>();
                foreach (string item in OutsideTap._INCOME[key].Keys)
                {
                    // Each role is checked against the amount stored before this round, not after
                    // other roles' deltas; addStoreM later clamps any negative total to 0.
                    float itemnum = getStore(item);
                    if (itemnum + OutsideTap._INCOME[key][item] * num < 0)
                    {
                        canpay = false;
                    }
                    payinfo.Add(item, OutsideTap._INCOME[key][item] * num);
                }
                if (canpay)
                {
                    foreach (KeyValuePair<string, float> item in payinfo)
                    {
                        if (laterincome.ContainsKey(item.Key))
                        {
                            laterincome[item.Key] += item.Value;
                        }
                        else
                        {
                            laterincome.Add(item.Key, item.Value);
                        }
                    }
                }

            }

        }
        // Nothing is broadcast when no role paid, but stores are saved on every call.
        if (laterincome.Count>0)
        {
            addStoreM(laterincome);
        }
        

        EncryptedPlayerPrefs.SetString("stores", Json.Serialize(stores));
    }
    /// <summary>
    /// Population minus all assigned workers: population 10 with workers {hunter:3, trapper:2}
    /// gives 5. The result is not clamped, so it can be negative, and updateVillageIncome then pays
    /// no gatherers because it needs num &gt; 0.
    /// </summary>
    public long getNumGatherers()
    {
        long num = getGame("population");
        foreach (long count in workers.Values)
        {
            num -= count;
        }
        return num;
    }
    public delegate void ErrorFunc(string text);
    /// <summary>
    /// Logs in by device ID with CreateAccount set, so an unknown ID gets a new account, and the
    /// reply goes to wwwLoginRecieved. It is sent without the session header because no ticket
    /// exists yet.
    /// </summary>
    private void PlayfabLogIn()
    {

        Dictionary<string, object> post = new Dictionary<string, object>();
        post["TitleId"] = PlayfabTitleId;

        post["CreateAccount"] = true;
        if (playerId!=null)
        {
            post["AndroidDeviceId"] = playerId;
            POST("https://"+ PlayfabTitleId+ ".playfabapi.com/Client/LoginWithAndroidDeviceID", post, wwwLoginRecieved, false);
        }
        else
        {
            post["AndroidDeviceId"] = SystemInfo.deviceUniqueIdentifier;
            POST("https://" + PlayfabTitleId + ".playfabapi.com/Client/LoginWithAndroidDeviceID", post, wwwLoginRecieved, false);
        }
          
    }
    /// <summary>
    /// Reloads every state dictionary from its JSON in EncryptedPlayerPrefs, replacing what is in
    /// memory; a missing key reads as "{}" and gives an empty dictionary. The parser returns whole
    /// numbers as long and fractions as double, which is why some loops check the type.
    /// </summary>
    public void getInitValue(bool realInit)
    {
        Dictionary<string, object> deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("game", "{}")) as Dictionary<string, object>;
        game.Clear();
        foreach (string key in deserializedData.Keys)
        {
            // game, buildings, perks, workers and character are unboxed straight to long, so they
            // must hold whole numbers; a double value fails the cast.
            game.Add(key, (long)deserializedData[key]);
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("stores", "{}")) as Dictionary<string, object>;
        stores.Clear();
        foreach (string key in deserializedData.Keys)
        {
            if (deserializedData[key] is long)
            {
                stores.Add(key, (long)deserializedData[key]);
            }
            else
            {
                // Fractional store amounts come back as double and are narrowed to float.
                stores.Add(key, (float)(double)deserializedData[key]);
            }
        }
        
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("stolen", "{}")) as Dictionary<string, object>;
        stolen.Clear();
        foreach (string key in deserializedData.Keys)
        {
            if (deserializedData[key] is long)
            {
                stolen.Add(key, (long)deserializedData[key]);
            }
            else
            {
                stolen.Add(key, (float)(double)deserializedData[key]);
            }
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("buildings", "{}")) as Dictionary<string, object>;
        buildings.Clear();
        foreach (string key in deserializedData.Keys)
        {
            buildings.Add(key, (long)deserializedData[key]);
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("perks", "{}")) as Dictionary<string, object>;
        perks.Clear();
        foreach (string key in deserializedData.Keys)
        {
            perks.Add(key, (long)deserializedData[key]);
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("workers", "{}")) as Dictionary<string, object>;
        workers.Clear();
        foreach (string key in deserializedData.Keys)
        {
            workers.Add(key, (long)deserializedData[key]);
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("character", "{}")) as Dictionary<string, object>;
        character.Clear();
        foreach (string key in deserializedData.Keys)
        {
            character.Add(key, (long)deserializedData[key]);
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("outfit", "{}")) as Dictionary<string, object>;
        outfit.Clear();
        foreach (string key in deserializedData.Keys)
        {
            if (deserializedData[key] is long)
            {
                outfit.Add(key, (long)deserializedData[key]);
            }
            else
            {
                // Fractional outfit values are truncated toward zero, so 2.7 loads as 2.
                outfit.Add(key, (long)(double)deserializedData[key]);
            }
        }
        deserializedData = Json.Deserialize(EncryptedPlayerPrefs.GetString("pvpitems", "{}")) as Dictionary<string, object>;
        pvpitems.Clear();
        foreach (string key in deserializedData.Keys)
        {
            if (deserializedData[key] is long)
            {
                pvpitems.Add(key, (long)deserializedData[key]);
            }
            else
            {
                pvpitems.Add(key, (long)(double)deserializedData[key]);
            }
        }

        // A save with no "music" entry is treated as a new game and seeded with the starting
        // stage, both audio flags and starting gold.
        if (!game.ContainsKey("music"))
        {
            game.Add("currentstage", 1);
            game.Add("highstage", 1);
            game.Add("music", 1);
            game.Add("effect", 1);
            game.Add("goldnum", 7777777);
        }

        // On first run picks the device language if it is in supportedLanguages, else English, and
        // saves its enum value so later launches keep that choice.
        if (!game.ContainsKey("Launguage"))
        {

            if (supportedLanguages.Contains(Application.systemLanguage.ToString()))
            {
                Launguage = Application.systemLanguage;
            }
            else
            {
                Launguage = SystemLanguage.English;
            }
            game.Add("Launguage", (int)Launguage);
        }
        // Read back from game so a saved choice wins over the device language.
        Launguage = (SystemLanguage)getGame("Launguage");
        currentstage = getGame("currentstage");
        // Debug mode sets highstage to 20 in memory only; the saved value is left as it is.
        if (debugMode)
        {
            highstage = 20;
        }
        else
        {
            highstage = getGame("highstage");
        }
        // Audio sources are built only on a real init; with false, the muting below needs BgAudio
        // and EffectAudios to exist already.
        if (realInit)
        {
            BgAudio = gameObject.AddComponent<AudioSource>();
            BgAudio.loop = true;
            // Five effect channels let up to five effect clips overlap; Effect_sound uses the
            // first idle one.
            EffectAudios = new AudioSource[5];
            for (int i = 0; i < EffectAudios.Length; i++)
            {
                GameObject g = new GameObject("EffectAudio");
                g.transform.parent = gameObject.transform;
                EffectAudios[i] = g.AddComponent<AudioSource>();
            }
            btnSound = Resources.Load("Sounds/button", typeof(AudioClip)) as AudioClip;
        }
        // music and effect are stored as 1/0 flags, and any positive value unmutes.
        if (getGame("music") > 0)
        {
            BgAudio.mute = false;
        }
        else
        {
            BgAudio.mute = true;
        }
        if (getGame("effect") > 0)
        {
            for (int i = 0; i < EffectAudios.Length; i++)
            {
                EffectAudios[i].mute = false;
            }
        }
        else
        {
            for (int i = 0; i < EffectAudios.Length; i++)
            {
                EffectAudios[i].mute = true;
            }
        }
        // Translations are rebuilt last, once Launguage is settled.
        lanuageInit();
        title_ani = false;
    }
    /// <summary>
    /// Wipes all saved progress: each dictionary is cleared and its pref key set to "{}", then game
    /// is reseeded like a new save but with zero gold and the current language kept. The reseeded
    /// game values stay in memory until the next addGame or setGame writes them. It needs the audio
    /// sources from a real init.
    /// </summary>
    public void resetValue()
    {
        game.Clear();
        EncryptedPlayerPrefs.SetString("game", "{}");
        stores.Clear();
        EncryptedPlayerPrefs.SetString("stores", "{}");
        stolen.Clear();
        EncryptedPlayerPrefs.SetString("stolen", "{}");
        buildings.Clear();
        EncryptedPlayerPrefs.SetString("buildings", "{}");
        perks.Clear();
        EncryptedPlayerPrefs.SetString("perks", "{}");
        workers.Clear();
        EncryptedPlayerPrefs.SetString("workers", "{}");
        character.Clear();
        EncryptedPlayerPrefs.SetString("character", "{}");
        outfit.Clear();
        EncryptedPlayerPrefs.SetString("outfit", "{}");
        pvpitems.Clear();
        EncryptedPlayerPrefs.SetString("pvpitems", "{}");

        game.Add("currentstage", 1);
        game.Add("highstage", 1);
        game.Add("music", 1);
        game.Add("effect", 1);
        game.Add("goldnum", 0);
        game.Add("Launguage", (int)Launguage);

        currentstage = getGame("currentstage");
        highstage = getGame("highstage");
        BgAudio.mute = false;
        title_ani = false;
        for (int i = 0; i < EffectAudios.Length; i++)
        {
            EffectAudios[i].mute = false;
        }
        // Sets keys map1 through map20 and mask1 through mask20 to empty JSON arrays.
        for (int i = 1; i < 21; i++)
        {
            EncryptedPlayerPrefs.SetString("map" + i.ToString(), "[]");
            EncryptedPlayerPrefs.SetString("mask" + i.ToString(), "[]");
        }
        activeModule = ActiveModule.Room;

        light_progress = wood_progress = trap_progress = gold_progress = 1;

    }

    /// <summary>
    /// Receives the body of a successful HTTP response; see WaitForRequest.
    /// </summary>
    public delegate void wwwTextReceiver(string text);

    /// <summary>
    /// A missing key reads as 0, as in every get accessor here.
    /// </summary>
    public long getCharacter(string item)
    {
        if (character.ContainsKey(item))
        {
            return character[item];
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Adds to the entry, or creates it, then saves the whole character dictionary. There is no
    /// clamp, so negative totals are kept.
    /// </summary>
    public void addCharacter(string item, long _value)
    {
        if (character.ContainsKey(item))
        {
            character[item] += _value;
        }
        else
        {
            character.Add(item, _value);
        }
        EncryptedPlayerPrefs.SetString("character", Json.Serialize(character));
    }
    public long getBuilding(string item)
    {

        if (buildings.ContainsKey(item))
        {
            return buildings[item];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Saves buildings and tells the village store views to refresh.
    /// </summary>
    public void addBuilding(string item, long _value)
    {
        if (buildings.ContainsKey(item))
        {
            buildings[item] += _value;
        }
        else
        {
            buildings.Add(item, _value);
        }
        EncryptedPlayerPrefs.SetString("buildings", Json.Serialize(buildings));
        SpongeUtils.BroadcastAll("updateStoresView", "village");
    }

    /// <summary>
    /// Counts are not clamped, so a negative delta can take a role below zero and raise
    /// getNumGatherers by that amount.
    /// </summary>
    public void addWoker(string worker, long _value)
    {
        if (workers.ContainsKey(worker))
        {
            workers[worker] += _value;
        }
        else
        {
            workers.Add(worker, _value);
        }
        EncryptedPlayerPrefs.SetString("workers", Json.Serialize(workers));
        SpongeUtils.BroadcastAll("updateWorkersBroadCast");
    }
    /// <summary>
    /// Adds a delta and, when the key is population, clamps it at 0 and refreshes the worker and
    /// village views, then saves. Unlike setGame it also calls PlayerPrefs.Save.
    /// </summary>
    public void addGame(string item, long _value)
    {
        if (game.ContainsKey(item))
        {
            game[item] += _value;
        }
        else
        {
            game.Add(item, _value);
        }
        if (item == "population")
        {
            if (game[item] < 0)
            {
                game[item] = 0;
            }
            SpongeUtils.BroadcastAll("updateWorkersBroadCast");
            SpongeUtils.BroadcastAll("updateStoresView", "village");
        }
        EncryptedPlayerPrefs.SetString("game", Json.Serialize(game));
        PlayerPrefs.Save();

    }
    /// <summary>
    /// Overwrites the value instead of adding to it; the same population clamp and broadcasts
    /// apply.
    /// </summary>
    public void setGame(string item, long _value)
    {
        if (game.ContainsKey(item))
        {
            game[item] = _value;
        }
        else
        {
            game.Add(item, _value);
        }
        if (item == "population")
        {
            if (game[item] < 0)
            {
                game[item] = 0;
            }
            SpongeUtils.BroadcastAll("updateWorkersBroadCast");
            SpongeUtils.BroadcastAll("updateStoresView", "village");
        }
        EncryptedPlayerPrefs.SetString("game", Json.Serialize(game));
    }
    /// <summary>
    /// Clamps at 0 but neither saves nor broadcasts; callers must save stores themselves, as
    /// updateVillageIncome does.
    /// </summary>
    public void addStore(string item, float _value)
    {
        if (stores.ContainsKey(item))
        {
            stores[item] += _value;
        }
        else
        {
            stores.Add(item, _value);
        }
        if (stores[item] < 0)
        {
            stores[item] = 0;
        }
    }
    /// <summary>
    /// Batch form of addStore with the same clamp; broadcasts once for the whole batch but does not
    /// save.
    /// </summary>
    public void addStoreM(Dictionary<string, float> list)
    {

        foreach (KeyValuePair<string, float> keyPair in list)
        {
            if (stores.ContainsKey(keyPair.Key))
            {
                stores[keyPair.Key] += keyPair.Value;
            }
            else
            {
                stores.Add(keyPair.Key, keyPair.Value);
            }
            if (stores[keyPair.Key] < 0)
            {
                stores[keyPair.Key] = 0;
            }
        }
        SpongeUtils.BroadcastAll("updateStoresView", "stores");
    }
    /// <summary>
    /// Each call raises the perk's level by one. The notify text comes from PathTap.Perks and is
    /// localized before it is broadcast.
    /// </summary>
    public void addPerk(string item)
    {
        if (perks.ContainsKey(item))
        {
            perks[item]++;
        }
        else
        {
            perks.Add(item, 1);
        }
        SpongeUtils.BroadcastAll("updateStoresView", "perks");
        SpongeUtils.BroadcastAll("notify", getString(PathTap.Perks[item]["notify"]));
        EncryptedPlayerPrefs.SetString("perks", Json.Serialize(perks));
    }
    /// <summary>
    /// Applies negative deltas to stores and records the loss in stolen. If the store covers the
    /// loss it is applied in full; otherwise only what is there is recorded and the store drops to
    /// 0. Example: store 8 and delta -10 add 8 to stolen and leave 0, while store 15 leaves 5 and
    /// adds 10. Resources missing from stores are skipped, and stores is not saved here.
    /// </summary>
    public void addStolen(Dictionary<string, float> taken)
    {
        foreach (KeyValuePair<string, float> item in taken)
        {
            if (stores.ContainsKey(item.Key))
            {
                float curstore = stores[item.Key];
                // -item.Value is the amount taken, since the deltas are negative.
                if (curstore >= -item.Value)
                {
                    stores[item.Key] = curstore + item.Value;
                    if (stolen.ContainsKey(item.Key))
                    {
                        stolen[item.Key] -= item.Value;
                    }
                    else
                    {
                        stolen.Add(item.Key, -item.Value);
                    }
                }
                else
                {
                    if (stolen.ContainsKey(item.Key))
                    {
                        stolen[item.Key] += curstore;
                    }
                    else
                    {
                        stolen.Add(item.Key, curstore);
                    }
                    stores[item.Key] = 0;
                }
            }
        }
        EncryptedPlayerPrefs.SetString("stolen", Json.Serialize(stolen));
    }
    public float getStore(string item)
    {

        if (stores.ContainsKey(item))
        {
            return stores[item];
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Clamps at 0. Pass save false to make several changes and save once afterwards.
    /// </summary>
    public void addOutfit(string item, long _value, bool save = true)
    {
        if (outfit.ContainsKey(item))
        {
            outfit[item] += _value;
        }
        else
        {
            outfit.Add(item, _value);
        }
        if (outfit[item] < 0)
        {
            outfit[item] = 0;
        }
        if (save)
        {
            EncryptedPlayerPrefs.SetString("outfit", Json.Serialize(outfit));
        }
    }
    public long getOutfit(string item)
    {
        if (outfit.ContainsKey(item))
        {
            return outfit[item];
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Same clamp and optional save as addOutfit, applied to pvpitems.
    /// </summary>
    public void addPvpitems(string item, long _value, bool save = true)
    {
        if (pvpitems.ContainsKey(item))
        {
            pvpitems[item] += _value;
        }
        else
        {
            pvpitems.Add(item, _value);
        }
        if (pvpitems[item] < 0)
        {
            pvpitems[item] = 0;
        }
        if (save)
        {
            EncryptedPlayerPrefs.SetString("pvpitems", Json.Serialize(pvpitems));
        }
    }
    public long getPvpitems(string item)
    {
        if (pvpitems.ContainsKey(item))
        {
            return pvpitems[item];
        }
        else
        {
            return 0;
        }
    }
    public long getPerk(string item)
    {
        if (perks.ContainsKey(item))
        {
            return perks[item];
        }
        else
        {
            return 0;
        }
    }
    public long getGame(string item)
    {
        if (game.ContainsKey(item))
        {
            return game[item];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Builds translations from the Text/localization resource. Each XML element carries an English
    /// attribute plus one attribute per language, and each element that has the current language's
    /// attribute becomes an English-to-translation pair. For English the map stays empty.
    /// </summary>
    public void lanuageInit()
    {
        translations.Clear();
        if (Launguage != SystemLanguage.English)
        {
            string languageName = Launguage.ToString();
            if (languageName == "Hugarian")
            {
                languageName = "Hungarian";
            }

            string internalDataPath = "Text/localization";

            TextAsset tAsset = (TextAsset)Resources.Load(internalDataPath, typeof(TextAsset));
            XmlTextReader textReader = new XmlTextReader(new StringReader(tAsset.text));
            // With no resolver, the reader fetches no external DTDs or entities.
            textReader.XmlResolver = null;
            while (textReader.Read())
            {
                if (textReader.NodeType == XmlNodeType.Element)
                {

                    string content = textReader.GetAttribute(languageName);
                    if (content != null)
                    {
                        // Dictionary.Add throws on a repeat, so each English text may appear only
                        // once, and each translated element needs an English attribute.
                        translations.Add(textReader.GetAttribute("English"), content);
                    }

                }
            }
        }
    }
    /// <summary>
    /// Returns the English text when no translation exists, so untranslated strings show in English
    /// rather than blank.
    /// </summary>
    public string getString(string en)
    {
        if (Launguage == SystemLanguage.English || !translations.ContainsKey(en))
        {
            return en;
        }
        else
        {
            return translations[en];
        }
    }

    /// <summary>
    /// Set on quit so Instance stops building a new manager.
    /// </summary>
    private static bool isShuttingDown = false;
    void OnApplicationQuit()
    {
        isShuttingDown = true;
    }
    /// <summary>
    /// Toggles the rating popup: it is created under the main camera if absent, else the existing
    /// one is destroyed. Accepting adds to "rating" in game and sends the native "rating" command.
    /// </summary>
    public void showRatingPopup()
    {
        GameObject ratingPanel = GameObject.Find("ratingPopUp");
        if (ratingPanel == null)
        {
            GameObject t = (GameObject)Instantiate(Resources.Load("Prefabs/ratingPopUp"));
            t.name = "ratingPopUp";
            // Local position is saved and restored because reparenting under the camera keeps the
            // world position and changes localPosition; scale is reset to 1.
            Vector3 v = t.transform.localPosition;
            t.transform.parent = Camera.main.transform;
            t.transform.localScale = Vector3.one;
            t.transform.localPosition = v;
            UIPopup popup = t.GetComponent<UIPopup>();
            popup.OnYesCallback = delegate (GameObject g)
            {
                addGame("rating", 1);
                ToMobileNative("rating", string.Empty);
            };
            
            popup.objectdestoy = true;
        }
        else
        {
            Destroy(ratingPanel);
        }
    }

    /// <summary>
    /// Waits 3 seconds through TimerStart, then shows the popup with the details text and plays a
    /// sound. With pause true, Time.timeScale is set to 0 until Yes is pressed, which restores it
    /// and grants 123 gold. The delay runs on unscaled time, so it is not affected by an earlier
    /// pause.
    /// </summary>
    public void showAchievmentPopup(string details, bool pause = false)
    {
        TimerStart(3f,delegate {
            if (pause)
            {
                Time.timeScale = 0;
            }
            GameObject t = (GameObject)Instantiate(Resources.Load("Prefabs/achivementPopUp"));
            t.name = "achivementPopUp";
            Vector3 v = t.transform.localPosition;
            t.transform.parent = Camera.main.transform;
            t.transform.localScale = Vector3.one;
            t.transform.localPosition = v;
            UIPopup popup = t.GetComponent<UIPopup>();
            popup.objectdestoy = true;
            popup.OnYesCallback = delegate (GameObject g)
            {
                Time.timeScale = 1.0f;
                addGame("goldnum", 123);
            };
            Transform message = t.transform.Find("Child/details");
            message.GetComponent<LocalText>().changeText(details);
            AudioClip curAudio = Resources.Load("Sounds/new", typeof(AudioClip)) as AudioClip;
            Effect_sound(curAudio);
        });

    }
    public void Bg_sound(AudioClip _clip)
    {
        BgAudio.Stop();
        BgAudio.clip = _clip;
        BgAudio.Play();
    }
    public void Btn_sound()
    {
        Effect_sound(btnSound);
    }
    /// <summary>
    /// Plays on the first idle channel; if all five are busy, the clip is not played.
    /// </summary>
    public void Effect_sound(AudioClip _clip)
    {
        for (int i = 0; i < EffectAudios.Length; i++)
        {
            if (!EffectAudios[i].isPlaying)
            {
                EffectAudios[i].clip = _clip;
                EffectAudios[i].Play();
                break;
            }
        }
    }
    public void Effect_soundStop()
    {
        for (int i = 0; i < EffectAudios.Length; i++)
        {
            EffectAudios[i].Stop();
        }
    }
    /// <summary>
    /// Calls ToNative on the Android activity with a command and a value; nothing is sent while
    /// curActivity is null.
    /// </summary>
    public void ToMobileNative(string Command, string value)
    {
        if (curActivity != null)
        {
            curActivity.Call("ToNative", Command, value);
        }
    }
    /// <summary>
    /// Receives native messages formatted as command|args. Commands either change state or pass the
    /// raw message to listeners, and unknown commands are ignored. Cases that read values[1] need
    /// at least one argument.
    /// </summary>
    public void FromNative(string strMsg)
    {
        string[] values = strMsg.Split(new Char[] { '|' });
       
        switch (values[0])
        {
            case "BILLING":
                if (values[1] != "error")
                {
                    // Finds the purchased product's index in PID, and that index picks the gold
                    // amount; index 2, for example, grants 55. An unknown ID grants nothing but
                    // still broadcasts ok.
                    int _location = -1;
                    for (int i=0;i<PID.Length;i++)
                    {
                        if (values[1].Equals(PID[i]))
                        {
                            _location = i;
                            break;
                        }
                    }
                    switch (_location)
                    {
                        case 0:
                            addGame("goldnum", 10);
                            break;
                        case 1:
                            addGame("goldnum", 32);
                            break;
                        case 2:
                            addGame("goldnum", 55);
                            break;
                        case 3:
                            addGame("goldnum", 180);
                            break;
                        case 4:
                            addGame("goldnum", 700);
                            break;
                        default:
                            break;
                    }
                    SpongeUtils.BroadcastAll("updateInAppGold", "ok");
                }
                else
                {
                    Debug.Log("BILLING error");
                    SpongeUtils.BroadcastAll("updateInAppGold", "error");
                }
                break;
            case "room":
                if (values[1] == "giveup" || values[1] == "left" || values[1] == "cancel" || values[1] == "error" || values[1] == "Disconnected")
                {
                    SpongeUtils.BroadcastAll("leftroom");
                }
                break;
            // Answers the opponent with our name, character, win/loss record and maximum health as
            // one pipe-joined string.
            case "me":

                myname = values[1];

                long win = getGame("win");
                long loss = getGame("loss");
                float MaxHp = World.getMaxHealth();

                ToMobileNative("opposite", myname + "|" + player_char_name + "|" + win.ToString() + "|" + loss.ToString() + "|" + MaxHp.ToString());


                break;
            case "opposite":
                SpongeUtils.BroadcastAll("readyFight", strMsg);
                break;
            case "attack":
                SpongeUtils.BroadcastAll("pvpEenemyAttack", strMsg);
                break;
            case "pvphp":
                SpongeUtils.BroadcastAll("pvpSetHp", strMsg);
                break;
            case "giveup":
                SpongeUtils.BroadcastAll("leftroom");
                break;
            case "playerId":
                // Only the first playerId is accepted, and it starts a new login with that ID.
                if (playerId == null)
                {
                    playerId = values[1];
                    PlayfabLogIn();
                }

                break;

            case "prices":
                // Expects one price per PID entry right after the command, in PID order; a message
                // with fewer fields throws an index exception.
                priceList = new List<string>();
                    for (int i=0;i< PID.Length;i++)
                    {
                    priceList.Add(values[i + 1]);
                }
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Tweens localPosition to its current value, which changes nothing, purely as a timer:
    /// OnComplete runs the callback after duration seconds. Because defUpdateType is time-scale
    /// independent, the timer also runs while the game is paused.
    /// </summary>
    public void TimerStart(float duration, System.Action callback)
    {
        HOTween.To(transform, duration,
                                    new TweenParms()
                                    .Prop("localPosition", transform.localPosition)
                                    .OnComplete(() =>
                                    {
                                        callback.Invoke();
                                    })
                                    );
    }

    /// <summary>
    /// Sends JSON by POST and hands the request to WaitForRequest. With no network it returns null
    /// without sending, so no callback ever fires. auth adds the session ticket header, which needs
    /// a completed login.
    /// </summary>
    public WWW POST(string url, Dictionary<string, object> post, wwwTextReceiver _wwwTextReceiver, bool auth, ErrorFunc func = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return null;
        }

        string text = Json.Serialize(post);

        Dictionary<string, string> headerValue = new Dictionary<string, string>();
        headerValue.Add("Content-Type", "application/json");

        if (auth)
        {
            headerValue.Add("X-Authentication", SessionTicket);
        }



        WWW www = new WWW(url, Encoding.UTF8.GetBytes(text), headerValue);
        StartCoroutine(WaitForRequest(www, _wwwTextReceiver, func));
        return www;
    }

    /// <summary>
    /// Same as POST, except that it always sends a secret key header instead of the session ticket.
    /// </summary>
    public WWW POSTSecret(string url, Dictionary<string, object> post, wwwTextReceiver _wwwTextReceiver, ErrorFunc func = null)
    {

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return null;
        }

        string text = Json.Serialize(post);

        Dictionary<string, string> headerValue = new Dictionary<string, string>();
        headerValue.Add("Content-Type", "application/json");
        headerValue.Add("X-SecretKey", "<PLAYFAB_SECRET_KEY>");


        WWW www = new WWW(url, Encoding.UTF8.GetBytes(text), headerValue);
        StartCoroutine(WaitForRequest(www, _wwwTextReceiver, func));
        return www;
    }
    /// <summary>
    /// Waits for the request, then passes the text to the receiver on success or calls the error
    /// callback with "Error" on failure; either callback may be null.
    /// </summary>
    public IEnumerator WaitForRequest(WWW www, wwwTextReceiver _wwwTextReceiver, ErrorFunc func)
    {
        yield return www;

        if (www.error == null)
        {
            if (_wwwTextReceiver != null)
            {
                _wwwTextReceiver(www.text);
            }

        }
        else
        {
            if (func != null)
            {
                func("Error");
            }
        }
    }
    /// <summary>
    /// Expects a JSON object with an integer code and, when code is 200, data.SessionTicket. Stores
    /// the ticket for authenticated POSTs and passes it to native code.
    /// </summary>
    private void wwwLoginRecieved(string text)
    {
        Dictionary<string, object> data = Json.Deserialize(text) as Dictionary<string, object>;

        int code = (int)(long)data["code"];

        if (code == 200)
        {
            Dictionary<string, object> _data = data["data"] as Dictionary<string, object>;
            SessionTicket = (string)_data["SessionTicket"];

            ToMobileNative("SessionTicket", SessionTicket);
        }
    }
    /// <summary>
    /// On a 200 reply reads data.Data.coupon; the string "1" sets showCoupon, anything else clears
    /// it.
    /// </summary>
    private void wwwCouponStatus(string text)
    {
        Dictionary<string, object> data = Json.Deserialize(text) as Dictionary<string, object>;

        int code = (int)(long)data["code"];

        if (code == 200)
        {
            Dictionary<string, object> _data = data["data"] as Dictionary<string, object>;
            Dictionary<string, object> userData = _data["Data"] as Dictionary<string, object>;

            string status = (string)userData["coupon"];
            if(status == "1")
            {
                showCoupon = true;
            }else
            {
                showCoupon = false;
            }

        }
    }
    /// <summary>
    /// The first screenshot grants 666 gold and sets the screenshot flag. The screen is then
    /// captured to screenshot.png in persistentDataPath and shared through native code as
    /// path&amp;&amp;caption.
    /// </summary>
    public void Screenshot()
    {

        if (!game.ContainsKey("screenshot"))
        {
            addGame("goldnum", 666);
            addGame("screenshot", 1);
            AudioClip curAudio = Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip;
            Effect_sound(curAudio);
        }
        string documentsPath = Path.Combine(Application.persistentDataPath, "screenshot.png");
        Application.CaptureScreenshot("screenshot.png");
        // Japanese uses a fixed caption; every other language gets a localized English one.
        if(Launguage== SystemLanguage.Japanese)
        {
            ToMobileNative("share", documentsPath + "&&【ダークドラゴン】 不思議なドラゴンと君の物語がまた1ページ。");
        }else
        {
            ToMobileNative("share", documentsPath + "&&[A Dark Dragon] "+ getString("After finding the Dragon Mika, you must escape the island."));
        }

    }
    public void showInterstitial()
    {

    }

}
