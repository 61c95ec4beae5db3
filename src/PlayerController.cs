/*
 * Moves the player one tile per arrow-key press on the world map, once LateInit has armed it. A
 * move is dropped if it would leave the grid or if canMove objects. Otherwise it updates
 * World.curPos, lights the new area, refreshes the tiles, recentres the camera and calls doSpace.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	public WorldScene world;
	/// <summary>
	/// Stays false until LateInit, so key presses before setup are ignored.
	/// </summary>
	bool armed;

	// Called by WorldScene once the map, tiles and camera are ready.
	public void LateInit() {
		armed = true;
	}

	void Update() {
		if (!armed) {
			return;
		}
		int dx = 0, dy = 0;
		// The else-if chain takes only one key per frame, with up checked first. Rows count
		// downward, so the down arrow adds 1 to y.
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			dy = -1;
		} else if (Input.GetKeyDown(KeyCode.DownArrow)) {
			dy = 1;
		} else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			dx = -1;
		} else if (Input.GetKeyDown(KeyCode.RightArrow)) {
			dx = 1;
		} else {
			return;
		}
		int nx = World.curPos.x + dx;
		int ny = World.curPos.y + dy;
		if (!canMove() || nx < 0 || ny < 0 || nx >= World.MAP_WIDTH || ny >= World.MAP_HEIGHT) {
			return;
		}
		World.curPos = new IVector2(nx, ny);
		world.lightMap(nx, ny);
		world.updateTile();
		// Centres the camera on the tile. With 31 tiles of 64 units, tile (15,15) gives x = 960 -
		// 960 + 32 = 32 and y = -960 + 960 - 32 = -32.
		world.cameraT.localPosition = new Vector3(nx * World.TILE_SIZE - (World.MAP_WIDTH / 2) * World.TILE_SIZE + World.TILE_SIZE * 0.5f, ny * -World.TILE_SIZE + (World.MAP_HEIGHT / 2) * World.TILE_SIZE - World.TILE_SIZE * 0.5f, 0f);
		world.doSpace();
	}

	// No move while an event, a fight or any popup is open, or after death.
	bool canMove() {
		// GameObject.Find only returns active objects, so each named popup blocks movement while
		// it exists and is active.
		return world.activeEvent() == null && !world.dead
			&& !world.worldEventPopUp.activeInHierarchy && !world.combatPopUp.activeInHierarchy
			&& !world.revivePopup.activeInHierarchy && !world.BossClearPopup.activeInHierarchy
			&& !world.Shop_Popup.gameObject.activeInHierarchy
			&& GameObject.Find("YesNoPopUp") == null && GameObject.Find("gotoPreviousPopUp") == null;
	}
}
