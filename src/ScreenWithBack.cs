/*
 * Adds a back action to a screen: an optional back button and the Escape key, which Unity also
 * raises for the Android back button, both call BackClicked.
 */
using UnityEngine;
using DorviLor;

public abstract class ScreenWithBack<StateData> : ScreenFadeable<StateData>
{
	public Button btnBack;
	
	protected abstract void BackClicked();
	
	protected bool hasBtnBack { get { return btnBack != null; } }
	
	protected virtual bool shouldHideBack { get { return false; } }
	
	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		
		if (hasBtnBack) RegisterButton(btnBack, BackClicked);
	}

	protected override void Opening()
	{
		base.Opening();
		
		if (hasBtnBack && shouldHideBack)
			TryHideButtonInAndroid(btnBack);
	}
	
	protected void TryHideButtonInAndroid(Button button)
	{
		button.Hide();
	}

	protected virtual void Update()
	{
		CheckBackButton();
	}
	
	// Detects if back button was pressed
	protected virtual void CheckBackButton()
	{
		// Escape is ignored during the tutorial, while the screen is not interactive, or while the
		// buttons manager is not listening.
		if (
			!ModelLocator.instance.tutorialManager.isDoingTutorial && 
			interactivityEnabled && 
			ModelLocator.instance.buttonsManager.canListenEvents && 
			Input.GetKeyUp(KeyCode.Escape))
		{
			BackClicked();
		}
	}
}
