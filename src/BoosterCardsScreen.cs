/*
 * Declares a screen on the shared ScreenBase type, with an empty state class and a Reset that does
 * nothing.
 */
using Commons;
using DorviLor;
using P31.ResponseCodes;
using P31;
using Native;
using UnityEngine;


public class BoosterCardsScreen : ScreenBase<BoosterCardsScreenState>
{
	#region implemented abstract members of ScreenBase
	
	public override void Reset ()
	{
	}

	
	#endregion
}

public class BoosterCardsScreenState
{
	
}
