/*
 * Fadeable popup screen that plays optional sounds after the base in and out animations start, and
 * closes when Ok is pressed. Its state type is empty.
 */
using UnityEngine;

public class GenericFacebookNewUserPopUp : ScreenFadeable<GenericFacebookNewUserPopUpState>
{
    public DorviLor.Button Ok;

    public AudioClip soundIn;
    public AudioClip soundOut;

    protected override void DoInAnimation()
    {
        base.DoInAnimation();
        if (soundIn != null)
        {
            this._audioManager.Play(this.soundIn);
        }
    }

    protected override void DoOutAnimation()
    {
        base.DoOutAnimation();
        if (soundOut != null)
        {
            this._audioManager.Play(this.soundOut);
        }
    }

    /// <summary>
    /// Overrides the base Reset with no action.
    /// </summary>
    public override void Reset()
    {
    }
    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        // Base registrations run first, then Ok is bound to Close.
        this.RegisterButton(Ok, this.ClosePopUp);
    }
    private void ClosePopUp()
    {
        Close();
    }
}

public class GenericFacebookNewUserPopUpState
{
}
