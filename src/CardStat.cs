/*
 * Card stats that can be referred to: Attack and HP, from zero.
 */
using UnityEngine;

public enum CardStat: int{
	Attack,
	HP
}
