/*
 * Declares a screen on DorviLor.ScreenBase and its empty state; Reset does nothing.
 */
using UnityEngine;

public class PopupLockedScreen : DorviLor.ScreenBase<PopupLockedScreenState>
{
    public PopupLockedScreen()
    {

    }

    public override void Reset()
    {

    }
}

public class PopupLockedScreenState
{
    public PopupLockedScreenState()
    {

    }
}
