using UnityEngine;

public class HealthBar : MonoBehaviour {

	public float fillAmount = 1f;
	UIWidget bar;
	int fullWidth;

	public void Init() {
		fillAmount = 1f;
		Apply();
	}

	void Update() {
		Apply();
	}

	// The child "bar" keeps its first width as the full one and shrinks with fillAmount.
	void Apply() {
		fillAmount = float.IsNaN(fillAmount) ? 0f : Mathf.Clamp01(fillAmount);
		if (bar == null) {
			Transform t = transform.Find("bar");
			bar = t != null ? t.GetComponent<UIWidget>() : null;
			if (bar == null) {
				return;
			}
			fullWidth = bar.width;
		}
		bar.width = Mathf.RoundToInt(fullWidth * fillAmount);
	}
}
