/*
 * A yes/no popup. YesClick runs the optional callback before closing, and objectdestoy chooses
 * destroying over hiding.
 */
using UnityEngine;

public class UIPopup : MonoBehaviour {

	public System.Action<GameObject> OnYesCallback;
	public bool objectdestoy;

	public void YesClick(GameObject g) {
		if (OnYesCallback != null) {
			OnYesCallback(g);
		}
		Close();
	}

	public void NoClick(GameObject g) {
		Close();
	}

	void Close() {
		if (objectdestoy) {
			Destroy(gameObject);
		} else {
			gameObject.SetActive(false);
		}
	}
}
