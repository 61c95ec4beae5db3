/*
 * Runs the crystal shop popup. Each enable rebuilds two tables of buttons: one row per product id
 * with its price, and one row per material pack. It then orders the tables and shows the gold
 * count. Each row sends BuyCrystal or BuyMaterial to this object with itself as the argument, and
 * the row's name is the product id or item. Materials are paid from the "goldnum" game value. They
 * go to the carried outfit in the World module and to the village stores otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop : MonoBehaviour {

	public bool destroyOnClose;

	// Materials for crystals: price in crystals and the amount one purchase gives.
	public static Dictionary<string, long> prices = new Dictionary<string, long> { { "cured meat", 1 }, { "medicine", 2 } };
	public static Dictionary<string, long> packs = new Dictionary<string, long> { { "cured meat", 5 }, { "medicine", 1 } };

	/// <summary>
	/// Backing field only; the property setter also reorders the tables, so assign through
	/// MaterialFirst.
	/// </summary>
	bool materialFirst;

	public bool MaterialFirst {
		get { return materialFirst; }
		set {
			materialFirst = value;
			// Moving one table to the first sibling puts it first once the parent table
			// repositions.
			transform.Find(value ? "Child/Table/materials" : "Child/Table/crystals").SetAsFirstSibling();
			transform.Find("Child/Table").GetComponent<UITable>().Reposition();
		}
	}

	void OnEnable() {
		// Rebuilds with the current order, so reopening keeps whichever table was put first.
		Init(MaterialFirst);
	}

	public void Init(bool materialFirst) {
		UITable crystals = transform.Find("Child/Table/crystals").GetComponent<UITable>();
		// DestroyAllChild detaches the old rows at once, so only the new rows are children when
		// the table repositions.
		SpongeUtils.DestroyAllChild(crystals.transform);
		string[] pid = GameManager.Instance.PID;
		List<string> priceList = GameManager.Instance.priceList;
		for (int i = 0; i < pid.Length; i++) {
			// Shows the product id with its fixed prefix removed, followed by the localized word
			// for crystals.
			string text = pid[i].Replace("adarkdragon_", string.Empty) + " " + GameManager.Instance.getString("crystals");
			// Prices are optional: a missing or shorter price list leaves the later rows without a
			// price.
			if (priceList != null && i < priceList.Count) {
				text += "  " + priceList[i];
			}
			AddRow(crystals, pid[i], "BuyCrystal", text);
		}
		crystals.Reposition();
		UITable materials = transform.Find("Child/Table/materials").GetComponent<UITable>();
		SpongeUtils.DestroyAllChild(materials.transform);
		foreach (string item in prices.Keys) {
			AddRow(materials, item, "BuyMaterial", GameManager.Instance.getString(item) + " x" + packs[item] + "  " + prices[item] + " " + GameManager.Instance.getString("crystals"));
		}
		materials.Reposition();
		MaterialFirst = materialFirst;
		updateGold();
	}

	void AddRow(UITable table, string rowName, string msg, string text) {
		// Each row is an eventBtn prefab instance whose NGUIBtn sends msg to this shop. The row's
		// name is how the handler knows what was bought.
		GameObject row = (GameObject)Instantiate(Resources.Load("Prefabs/eventBtn"));
		row.name = rowName;
		row.transform.parent = table.transform;
		row.transform.localScale = Vector3.one;
		row.transform.localPosition = Vector3.zero;
		NGUIBtn btn = row.GetComponent<NGUIBtn>();
		btn.target = gameObject;
		btn.message = msg;
		row.transform.Find("Label").GetComponent<UILabel>().text = text;
	}

	void updateGold() {
		transform.Find("Child/GoldNum").GetComponent<UILabel>().text = GameManager.Instance.getGame("goldnum").ToString();
	}

	// The Android side answers through GameManager.FromNative, which broadcasts updateInAppGold.
	void BuyCrystal(GameObject g) {
		// Passes the product id to native billing; the gold label changes only when
		// updateInAppGold arrives.
		GameManager.Instance.ToMobileNative("billing", g.name);
	}

	void updateInAppGold(string result) {
		updateGold();
	}

	void BuyMaterial(GameObject g) {
		string item = g.name;
		// Material rows are named only from the keys of prices, so this lookup finds them.
		long price = prices[item];
		// With too little gold nothing changes and no sound plays.
		if (GameManager.Instance.getGame("goldnum") < price) {
			return;
		}
		GameManager.Instance.addGame("goldnum", -price);
		// Example: cured meat costs 1 crystal and gives 5. The 5 go to the outfit with a supplies
		// refresh, or otherwise to the stores, which are saved at once.
		if (GameManager.Instance.activeModule == ActiveModule.World) {
			GameManager.Instance.addOutfit(item, packs[item]);
			SpongeUtils.BroadcastAll("updateSupplies");
		} else {
			GameManager.Instance.addStore(item, packs[item]);
			EncryptedPlayerPrefs.SetString("stores", Json.Serialize(GameManager.Instance.stores));
		}
		GameManager.Instance.Effect_sound(Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip);
		updateGold();
	}

	void Close(GameObject g) {
		// destroyOnClose chooses between destroying the popup and hiding it for reuse.
		if (destroyOnClose) {
			Destroy(gameObject);
		} else {
			gameObject.SetActive(false);
		}
	}
}
