/*
 * Shows a prompt to buy boosters and logs a metric with the user's client level when it opens and
 * when its shop button is tapped. Tapping the button sets the state's goShop flag and closes the
 * screen. The flag is read as the screen goes off state, so the crowns purchase screen opens only
 * after this one has left. Back closes without setting the flag.
 */
using DorviLor;
using ConfigCommons.Serialization;
using UnityEngine;

public class BoosterOportunity : ScreenWithBack<BoosterOportunityState>
{
	private const string METRIC_OPEN = "estimulos.openBuyBooster";
	private const string METRIC_CLICK = "estimulos.clickBuyBooster";
	
	public Button btnGoShop;

	public AudioClip soundIn;
	public AudioClip soundOut;
	
	private ModelLocator loc { get { return ModelLocator.instance; } }

	protected override void BackClicked()
	{
		Close();
	}
	
	public override void Reset()
	{}

	protected override void Opening()
	{
		base.Opening();
		CallMetric(METRIC_OPEN);
	}

	private void CallMetric(string eventName)
	{
		loc.MetricEvent(eventName, new object[] {"clientLvl", loc.UserInfo.ClientLevel});
	}

	protected override BoosterOportunityState GetNewStateData()
	{
		return new BoosterOportunityState();
	}

	protected override void DoInAnimation()
	{
		base.DoInAnimation();
		if(soundIn != null)
		{
			_audioManager.Play(soundIn);
		}
	}

	protected override void DoOutAnimation()
	{
		base.DoOutAnimation();
		if(soundOut != null)
		{
			_audioManager.Play(soundOut);
		}
	}

	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);
	}
	
	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnGoShop, GoShop);
	}

	private void GoShop()
	{
		CallMetric(METRIC_CLICK);
		// This is set before Close so that GoOffState sees it. A fresh state from GetNewStateData
		// starts false, so backing out never opens the shop.
		stateData.goShop = true;
		Close();
	}
	
	protected override void GoOffState()
	{
		if(stateData.goShop)
		{
			ShopScreen.OpenCrownsPurchase("EstimuloPerdio", null);
		}
		base.GoOffState();
	}
}
