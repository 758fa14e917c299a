/*
 * Pop-up shown when the player has no potions. Opening sends a metric, and optional sounds play on
 * the in and out animations. The caller passes a noPotionAction in a PotionOpportunityData.
 * GoOffState runs that action after a short timer wait unless Buy cleared it. Back and NoBuy only
 * close, so the action still runs on those paths.
 */
using UnityEngine;
using DorviLor;

using System;

public class PotionOpportunity : ScreenWithBack<PotionOpportunityState>
{
    private const string METRIC_OPEN = "estimulos.openNoPotions";
    private const string METRIC_CLICK = "estimulos.clickBuyPotions";

    public DorviLor.Button btnBuy;
    public DorviLor.Button btnNoBuy;
    public AudioClip soundIn;
    public AudioClip soundOut;

    private ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }

    #region Override

    public override void Reset()
    {
    }

    protected override void Opening()
    {
        base.Opening();
        CallMetric(METRIC_OPEN);
    }

    private void CallMetric(string eventName)
    {
        loc.MetricEvent(eventName, new object[] { "clientLvl", loc.UserInfo.ClientLevel });
    }

    protected override PotionOpportunityState GetNewStateData()
    {
        return new PotionOpportunityState();
    }

    protected override void BackClicked()
    {
        Close();
    }

    protected override void GoOffState()
    {
        if (stateData.noPotionAction != null)
        {
            // The action is deferred through the app timer with a 0.1 ms wait instead of being
            // called directly.
            ModelLocator.instance.appTimerManager.Wait(TimeSpan.FromMilliseconds(0.1), stateData.noPotionAction);
        }
        base.GoOffState();
    }

    protected override void DoInAnimation()
    {
        base.DoInAnimation();

        if (soundIn != null)
        {
            _audioManager.Play(soundIn);
        }
    }

    protected override void DoOutAnimation()
    {
        base.DoOutAnimation();

        if (soundOut != null)
        {
            _audioManager.Play(soundOut);
        }
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        // The cast throws if the parameters are not a PotionOpportunityData.
        PotionOpportunityData data = (PotionOpportunityData) parameters;
        stateData.noPotionAction = data.noPotionAction;
    }

    #endregion Override

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnBuy, Buy);
        RegisterButton(btnNoBuy, NoBuy);
    }

    private void Buy()
    {
        CallMetric(METRIC_CLICK);
        // Clearing the action here is what makes GoOffState skip it after a purchase.
        stateData.noPotionAction = null;
        Close();
    }

    private void NoBuy()
    {
        Close();
    }
}

public class PotionOpportunityData
{
    public Action noPotionAction;
}

public class PotionOpportunityState
{
    public Action noPotionAction;
}
