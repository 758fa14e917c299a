/*
 * Visual states of a location, including the WINNING and UNLOCKING transitions.
 */
using UnityEngine;

public enum LocationGraphicState: int{
	NOTSET,
	UNLOCKED,
	LOCKED,
	WON,
	WINNING,
    UNLOCKING
}
