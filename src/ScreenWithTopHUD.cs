/*
 * Adds the shared top HUD from ModelLocator to a screen. While shouldShowHUD is true, the
 * in-animation places the HUD in Z relative to this screen. Interactivity and visibility changes
 * are mirrored onto the HUD.
 */
using DorviLor;

public abstract class ScreenWithTopHUD<StateData> : ScreenWithBack<StateData>
{
	protected ScreenWithTopHUD() : base() { }
	
	protected ModelLocator loc { get { return ModelLocator.instance; } }
	protected TopBarSection topHUD { get { return loc.topHUD; } }
	
	/// <summary>
	/// Override to false to leave the HUD untouched.
	/// </summary>
	protected virtual bool shouldShowHUD { get { return true; } }

	protected override void DoInAnimation()
	{
		if (shouldShowHUD)
			loc.navigationManager.LocateInZ(topHUD, this);

        base.DoInAnimation();
    }

	protected override void GoOffState()
	{
        base.GoOffState();
    }

	public override void SetInteractivity(bool enabled)
	{
		base.SetInteractivity(enabled);

		if (shouldShowHUD)
			topHUD.SetInteractivity(enabled);
	}

	public override void SetVisibility(bool visible)
	{
		base.SetVisibility(visible);

		if (shouldShowHUD)
			topHUD.SetVisibility(visible);
	}
}
