/*
 * Keeps three sprite fields set from outside and loads building and enemy sprites by name from
 * Resources, giving null when none loads.
 */
using UnityEngine;

public class WorldImage : MonoBehaviour {

	public Sprite walkImage;
	public Sprite runaway_mystery;
	public Sprite faildyeti;

	public Sprite getbuildingImage(string scene) {
		return Resources.Load("Images/" + scene, typeof(Sprite)) as Sprite;
	}

	public static Sprite getEnemyImage(string enemy) {
		return Resources.Load("Enemies/" + enemy, typeof(Sprite)) as Sprite;
	}
}
