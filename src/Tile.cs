using UnityEngine;

public class Tile : MonoBehaviour {

	public UILabel bubble;

	// A visited landmark ends with "!" and keeps the landmark's image.
	public void setImage(string code, int x, int y) {
		UI2DSprite sprite = GetComponent<UI2DSprite>();
		sprite.sprite2D = Resources.Load("Tiles/" + code.TrimEnd('!'), typeof(Sprite)) as Sprite;
		name = "tile_" + x + "_" + y;
	}
}
