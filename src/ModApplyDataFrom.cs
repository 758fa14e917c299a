/*
 * Where applied data comes from: NONE, POTION or SPECIAL_MOVE, from zero.
 */
using UnityEngine;

public enum ModApplyDataFrom : int {
	NONE,
	POTION,
	SPECIAL_MOVE,
}
