/*
 * A button that plays a sound on click, starts its own cooldown and forwards the click as a
 * message. When weaponButton is set, it also puts every sibling weapon button under the same
 * parent on cooldown. Update counts the cooldown down each frame and restores full opacity when it
 * ends. clearCooldown resets the whole weapon group at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoolingBtn : SpongeBtn {

	public float cooltime;
	public Dictionary<string, long> cost;
	public AudioClip btn_sound;
	public bool weaponButton;

	/// <summary>
	/// Seconds left before the button takes clicks again; zero means ready.
	/// </summary>
	float remaining;

	public bool cooling {
		get { return remaining > 0f; }
	}

	public override void OnClick() {
		if (disable || cooling) {
			return;
		}
		if (btn_sound != null) {
			GameManager.Instance.Effect_sound(btn_sound);
		} else {
			GameManager.Instance.Btn_sound();
		}
		startCooldown(cooltime);
		// One attack at a time: every other weapon waits for this one too.
		foreach (CoolingBtn other in WeaponSiblings()) {
			// Siblings get this button's cooltime, not their own.
			other.startCooldown(cooltime);
		}
		Send();
	}

	void startCooldown(float seconds) {
		// Max keeps a longer running cooldown: a sibling with 3 s left that receives a 2 s start
		// still waits 3 s.
		remaining = Mathf.Max(remaining, seconds);
		UpdateLook();
	}

	public void clearCooldown() {
		remaining = 0f;
		UpdateLook();
		foreach (CoolingBtn other in WeaponSiblings()) {
			other.remaining = 0f;
			other.UpdateLook();
		}
	}

	List<CoolingBtn> WeaponSiblings() {
		List<CoolingBtn> list = new List<CoolingBtn>();
		// Buttons that are not weapon buttons, or that have no parent, have no group.
		if (!weaponButton || transform.parent == null) {
			return list;
		}
		foreach (Transform t in transform.parent) {
			CoolingBtn other = t.GetComponent<CoolingBtn>();
			if (other != null && other != this && other.weaponButton) {
				list.Add(other);
			}
		}
		return list;
	}

	protected override void UpdateLook() {
		SetAlpha(disable || cooling ? 0.5f : 1f);
	}

	void Update() {
		if (remaining > 0f) {
			remaining -= Time.deltaTime;
			if (remaining <= 0f) {
				// Clamps the last frame's overshoot, so cooling reads false and the look refreshes
				// once.
				remaining = 0f;
				UpdateLook();
			}
		}
	}
}
