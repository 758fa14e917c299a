/*
 * A reminder pop-up with one way onward: its store button opens the ShopScreen section through the
 * navigation manager, and a back press closes the pop-up. Every other override only defers to the
 * base screen, and the state and data classes carry no fields.
 */
using System.Collections.Generic;
using UnityEngine;
using DorviLor;

public class GachaReminder : PopUpScreen<GachaReminder.ScreenState>
{
 
    public Button btnGoToStore;

    private ModelLocator loc => ModelLocator.instance;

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
        Close();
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
        RegisterButton(btnGoToStore, GoToStore);
    }


    private void GoToStore()
    {
        // The pop-up is not closed here; the true flag is handed to OpenSection as it stands.
        ModelLocator.instance.navigationManager.OpenSection<ShopScreen>(true);
    }

    protected override void GoOffState()
    {
        base.GoOffState();
    }

    public class ScreenState
    {
    }

    public class ScreenData
    {
    }

}
