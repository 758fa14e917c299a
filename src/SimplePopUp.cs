/*
 * A popup with no state; Back closes it and Reset does nothing.
 */
using UnityEngine;

public class SimplePopUp : PopUpScreen<SimplePopUp.ScreenState>
{
	public class ScreenState { }
	
	public override void Reset()
	{

	}
	
	protected override void BackClicked()
	{
		Close();
	}
}
