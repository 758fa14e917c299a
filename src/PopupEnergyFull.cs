/*
 * Popup shown when energy is full. It has no parameters or state of its own and closes through the
 * back button. Opening refreshes the dynamic texts once after the base opening has run. The data
 * and state classes are empty and exist only for the screen's generic state type.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class PopupEnergyFull : ScreenWithBack<PopUpEnergyFullScreenState>
{
    public PopupEnergyFull()
    {
    }

    public override void Reset()
    {
    }

    protected override void BackClicked()
    {
        Close();
    }

    /// <summary>
    /// Forces the localized texts to rebuild.
    /// </summary>
    private void RefreshTexts()
    {
        ForceUpdateTexts();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
    }

    protected override PopUpEnergyFullScreenState GetNewStateData()
    {
        return new PopUpEnergyFullScreenState();
    }

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
    }

    protected override void Opening()
    {
        base.Opening();
        RefreshTexts();
    }

}
public class PopUpEnergyFullScreenData
{
    public PopUpEnergyFullScreenData()
    {
    }
}

public class PopUpEnergyFullScreenState
{
    public PopUpEnergyFullScreenState()
    {
    }
}
