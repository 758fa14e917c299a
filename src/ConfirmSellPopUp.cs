/*
 * A confirmation popup: its button runs the OnCallBack set by the opener (CardDetailsPopUp passes
 * DoSell) and then closes the popup.
 */
using System;
using RalvoNo;

public class ConfirmSellPopUp : Section
{
    ButtonComponent _btnConfirm;
    public Action OnCallBack;

    protected override void RegisterButtons()
    {
        RegisterButton(_btnConfirm, OnBtnConfirmClick);
    }

    protected override void Opening()
    {
    }

    protected override void SaveObjectsReferences()
    {
        _btnConfirm = AbstractComponent.Find<ButtonComponent>("Content/BtnConfirm", gameObject);
    }

    void OnBtnConfirmClick()
    {
        // The callback runs before Close, and it has no null check, so it must be set before the
        // popup opens.
        OnCallBack();
        Close();
    }
}
