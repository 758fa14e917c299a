/*
 * A pop-up that sends the player to the game's Google Play store listing when the update button is
 * tapped. The other overrides only defer to the base screen or do nothing, so a back press has no
 * effect here.
 */
using UnityEngine;
using System.Collections.Generic;
using Native;
using Commons;

public class ForceUpdate : PopUpScreen<ForceUpdate.ScreenState>
{

	public DorviLor.Button btnUpdate;
	
	public override void Initialize()
	{
		base.Initialize();
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override void Reset()
	{
	}
	
	protected override void BackClicked()
	{
	}
	
	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);
	}
	
	protected override ScreenState GetNewStateData()
	{
		return new ScreenState();
	}
	
	protected override void Opening()
	{
		base.Opening();
	}
	
	private void CallMetric(string eventName)
	{
	}
	
	protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
	{
		base.FillDynamicTextsParameters(target);
	}	
	
	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		
		// The update button is registered after the base buttons and runs GoToForceUpdate.
		RegisterButton(btnUpdate, GoToForceUpdate);
	}
	
	private void GoToForceUpdate()
	{
		string storelink = string.Empty;
		
		
		// The store address is the Play Store details page with the game config's Android package
		// prefix as its id, so this prefix alone decides which listing opens.
		storelink = "https://play.google.com/store/apps/details?id="+Commons.ConfigFactory.Instance.GetGameConfig.GetAndroidPackagePrefix();
		
		Application.OpenURL(storelink);
	}
	
	public class ScreenState
	{
	}

	public class ScreenData
	{
	}
	
}
