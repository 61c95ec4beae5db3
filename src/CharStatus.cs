/*
 * Holds a character's current and maximum health and its stunned state.
 */
using UnityEngine;

public class CharStatus : MonoBehaviour {

	public float hp;
	public float maxHp;
	public bool stunned;
}
