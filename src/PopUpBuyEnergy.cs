/*
 * Energy refill popup. ReadingParameters copies the caller's data into the state. Opening chooses
 * the description and reads the refill price from localized text, as either a hard-currency or a
 * soft-currency cost. Every frame, the buy button is locked while the token timer reads "MAX", and
 * the texts are refreshed so that the countdown keeps moving. Buy sends the player to the shop
 * when they can't pay; otherwise it shows a loader and asks the purchase service to refill, and
 * the callback reports the refill and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class PopUpBuyEnergy : ScreenWithBack<PopUpBuyEnergyScreenState>
{
    const String TEXT_NOT_FOUND = "[TextNotFound]";

    public Button btnBuy;
    public GameObject coin;
    public GameObject crown;
    public GameObject gem;
    public GameObject requiredEnergyDescription;
    public GameObject description;

    /// <summary>
    /// Energy recorded just before the refill request, reported in the callback.
    /// </summary>
    private int _energyBeforeRefill;
    /// <summary>
    /// Exactly one of the two costs is set by Opening; the other is zero.
    /// </summary>
    private int _energyHardCost;
    private int _energySoftCost;

    private UserInfo user { get { return ModelLocator.instance.UserInfo; } }
    
    #region utils
    ModelLocator loc
    {
        get { return ModelLocator.instance; }
    }
    #endregion
    
    #region init
    public override void Reset()
    {
    }
    #endregion

    #region callbacks

    protected override void BackClicked()
    {
        Close();
    }
    #endregion

    private void RefreshTexts()
    {
        ForceUpdateTexts();
    }

    /// <summary>
    /// Runs every frame. The lock check and the text refresh both read the token timer.
    /// </summary>
    void Update()
    {
        base.Update();
        CheckButtonState();
        RefreshTexts();
    }

    void CheckButtonState()
    {
        // Buying is blocked while the time to the next token reads "MAX".
        btnBuy.locked = (ModelLocator.instance.TokenController.GetTimeForNextToken() == "MAX");
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        PopUpBuyEnergyScreenData data = (PopUpBuyEnergyScreenData)parameters;
        stateData.requiredEnergy = data.requiredEnergy;
        stateData.isLocation = data.isLocation;
        stateData.isHudOpened = data.isHudOpened;
    }

    protected override PopUpBuyEnergyScreenState GetNewStateData()
    {
        return new PopUpBuyEnergyScreenState();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
        target["time"] = ModelLocator.instance.TokenController.GetTimeForNextToken();        
        target["energyPrice"] = _energyHardCost;
        target["energyRequirement"] = stateData.requiredEnergy;
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnBuy, Buy);
    }

    private void Buy()
    {
        // With a hard cost of 10 and 8 hard currency, for example, the crowns purchase opens and
        // this popup leaves its on state. The cost that is zero never blocks.
        if (_energyHardCost > user.HardCurrency || _energySoftCost > user.SoftCurrency)
        {
            ShopScreen.OpenCrownsPurchase("NoEnergy", null);
            GoOffState();
            return;
        }
        _energyBeforeRefill = user.Energy;

        // The loader stays up until OnRefillEnergyCallback closes it.
        loc.navigationManager.OpenLoader("Loading");
        ModelLocator.instance.PurchaseProductService.RefillEnergy(OnRefillEnergyCallback);
    }

    private void OnRefillEnergyCallback()
    {
        Reporting.UserRefillEnergy(_energyBeforeRefill.ToString(),_energyHardCost.ToString());
        loc.navigationManager.CloseCurrentLoader();
        // Reapplies the top bar properties so that they reflect the energy after the refill.
        loc.topHUD.topBarComponent.ApplyProperties();                
        Close();
    }

    protected override void Opening()
    {
        base.Opening();

        if (requiredEnergyDescription != null)
        {
            // Both description objects are optional; when present, exactly one is shown, chosen by
            // isLocation.
            requiredEnergyDescription.SetActive(stateData.isLocation);
        }
        if (description != null)
        {
            description.SetActive(!stateData.isLocation);
        }

        crown.SetActive(true);
        gem.SetActive(false);

        // The prices come from localized texts. The hard cost is used when its text is non-empty
        // and not the marker for a missing text; otherwise the soft cost is parsed. int.Parse
        // throws if the chosen text is not an integer.
        string hardCost = loc.localizationManager.GetText("EnergyRefill.HardcashCost");
        string softCost = loc.localizationManager.GetText("EnergyRefill.SoftcashCost");

        if (hardCost != string.Empty && hardCost != TEXT_NOT_FOUND)
        {
            crown.SetActive(true);
            gem.SetActive(false);
            coin.SetActive(false);
            _energyHardCost = int.Parse(hardCost);
            _energySoftCost = 0;
        }
        else
        {
            coin.SetActive(true);
            crown.SetActive(false);
            _energySoftCost = int.Parse(softCost);
            _energyHardCost = 0;
        }
    }
}

/// <summary>
/// Parameters a caller passes to open the popup; ReadingParameters copies them into the state.
/// </summary>
public class PopUpBuyEnergyScreenData
{
    public bool isLocation;
    public int requiredEnergy;
    public bool isHudOpened = true;
}

public class PopUpBuyEnergyScreenState
{
    public int requiredEnergy;
    public bool isLocation;
    public bool isHudOpened = true;
}
