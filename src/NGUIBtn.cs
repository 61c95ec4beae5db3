/*
 * A SpongeBtn that carries counts and a Buttons definition for event choices.
 */
using UnityEngine;

public class NGUIBtn : SpongeBtn {

	public int numLeft;
	public long num;
	public Buttons eventBtn;
}
