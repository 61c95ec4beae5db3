/*
 * Loads the named scene as soon as this object is enabled, if a name is set.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	public string NextScene;

	void OnEnable() {
		if (!string.IsNullOrEmpty(NextScene)) {
			Application.LoadLevel(NextScene);
		}
	}
}
