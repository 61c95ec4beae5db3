/*
 * Paints a minimap texture with one pixel per tile from GameManager's map and mask lists.
 * Unexplored tiles stay black, explored tiles take a colour from their code, and the player's tile
 * is white. Draw rewrites every pixel and applies the texture each time. updateMiniFog is
 * therefore a full redraw, and it creates the texture first if Init never ran.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniFog : MonoBehaviour {

	public Texture2D miniMap;

	/// <summary>
	/// Exact codes are checked first, so "A" gets its own colour before the upper-case landmark
	/// rule.
	/// </summary>
	static readonly Dictionary<string, Color> terrain = new Dictionary<string, Color> {
		{ "A", new Color(1f, 0.8f, 0.2f) },
		{ "#", new Color(0.6f, 0.45f, 0.3f) },
		{ ";", new Color(0.1f, 0.45f, 0.15f) },
		{ ",", new Color(0.55f, 0.7f, 0.3f) },
		{ ".", new Color(0.75f, 0.7f, 0.5f) },
	};
	static readonly Color landmark = new Color(0.9f, 0.3f, 0.1f);
	static readonly Color visited = new Color(0.45f, 0.45f, 0.45f);
	static readonly Color ground = new Color(0.5f, 0.4f, 0.3f);

	public void Init() {
		miniMap = new Texture2D(World.MAP_WIDTH, World.MAP_HEIGHT);
		Draw();
	}

	public void updateMiniFog() {
		if (miniMap == null) {
			miniMap = new Texture2D(World.MAP_WIDTH, World.MAP_HEIGHT);
		}
		Draw();
	}

	void Draw() {
		List<object> map = GameManager.Instance.map;
		List<object> mask = GameManager.Instance.mask;
		for (int y = 0; y < World.MAP_HEIGHT; y++) {
			for (int x = 0; x < World.MAP_WIDTH; x++) {
				int i = x + y * World.MAP_WIDTH;
				Color c = Color.black;
				// The index checks keep a map or mask shorter than the grid from throwing. Tiles
				// past the end stay black, as does any mask entry that is not a boolean true.
				if (i < mask.Count && i < map.Count && mask[i] is bool && (bool)mask[i]) {
					c = TileColor((string)map[i]);
				}
				if (x == World.curPos.x && y == World.curPos.y) {
					c = Color.white;
				}
				// Flips the row so that map row 0 lands on the top row of the texture.
				miniMap.SetPixel(x, World.MAP_HEIGHT - 1 - y, c);
			}
		}
		miniMap.Apply(false);
	}

	static Color TileColor(string code) {
		if (terrain.ContainsKey(code)) {
			return terrain[code];
		}
		// A trailing "!" is checked before the letter rule, so a visited code shows grey.
		if (code.EndsWith("!")) {
			return visited;
		}
		// Any other single upper-case letter is drawn in the landmark colour; everything else
		// falls back to ground.
		if (code.Length == 1 && char.IsUpper(code[0])) {
			return landmark;
		}
		return ground;
	}
}
