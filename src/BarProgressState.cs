/*
 * Four progress-bar states, split into complete and incomplete pairs, from zero.
 */
using UnityEngine;

public enum BarProgressState: int
{
	COMPLETE_INIT,
	COMPLETE_BAR,
	INCOMPLETE_BAR,
	INCOMPLETE_FINAL
}
