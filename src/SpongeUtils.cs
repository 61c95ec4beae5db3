using UnityEngine;
using System.Collections.Generic;

public static class SpongeUtils {

	public static void BroadcastAll(string method) {
		BroadcastAll(method, null);
	}

	// Sends the message to every active root object of the scene (DontDestroyOnLoad ones too) and their children.
	public static void BroadcastAll(string method, object value) {
		foreach (GameObject root in SceneRoots()) {
			if (root != null && root.activeInHierarchy) {
				root.BroadcastMessage(method, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	static List<GameObject> SceneRoots() {
		List<GameObject> roots = new List<GameObject>();
		HashSet<GameObject> seen = new HashSet<GameObject>();
		foreach (Object o in Object.FindObjectsOfType(typeof(Transform))) {
			GameObject root = ((Transform)o).root.gameObject;
			if (seen.Add(root)) {
				roots.Add(root);
			}
		}
		return roots;
	}

	// Children leave the parent at once (so tables refill in the same frame) and are destroyed at the end of the frame.
	public static void DestroyAllChild(Transform t) {
		List<Transform> children = new List<Transform>();
		foreach (Transform child in t) {
			children.Add(child);
		}
		foreach (Transform child in children) {
			child.gameObject.SetActive(false);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	public static GameObject getChildGameObject(Transform t, string name) {
		foreach (Transform child in t) {
			if (child.name == name) {
				return child.gameObject;
			}
			GameObject found = getChildGameObject(child, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}
