using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LocalText : MonoBehaviour {

	public string english;

	void Start() {
		if (!string.IsNullOrEmpty(english)) {
			changeText(english);
		}
	}

	// Keeps the English key and shows its text in the current language.
	public void changeText(string key) {
		english = key;
		GetComponent<UILabel>().text = GameManager.Instance.getString(key);
	}
}
