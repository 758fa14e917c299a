/*
 * A problem-report pop-up whose checkboxes act as a radio group, each index tying a checkbox to a
 * subject text and a report category. Opening selects the first reason. Send reads the recipient
 * from this screen's localized mail text and asks the native layer to send the report; on success
 * it closes, and on failure it opens a one-button error pop-up and closes. On leaving, it invokes
 * the callback passed in ScreenData.
 */
using UnityEngine;
using DorviLor;
using Native;

public class ReporProblemPopUp : PopUpScreen<ReporProblemPopUp.ScreenState>
{
    private ModelLocator loc { get { return ModelLocator.instance; } }

    public Button btnSend;
    /// <summary>
    /// reasons, subjects and categories are matched by index, so they need the same length and
    /// order.
    /// </summary>
    public Checkbox[] reasons;
    public tk2dTextMesh[] subjects;
    public Native.ReportCategory[] categories;
    private string _subject;
    private ReportCategory _category;

    protected override bool shouldHideBack
    {
        get { return false; }
    }

    public override void Reset()
    {
    }

    protected override void BackClicked()
    {
        Close();
    }

    protected override void RegisterButtons()
    {
        base.RegisterButtons();
        RegisterButton(btnSend, Send);
        for (int i = 0; i < reasons.Length; i++)
            RegisterButton(reasons[i], GetRadioButtonFunc(reasons[i]));
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);
        ReporProblemPopUp.ScreenData data = parameters as ReporProblemPopUp.ScreenData;
        stateData.callback = data.callback;
    }

    /// <summary>
    /// Each checkbox gets its own closure over that checkbox, so the shared SelectReason knows
    /// which one was tapped.
    /// </summary>
    private System.Action GetRadioButtonFunc(Checkbox check)
    {
        return delegate()
        {
            SelectReason(check);
        };
    }

    private void SelectReason(Checkbox check)
    {
        foreach (Checkbox cb in reasons)
        {
            // Exactly one box ends up checked. Tapping reasons[2] clears the others and takes
            // subjects[2]'s text and categories[2].
            cb.isChecked = cb == check;

            if (cb.isChecked)
            {
                int index = reasons.IndexOf(cb);
                _subject = subjects[index].text;
                _category = categories[index];
            }
        }
    }

    protected override void Opening()
    {
        base.Opening();
        SelectReason(reasons[0]);
    }

    private void Send()
    {
        string to = loc.localizationManager.GetText(Id, "mail");

        Debug.Log("sending mail to: " + to + " | category: "+_category);
        if (NativeFactory.Instance.Commons.SendReportEMail(loc.UserInfo, to,  _subject, _category))
            Close();
        else
            ShowErrorSendingMailPopup();
    }

    private void ShowErrorSendingMailPopup()
    {
        GoToSection("GenericPopUp", 
            new PopupLockScreen.GenericPopUpData("OnSendMailCallback", PopupLockScreen.PopUpType.ONE_BUTTON));
        Close();
    }

    protected override void GoOffState()
    {
        // This runs on every exit, whether after a send, a send failure or a back press.
        stateData.callback();
        base.GoOffState();
    }

    protected override ScreenState GetNewStateData()
    {
        return new ScreenState();
    }


    public class ScreenData
    {
        public System.Action callback;
    }

    public class ScreenState
    {
        public System.Action callback;
    }
}
