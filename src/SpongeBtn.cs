/*
 * A base button that, unless disabled, plays the click sound and sends message to target with its
 * own GameObject as the argument. Subclasses override OnClick and UpdateLook, while Send and
 * SetAlpha are shared.
 */
using UnityEngine;

public class SpongeBtn : MonoBehaviour {

	public GameObject target;
	public string message;
	public bool disable;

	// NGUI sends OnClick to the clicked object.
	public virtual void OnClick() {
		if (disable) {
			return;
		}
		GameManager.Instance.Btn_sound();
		Send();
	}

	protected void Send() {
		// Without a target or message, a click only plays the sound.
		if (target != null && !string.IsNullOrEmpty(message)) {
			target.SendMessage(message, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void setDisable(bool value) {
		disable = value;
		UpdateLook();
	}

	/// <summary>
	/// Half alpha on the UI2DSprite marks a disabled button.
	/// </summary>
	protected virtual void UpdateLook() {
		SetAlpha(disable ? 0.5f : 1f);
	}

	protected void SetAlpha(float alpha) {
		UI2DSprite sprite = GetComponent<UI2DSprite>();
		if (sprite != null) {
			sprite.alpha = alpha;
		}
	}
}
