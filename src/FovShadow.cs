/*
 * Keeps a black overlay texture with one pixel per map tile, which starts fully opaque. Lit tiles
 * turn transparent and tiles seen before turn half dark. LightFov and DarkFov only set pixels, so
 * they show once FoVmap.Apply is called.
 */
using UnityEngine;

public class FovShadow : MonoBehaviour {

	public Texture2D FoVmap;

	// One pixel per tile; texture rows run bottom-up, map rows top-down.
	public void Init() {
		FoVmap = new Texture2D(World.MAP_WIDTH, World.MAP_HEIGHT);
		for (int x = 0; x < World.MAP_WIDTH; x++) {
			for (int y = 0; y < World.MAP_HEIGHT; y++) {
				SetShade(x, y, 1f);
			}
		}
		FoVmap.Apply(false);
	}

	public void LightFov(int x, int y) {
		SetShade(x, y, 0f);
	}

	public void DarkFov(int x, int y) {
		SetShade(x, y, 0.5f);
	}

	void SetShade(int x, int y, float alpha) {
		Color c = Color.black;
		c.a = alpha;
		FoVmap.SetPixel(x, World.MAP_HEIGHT - 1 - y, c);
	}
}
