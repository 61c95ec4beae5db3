/*
 * Component whose enable and disable hooks are both empty.
 */
using UnityEngine;

public class ADMobBanner : MonoBehaviour {

	void OnEnable(){
	}
	void OnDisable(){
	}
}
