/*
 * Keeps the shared top and bottom HUDs in step with the screen. Before the fade-in, the bottom bar
 * is shown or hidden according to shouldShowBottomHud, and the shown HUDs are placed in depth
 * relative to this screen. Going off hides the bottom bar, and interactivity and visibility
 * changes are forwarded to the HUDs.
 */
using UnityEngine;
using DorviLor;

public abstract class ScreenWithBottomBar<StateData> : ScreenWithBack<StateData> {
    #region Properties

    protected ModelLocator loc { get { return ModelLocator.instance; } }

    protected ButtonBarScreen bottomHUD { get { return loc.bottomHUD; } }
    protected TopBarSection topHUD { get { return loc.topHUD; } }
    protected virtual bool shouldShowTopHud { get { return true; } }
    protected virtual bool shouldShowBottomHud { get { return true; } }

    #endregion

    #region Base overrides

    protected override void DoInAnimation()
    {
        if (shouldShowBottomHud)
            bottomHUD.SetActive(true);
        else
            bottomHUD.SetActive(false);

        // The HUDs are positioned before base.DoInAnimation, so they are placed before any fade
        // plays.
        if (shouldShowTopHud)
            loc.navigationManager.LocateInZ(topHUD, this);

        if (shouldShowBottomHud)
            loc.navigationManager.LocateInZ(bottomHUD, this);
        
        base.DoInAnimation();
    }

    protected override void GoOffState()
    {
        bottomHUD.SetActive(false);
        base.GoOffState();
    }

    #endregion

    #region Helpers

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);
        // The bottom HUD is always updated, even when this screen keeps it hidden; the top HUD
        // only when it is shown.
        bottomHUD.SetInteractivity(enabled);
        if (shouldShowTopHud)
            topHUD.SetInteractivity(enabled);
    }
    
    public override void SetVisibility(bool visible)
    {
        base.SetVisibility(visible);
        bottomHUD.SetVisibility(visible);
        if (shouldShowTopHud)
            topHUD.SetVisibility(visible);
    }
    #endregion
}
