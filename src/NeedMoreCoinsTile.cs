/*
 * A tile screen type with an empty state class; Reset does nothing.
 */
using UnityEngine;
using Native;
using DorviLor;

public class NeedMoreCoinsTile : ScreenBase<NeedMoreCoinsTileState>
{
	public override void Reset()
	{
	}

}

public class NeedMoreCoinsTileState
{
	
}
