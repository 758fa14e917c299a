/*
 * Pairs a potion with a count, used for item tiles and slots.
 */
using UnityEngine;

public class UserPotion {
	public Potion Potion;
	public int Quantity;

	public UserPotion(){}
}
