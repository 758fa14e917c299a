/*
 * A popup whose only action leads to the units screen; back does nothing. Units stores GoToUnits
 * as the close action and then closes, and GoOffState runs that stored action before the base
 * transition, so navigation happens as the popup leaves.
 */
using System;
using UnityEngine;
using DorviLor;

public class CardsCapPopUp : PopUpScreen<CardsCapPopUp.ScreenState>
{
    public Button btnUnits;

    protected override void BackClicked()
    {
    }

    public override void Reset()
    {
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        
        RegisterButton(btnUnits, Units);
    }

    private void Units()
    {
        DoClose(GoToUnits);
    }

    private void DoClose(Action onClose)
    {
        stateData.onClose = onClose;
        Close();
    }

    private void GoToUnits()
    {
        ModelLocator.instance.navigationManager.OpenSection<UnitsScreen>(true);
    }

    protected override void GoOffState()
    {
        // Runs the action stored by DoClose before the base class takes the screen off.
        stateData.onClose();
        base.GoOffState();
    }

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }

    public class ScreenState
    {
        public Action onClose;
    }
}
