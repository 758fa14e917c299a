/*
 * Prompts the user to connect to Facebook. The caller supplies the open and click metric names and
 * the connect callback through FbOpportunityData. ReadingParameters copies those into state,
 * Opening logs the open event, and the connect button logs the click event and closes. The
 * callback runs from GoOffState after closing, unless back was pressed, because back clears it
 * first.
 */
using System;
using ConfigCommons;
using DorviLor;
using UnityEngine;

public class FbOpportunity : ScreenWithBack<FbOpportunityState>
{
	public const string METRIC_OPEN_PVP = "estimulos.openFbConnectPvP";
	public const string METRIC_CLICK_PVP = "estimulos.clickFbConnectPvP";
	public const string METRIC_OPEN_REGION_MAP = "estimulos.openFbConnectRegionMap";
	public const string METRIC_CLICK_REGION_MAP = "estimulos.clickFbConnectRegionMap";

	public Button btnFacebook;

	public AudioClip soundIn;
	public AudioClip soundOut;

	protected override FbOpportunityState GetNewStateData()
	{
		return new FbOpportunityState();
	}
	
	protected override void Opening()
	{
		base.Opening();
		CallMetric(stateData.metricOpenEvent);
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

	protected override void GoOffState()
	{
		if(stateData.connectAction != null)
		{
			// The callback is handed to appTimerManager.Wait with a 0.1 ms delay instead of being
			// invoked inline.
			ModelLocator.instance.appTimerManager.Wait(TimeSpan.FromMilliseconds(0.1), stateData.connectAction);
		}

		base.GoOffState();
	}

	protected override void ReadingParameters(object parameters)
	{
		base.ReadingParameters(parameters);
		// Parameters must be an FbOpportunityData; any other type makes the cast throw.
		var p = (FbOpportunityData) parameters;
		stateData.connectAction = p.connectAction;
		stateData.metricOpenEvent = p.metricOpenEvent;
		stateData.metricClickEvent = p.metricClickEvent;
	}

	public override void Reset(){}

	protected override void BackClicked()
	{
		// Clearing the callback here is what keeps GoOffState from connecting when the user backs
		// out.
		stateData.connectAction = null;
		Close();
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
		RegisterButton(btnFacebook, Connect);
	}

	private void Connect()
	{
		CallMetric(stateData.metricClickEvent);
		Close();
	}

	private void CallMetric(string eventName)
	{
		loc.MetricEvent(eventName, new object[] {"clientLvl", loc.UserInfo.ClientLevel});
	}
	
	private ModelLocator loc { get { return ModelLocator.instance; } }
}
