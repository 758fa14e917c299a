/*
 * A screen type with an empty state class; Reset does nothing.
 */
using UnityEngine;
using DorviLor;


public class NeedMoreCoinsScreen : ScreenBase<NeedMoreCoinsScreenState>
{
	public override void Reset()
	{
	}
}

public class NeedMoreCoinsScreenState
{
	
}
